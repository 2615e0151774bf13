// The headless platform's screen: which pages are shown (they get Appearing and Disappearing as
// the renderers would send them, and are laid out at the screen's size), the popups in front of
// them, and the alerts and action sheets that are open, for the device to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        /// <summary>The screen in device-independent units, and its density.</summary>
        public const double Width = 411, Height = 731, Density = 2.625;

        static readonly List<Page> shown = new List<Page>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static Application lastApp;

        /// <summary>The pages on screen, then the popups, the one in front last.</summary>
        public static IReadOnlyList<Page> Shown => shown;

        /// <summary>The open alerts and action sheets, the newest last.</summary>
        public static IReadOnlyList<Dialog> Dialogs => dialogs;

        public static event Action Changed;

        internal static void Subscribe()
        {
            MainLoop.Idle += Update;
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Screen), Page.AlertSignalName, (page, args) =>
                Open(new Dialog(args.Title, args.Message, new[] { args.Accept, args.Cancel }, button => args.SetResult(button == args.Accept && button != null))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Screen), Page.ActionSheetSignalName, (page, args) =>
                Open(new Dialog(args.Title, null, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }), args.SetResult)));
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(Screen), Page.PromptSignalName, (page, args) =>
                Open(new Dialog(args.Title, args.Message, new[] { args.Accept, args.Cancel }, button => args.SetResult(button == args.Accept ? args.InitialValue : null))));
        }

        static void Open(Dialog dialog)
        {
            dialogs.Add(dialog);
            Changed?.Invoke();
        }

        internal static void Close(Dialog dialog)
        {
            dialogs.Remove(dialog);
            Changed?.Invoke();
        }

        internal static void OnChanged() => Changed?.Invoke();

        /// <summary>Brings the pages on screen up to date with the application's page tree.</summary>
        public static void Update()
        {
            var now = new List<Page>();
            if (Application.Current != lastApp)
            {
                // A new start of the app: what the one before had open is gone.
                lastApp = Application.Current;
                dialogs.Clear();
                PopupNavigation.Instance.PopAllAsync(false);
                if (lastApp != null) lastApp.PropertyChanged += (sender, e) =>
                {
                    // A new main page replaces everything on screen, the modal pages too.
                    var page = ((Application)sender).MainPage;
                    if (e.PropertyName == "MainPage" && page != null)
                        while (page.Navigation.ModalStack.Count > 0) page.Navigation.PopModalAsync(false);
                };
            }
            var main = Application.Current?.MainPage;
            if (main != null)
            {
                var layers = new List<Page> { main };
                layers.AddRange(main.Navigation.ModalStack);
                // A modal with a see-through background leaves the pages under it on screen.
                int first = layers.Count - 1;
                while (first > 0 && !layers[first].BackgroundColor.IsDefault && layers[first].BackgroundColor.A < 1) first--;
                foreach (var layer in layers.Skip(first)) AddChain(layer, now);
                // Popups are a layer of their own, in front of every page.
                now.AddRange(PopupNavigation.Instance.PopupStack);
            }
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var added = now.Where(p => !shown.Contains(p)).ToList();
            shown.Clear();
            shown.AddRange(now);
            foreach (var page in gone) page.SendDisappearing();
            foreach (var page in now)
            {
                EnablePlatform(page);
                var bounds = new Rectangle(0, 0, Width, Height);
                if (page.Bounds != bounds) page.Layout(bounds);
            }
            foreach (var page in added) page.SendAppearing();
            if (gone.Count > 0 || added.Count > 0) Changed?.Invoke();
        }

        static void AddChain(Page page, List<Page> chain)
        {
            if (page == null) return;
            chain.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    AddChain(navigation.CurrentPage, chain);
                    break;
                case TabbedPage tabbed:
                    AddChain(tabbed.CurrentPage, chain);
                    break;
                case CarouselPage carousel:
                    AddChain(carousel.CurrentPage, chain);
                    break;
                case MasterDetailPage masterDetail:
                    AddChain(masterDetail.Detail, chain);
                    if (masterDetail.IsPresented) AddChain(masterDetail.Master, chain);
                    break;
            }
        }

        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
            if (element is WebView web) WebViews.Show(web);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) EnablePlatform(child);
        }
    }

    /// <summary>An open alert or action sheet.</summary>
    public class Dialog
    {
        readonly Action<string> answer;

        public string Title { get; }
        public string Message { get; }

        /// <summary>The buttons it offers, in order (action sheets: choices, then destruction and cancel).</summary>
        public IReadOnlyList<string> Buttons { get; }

        internal Dialog(string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            this.answer = answer;
        }

        /// <summary>Closes the dialog with the button shown with this text.</summary>
        public void Answer(string button)
        {
            Screen.Close(this);
            answer(button);
        }
    }
}
