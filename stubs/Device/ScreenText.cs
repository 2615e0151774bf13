// The device stand-in's display: the pages and dialogs on screen as text lines, and what can be touched on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Platform.Android;
using GMap = Xamarin.Forms.GoogleMaps.Map;

namespace Device;

// Rank orders the kinds of things a tap tries (lowest first); Layer is the page's place on screen (front highest).
sealed record Target(int Rank, int Layer, string[] Texts, Action Touch);

sealed record Field(Element View, string[] Names);

sealed class ScreenText
{
    const int DialogRank = 0, ToolbarRank = 1, TabRank = 2, MenuRank = 3, ButtonRank = 4, RowRank = 5, GestureRank = 6,
        SwitchRank = 7, CheckRank = 8, PinRank = 9;

    public readonly List<string> Lines = new();
    public readonly List<Target> Targets = new();
    public readonly List<Field> Fields = new();
    // The layers from this one on are in front of the pages (popups, then dialogs); taps reach only the top one.
    public int FrontLayers;
    public int TopLayer;
    // The maps on screen (the front one last) and the areas shown on them, numbered as printed.
    public readonly List<GMap> Maps = new();
    public readonly List<Polygon> Areas = new();
    // What "drag <id>" moves: views with a pan gesture, by id.
    public readonly Dictionary<string, View> Draggables = new();
    // A draggable's id is its ClassId, or that of the view with the same tap parameter (the same thing shown elsewhere).
    readonly Dictionary<object, string> dragIds = new();
    // A switch or checkbox is shown on the line of the label nearest to it.
    readonly Dictionary<Element, Element> controlOf = new();
    string indent = "";
    int layer = -1;

    public static ScreenText Read()
    {
        var s = new ScreenText();
        var modals = Application.Current?.MainPage?.Navigation.ModalStack ?? new List<Page>();
        for (int i = 0; i < Screen.Shown.Count; i++)
        {
            s.layer = i;
            var page = Screen.Shown[i];
            if (page is Rg.Plugins.Popup.Pages.PopupPage && s.FrontLayers == 0) s.FrontLayers = i;
            if (i > 0 && (modals.Contains(page) || s.FrontLayers > 0)) s.Line("────");
            if (page.Parent is MasterDetailPage md && md.Master == page) s.Line("── side menu ──");
            s.Page(page);
        }
        if (s.FrontLayers == 0) s.FrontLayers = Screen.Shown.Count;
        foreach (var dialog in Screen.Dialogs)
        {
            s.layer++;
            s.Dialog(dialog);
        }
        s.TopLayer = s.layer;
        return s;
    }

    void Page(Page page)
    {
        switch (page)
        {
            case NavigationPage nav when nav.CurrentPage is Page current && NavigationPage.GetHasNavigationBar(current):
                var tv = NavigationPage.GetTitleView(current) is View { IsVisible: true } v ? v : null;
                var title = tv != null ? string.Join(" ", Texts(tv)) : current.Title;
                var items = new[] { nav, current }.Concat(CurrentChildren(current)).SelectMany(p => p.ToolbarItems).ToList();
                foreach (var item in items)
                    Target(ToolbarRank, new[] { Name(item) }, item.IsEnabled ? ((IMenuItemController)item).Activate : null);
                bool back = nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(current);
                if (back || items.Count > 0 || !string.IsNullOrEmpty(title))
                    Line((back ? "< " : "") + "title: " + title + string.Concat(items.Select(i => $"  [{Name(i)}]")));
                // A title view with a field in it (a search bar) shows the field too.
                if (tv != null && Descendants(tv).Prepend(tv).Any(e => e is InputView)) Walk(tv);
                break;
            case TabbedPage tabs:
                foreach (var tab in tabs.Children) Target(TabRank, new[] { Name(tab) }, () => tabs.CurrentPage = tab);
                Line("tabs: " + string.Join(" | ", tabs.Children.Select(t => Name(t) + (t == tabs.CurrentPage ? "*" : ""))));
                break;
            case MasterDetailPage md when !md.IsPresented:
                Target(MenuRank, new[] { "menu" }, () => md.IsPresented = true);
                Line("[menu]");
                break;
            case ContentPage content:
                Pair(content);
                foreach (var d in All(content).OfType<View>().Where(d => d.ClassId != null && Pan(d) != null))
                    dragIds[TapParameter(d) ?? d] = d.ClassId;
                Walk(content.Content);
                break;
        }
    }

    static IEnumerable<Page> CurrentChildren(Page page) => page switch
    {
        TabbedPage t when t.CurrentPage != null => CurrentChildren(t.CurrentPage).Prepend(t.CurrentPage),
        MasterDetailPage m when m.Detail != null => CurrentChildren(m.Detail).Prepend(m.Detail),
        _ => Enumerable.Empty<Page>(),
    };

    static string Name(ToolbarItem item) => string.IsNullOrEmpty(item.Text) ? ImageName(item.IconImageSource) ?? "?" : item.Text;

    static string Name(Page tab) => !string.IsNullOrEmpty(tab.Title) ? tab.Title
        : ImageName(tab.IconImageSource) ?? (tab is NavigationPage nav && nav.RootPage != null ? Name(nav.RootPage) : tab.GetType().Name);

    void Dialog(Dialog dialog)
    {
        Line("┌ " + dialog.Title);
        if (!string.IsNullOrEmpty(dialog.Message)) Line("│ " + dialog.Message.Replace("\n", "\n│ "));
        Line("│ " + string.Join(" ", dialog.Buttons.Select(b => $"[{b}]")));
        Line("└");
        foreach (var button in dialog.Buttons) Target(DialogRank, new[] { button }, () => dialog.Answer(button));
    }

    void Walk(Element e)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        if (e is View dragged && Pan(dragged) != null && (dragged.ClassId ?? dragIds.GetValueOrDefault(TapParameter(dragged) ?? dragged)) is string id)
        {
            Draggables[id] = dragged;
            var at = At(dragged);
            Line($"≡ {id} at ({at.X + dragged.Width / 2:0},{at.Y + dragged.Height / 2:0})");
            return;
        }
        if (e is BoxView area && area.Parent is Layout<View> layout && layout.Children.Any(c => Pan(c) != null))
        {
            var at = At(area);
            Line($"▭ {area.Width:0}×{area.Height:0} at ({at.X:0},{at.Y:0})");
            return;
        }
        var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        if (e is View view && view is not Button && tap != null)
        {
            var texts = Texts(view).DefaultIfEmpty(ImageName(view)).Where(t => t != null).ToArray();
            Target(GestureRank, texts, view.IsEnabled ? () => tap.SendTapped(view) : null);
            // A tappable view with nothing else to touch inside is one line: {its texts}, and its tinted images (a colour marks them).
            if (!Descendants(view).Any(Touchable))
            {
                var tinted = Descendants(view).OfType<Image>().Select(i => (i, c: i.GetType().GetProperty("ImageColor")?.GetValue(i)))
                    .Where(t => t.c is Color { IsDefault: false }).Select(t => $"{ImageName(t.i.Source)} #{((Color)t.c).ToHex()[3..]}");
                Line("{" + (texts.Length > 0 ? string.Join(" | ", texts.Concat(tinted)) : "tap") + "}");
                return;
            }
        }
        switch (e)
        {
            case Label label:
                // Spans with a tap (links) are touched by their text and shown as {text}.
                var links = label.FormattedText?.Spans.Where(sp => sp.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList() ?? new();
                foreach (var link in links)
                    Target(GestureRank, new[] { link.Text }, () => link.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label));
                var line = links.Count == 0 ? Text(label) : string.Concat(label.FormattedText.Spans.Select(sp => links.Contains(sp) ? "{" + sp.Text + "}" : sp.Text));
                Line(controlOf.TryGetValue(label, out var control) ? Mark(control) + " " + line : line);
                return;
            case BoxView dot when dot.WidthRequest > 0 && dot.WidthRequest <= 16 && dot.HeightRequest == dot.WidthRequest:
                Line("●");
                return;
            case Button button:
                var caption = string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text;
                // Only Clicked is raised here, unlike Xamarin.Forms on Android, where touching a
                // button also raises Pressed and Released.
                Press(button, caption, () => ((IButtonController)button).SendClicked());
                return;
            case ImageButton button:
                Press(button, ImageName(button.Source) ?? "image", () => ((IButtonController)button).SendClicked());
                return;
            case Switch toggle:
                Control(toggle, SwitchRank, () => toggle.IsToggled = !toggle.IsToggled);
                return;
            case InputView input:
                var name = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                var shown = input is Entry { IsPassword: true } ? new string('•', input.Text?.Length ?? 0)
                    : input.Text?.Replace("\n", "⏎");
                Line($"<{name ?? input.StyleId ?? "field"}: {shown}>");
                Fields.Add(new Field(input, new[] { name, input.StyleId, input.Text }));
                return;
            case Picker picker:
                Line($"<{picker.Title ?? picker.StyleId ?? "picker"}: {picker.SelectedItem}>");
                Fields.Add(new Field(picker, new[] { picker.Title, picker.StyleId }));
                return;
            case ListView list:
                List(list);
                return;
            case WebView web:
                Line("web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source == null ? "(blank)" : "(html)"));
                // The loaded page: its title, then the start of its text.
                var page = WebViews.Text(web);
                if (!string.IsNullOrEmpty(WebViews.Title(web))) Line("  " + WebViews.Title(web));
                if (!string.IsNullOrEmpty(page)) Line("  " + (page.Length > 200 ? page[..200] + "…" : page));
                return;
            case Image image when image.Source is FileImageSource file && System.IO.Path.IsPathRooted(file.File):
                // A picture from the app's downloaded files (icons are left out).
                Line("image: " + System.IO.Path.GetFileName(file.File));
                break;
            case GMap map:
                Map(map);
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning) Line("(busy)");
                return;
        }
        if (Checked(e) is PropertyInfo isChecked)
        {
            Control(e, CheckRank, () => isChecked.SetValue(e, !(bool)isChecked.GetValue(e)));
            return;
        }
        foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
    }

    // A map: its camera, the pins on it (tapped by label), its areas (tapped by number), lines and tile layers (tiles loaded/asked for).
    void Map(GMap map)
    {
        Maps.Add(map);
        var camera = map.CameraPosition;
        Line(camera == null ? "map: (blank)" : $"map: {camera.Target} zoom {camera.Zoom:0.0} {map.MapType}");
        if (camera == null) return;
        var pins = map.Pins.Where(p => p.IsVisible).ToList();
        foreach (var pin in pins) Target(PinRank, new[] { pin.Label }, () => map.SendPinClicked(pin));
        if (pins.Count > 0) Line("pins: " + string.Join(" | ", pins.Select(p => p.Label)));
        if (map.Polygons.Count > 0)
        {
            int from = Areas.Count;
            Areas.AddRange(map.Polygons);
            Line($"areas: {map.Polygons.Count} (" + string.Join("; ", map.Polygons.Select((a, i) => $"{from + i + 1} @{a.Center}")) + ")");
        }
        if (map.Polylines.Count > 0) Line("lines: " + string.Join(", ", map.Polylines.Select(l => $"{l.Positions.Count} points")));
        if (map.TileLayers.Count > 0) Line("tiles: " + string.Join(" | ", map.TileLayers.Select(t => $"{t.Tag} {t.Loaded}/{t.Requested}")));
    }

    void Press(VisualElement button, string text, Action click)
    {
        Line($"[{text}]" + (button.IsEnabled ? "" : " (disabled)"));
        Target(ButtonRank, new[] { text }, button.IsEnabled ? click : null);
    }

    void Control(Element control, int rank, Action toggle)
    {
        var label = controlOf.FirstOrDefault(p => p.Value == control).Key as Label;
        if (label == null) Line(Mark(control));
        // Tapping its label, or the whole line as shown ("(off) Sound"), toggles it.
        var texts = label == null ? new[] { Mark(control) } : new[] { Text(label), Mark(control) + " " + Text(label) };
        Target(rank, texts, ((VisualElement)control).IsEnabled ? toggle : null);
    }

    void List(ListView list)
    {
        var controller = (IListViewController)list;
        Walk(controller.HeaderElement);
        var items = Rows(list);
        int groups = list.IsGroupingEnabled ? items.Count : 1;
        for (int g = 0; g < groups; g++)
        {
            var group = list.IsGroupingEnabled ? items.GetGroup(g) : items;
            if (group.HeaderContent != null && string.Join(" ", Texts(group.HeaderContent)) is { Length: > 0 } head)
                Line($"── {head} ──");
            for (int i = 0; i < group.Count; i++)
            {
                var cell = group[i];
                int from = Lines.Count, gi = g, ii = i;
                // The texts of what can be touched inside the row (a tappable area, a button, a switch's label) touch that, not the row.
                var inner = Descendants(cell).Where(d => d is not ListView && Touchable(d))
                    .SelectMany(d => Texts(d).Concat(controlOf.Where(p => p.Value == d).SelectMany(p => Texts(p.Key))));
                Target(RowRank, Texts(cell).Except(inner).ToArray(), cell.IsEnabled && list.IsEnabled
                    ? () => { if (list.IsGroupingEnabled) list.NotifyRowTapped(gi, ii, cell); else list.NotifyRowTapped(ii, cell); }
                    : null);
                indent += "  ";
                if (cell is TextCell text) Line(text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " — " + text.Detail));
                if (cell is ViewCell view) Walk(view.View);
                indent = indent[2..];
                if (Lines.Count > from && Lines[from].Length == 0) Lines.RemoveAt(from);
                if (Lines.Count == from) Line("·");
                else Lines[from] = indent + "· " + Lines[from][(indent.Length + 2)..];
            }
        }
        Walk(controller.FooterElement);
    }

    // Lines are added with the current indent; blank lines are collapsed.
    void Line(string text)
    {
        foreach (var line in (text ?? "").Replace("\r", "").Split('\n').Select(l => l.TrimEnd()))
        {
            if (line.Length > 0) Lines.Add(indent + line);
            else if (Lines.Count > 0 && Lines[^1].Trim().Length > 0) Lines.Add("");
        }
    }

    void Target(int rank, string[] texts, Action touch) => Targets.Add(new Target(rank, layer, texts, touch));

    // Finds each switch's or checkbox's label: the nearest labelled text around it, looking up to three levels up.
    void Pair(Element root)
    {
        if (root == null) return;
        foreach (var control in Descendants(root).Where(c => c is Switch || Checked(c) != null))
        {
            var p = control.Parent;
            for (int up = 0; p != null && up < 3 && !controlOf.ContainsValue(control); up++, p = p.Parent)
            {
                var all = Descendants(p).ToList();
                int at = all.IndexOf(control);
                var label = all.Select((x, i) => (x, i))
                    .Where(t => t.x is Label l && !string.IsNullOrWhiteSpace(Text(l)) && !controlOf.ContainsKey(l))
                    .OrderBy(t => Math.Abs(t.i - at)).Select(t => t.x).FirstOrDefault();
                if (label != null) controlOf[label] = control;
            }
        }
    }

    static string Mark(Element control) => control is Switch s
        ? (s.IsToggled ? "(on)" : "(off)")
        : ((bool)Checked(control).GetValue(control) ? "[x]" : "[ ]");

    static PropertyInfo Checked(Element e)
    {
        var p = e.GetType().GetProperty("IsChecked");
        return p?.PropertyType == typeof(bool) && p.CanWrite ? p : null;
    }

    static bool Touchable(Element e) => e is Button || e is ImageButton || e is InputView || e is Picker || e is Switch || e is ListView
        || Checked(e) != null || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static PanGestureRecognizer Pan(View v) => v.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault();

    static object TapParameter(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault()?.CommandParameter;

    // Where the view is drawn on its page: the layout positions and translations of it and its parents.
    public static Point At(VisualElement v)
    {
        double x = 0, y = 0;
        for (; v != null && v is not Xamarin.Forms.Page; v = v.Parent as VisualElement)
        {
            x += v.X + v.TranslationX;
            y += v.Y + v.TranslationY;
        }
        return new Point(x, y);
    }

    static IEnumerable<Element> All(Element e) => ((IElementController)e).LogicalChildren.SelectMany(All).Prepend(e);

    static ITemplatedItemsList<Cell> Rows(ListView list) => ((ITemplatedItemsView<Cell>)list).TemplatedItems;

    static IEnumerable<Element> Cells(ListView list) => !list.IsGroupingEnabled ? Rows(list)
        : Enumerable.Range(0, Rows(list).Count).Select(Rows(list).GetGroup).SelectMany(g => g.Prepend(g.HeaderContent));

    // The visible elements under the root in visual-tree order, list rows included.
    static IEnumerable<Element> Descendants(Element root)
    {
        IEnumerable<Element> children = root switch
        {
            ListView list => Cells(list).Prepend(((IListViewController)list).HeaderElement).Append(((IListViewController)list).FooterElement),
            ViewCell cell => new[] { cell.View },
            _ => ((IElementController)root).LogicalChildren,
        };
        foreach (var child in children.Where(c => c != null && c is not VisualElement { IsVisible: false }))
        {
            yield return child;
            foreach (var e in Descendants(child)) yield return e;
        }
    }

    static IEnumerable<string> Texts(Element root) => Descendants(root).Prepend(root).SelectMany(e => e switch
    {
        Label l => new[] { Text(l).Replace("\n", " ") },
        Button b => new[] { b.Text },
        TextCell t => new[] { t.Text, t.Detail },
        _ => Array.Empty<string>(),
    }).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim());

    static string Text(Label label)
    {
        var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
        return label.TextType == TextType.Html
            ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]+>", ""))
            : text;
    }

    static string ImageName(View view) =>
        Descendants(view).Prepend(view).OfType<Image>().Select(i => ImageName(i.Source)).FirstOrDefault(n => n != null);

    static string ImageName(ImageSource source) => source switch
    {
        FileImageSource file => System.IO.Path.GetFileNameWithoutExtension(file.File),
        UriImageSource uri => uri.Uri?.Segments.LastOrDefault(),
        _ => null,
    };
}
