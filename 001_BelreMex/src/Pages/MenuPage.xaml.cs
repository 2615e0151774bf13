/*
 * Builds the app's menu as a grouped list of rows, opens the chosen page as a modal when a row is
 * tapped, and sends notification-switch changes to App.User. The constructor gives each row an Id,
 * a GroupId and a GroupName, then sorts and groups the rows for the ListView. Handle_ItemTapped
 * and MenuCell_Toggled branch on those same Ids. The language row reads and changes App.User.Lang
 * through the Languages table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BelreMex.Views;
using BelreMex.Common;
using BelreMex.Localization;
using BelreMex.Pages.Link;
using BelreMex.Pages.Tool;
using BelreMex.Pages.Tutorial;

namespace BelreMex.Pages
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Maps a language code to its display name. It is used forward to title the language row
        /// and in reverse in SetLanguage. Languages[App.User.Lang] throws KeyNotFoundException if
        /// Lang is not one of these four keys.
        /// </summary>
        Dictionary<string, string> Languages = new Dictionary<string, string>
        {
            { "ja", "日本語" },
            { "en", "English" },
            { "zh", "中文" },
            { "ko", "한국어" }
        };
        public MenuPage()
        {
            InitializeComponent();
            // The Ids set the order of rows inside a group and are the switch keys in both
            // handlers, so an Id change must be made in all three places.
            var items = new List<ViewModel>
            {
                new ViewModel { GroupId=2, GroupName=Translate.Get("Useful"), Id=21, Title=Translate.Get("Tool") },
                new ViewModel { GroupId=2, GroupName=Translate.Get("Useful"), Id=23, Title=Translate.Get("Link") },
                new ViewModel { GroupId=4, GroupName=Translate.Get("HelpSupport"), Id=41, Title=Translate.Get("Help") },
                new ViewModel { GroupId=4, GroupName=Translate.Get("HelpSupport"), Id=42, Title=Translate.Get("Tutorial") },
                new ViewModel { GroupId=4, GroupName=Translate.Get("HelpSupport"), Id=43, Title=Translate.Get("Contact") },
                new ViewModel { GroupId=5, GroupName=Translate.Get("SettingLanguage"), Id=45, Title=Languages[App.User.Lang]},
                new ViewModel { GroupId=5, GroupName=Translate.Get("PushNofitication"), Id=46, Title=Translate.Get("RecivedDisasterInfo"), ArrowVisible=false, SwitchVisible=true, SwitchToggled=App.User.IsRecivedBousaiMail },
                new ViewModel { GroupId=5, GroupName=Translate.Get("PushNofitication"), Id=47, Title=Translate.Get("RecivedNotice"), ArrowVisible=false, SwitchVisible=true, SwitchToggled=App.User.IsRecivedNotice },
                new ViewModel { GroupId=6, GroupName=Translate.Get("AboutApp"), Id=51, Title=Translate.Get("Policy") },
                new ViewModel { GroupId=6, GroupName=Translate.Get("AboutApp"), Id=52, Title=Translate.Get("Credit") },
                new ViewModel { GroupId=6, GroupName=Translate.Get("AboutApp"), Id=53, Title=Translate.Get("Version"), ArrowVisible=false, Version=string.Format("{0}({1})",App.MyDevice.AppVersion,App.MyDevice.AppBuild), VersionVisible=true },
            };
            // Sorting comes before GroupBy because GroupBy keeps the order in which keys first
            // appear. Sections therefore follow GroupId order. Group 5 holds two GroupNames, so it
            // becomes two sections: SettingLanguage with row 45, then PushNofitication with rows
            // 46 and 47.
            List.ItemsSource = items.OrderBy(p => p.GroupId).ThenBy(p => p.Id).GroupBy(p => p.GroupName).Select(p => new ObservableGroupCollection<string, ViewModel>(p)).ToList();
        }

        /// <summary>
        /// Binding model for one row. By default a row shows only the arrow; the switch and version
        /// rows override these flags in the constructor.
        /// </summary>
        class ViewModel
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public string Version { get; set; }
            public int GroupId { get; set; }
            public string GroupName { get; set; }
            public bool VersionVisible { get; set; } = false;
            public bool ArrowVisible { get; set; } = true;
            public bool SwitchVisible { get; set; } = false;
            public bool SwitchToggled { get; set; } = false;
        }
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var model = e.Item as ViewModel;
            var list = sender as ListView;
            // The selection is cleared before anything else, so the row loses its highlight even
            // when the item is not a ViewModel.
            list.SelectedItem = null;
            if (model == null) { return; }
            NavigationPage navigationPage = null;
            var themeColor = Constants.ThemeColor;
            var themeTitileColor = Constants.ThemeTitleColor;
            switch (model.Id)
            {
                case 21:
                    navigationPage = new NavigationPage(SetPageCloseButton(new ToolPage()));
                    break;
                case 23:
                    navigationPage = new NavigationPage(SetPageCloseButton(new LinkPage()));
                    break;
                case 41:
                    // The help page is chosen per language; for Lang "en" the file is "en.html"
                    // under Contents/help.
                    var helpPath = App.FileService.CreatePathToFile("Contents/help", App.User.Lang + ".html");
                    navigationPage = new NavigationPage(new LocalWebPage(Translate.Get("Help"), helpPath, true, true, true));
                    break;
                case 42:
                    navigationPage = new NavigationPage(new TutorialIndexPage());
                    break;
                case 43:
                    var contactPath = App.FileService.CreatePathToFile("Contents/contact", "index.html");
                    navigationPage = new NavigationPage(new LocalWebPage(Translate.Get("Contact"), contactPath, true, true, false));
                    break;
                case 45:
                    // Returning here skips closing the drawer, so the action sheet opens over the
                    // menu.
                    SetLanguage();
                    return;
                case 51:
                    var policyPath = App.FileService.CreatePathToFile("Contents/policy", "index.html");
                    navigationPage = new NavigationPage(new LocalWebPage(Translate.Get("Policy"), policyPath, true, true, false));
                    break;
                case 52:
                    var creditPath = App.FileService.CreatePathToFile("Contents/credit", "index.html");
                    navigationPage = new NavigationPage(new LocalWebPage(Translate.Get("Credit"), creditPath, true, true, false));
                    break;
                // The version and switch rows open no page, so navigationPage stays null; the
                // switches are handled by MenuCell_Toggled.
                case 53:
                case 44:
                case 46:
                case 47:
                case 48:
                case 49:
                case 50:
                    break;
            }

            // The drawer is closed for every tapped row except the language row, including rows
            // that open nothing.
            var masterDetailPage = Parent as MasterDetailPage;
            if (masterDetailPage != null)
            {
                masterDetailPage.IsPresented = false;
            }
            if (navigationPage != null)
            {
                navigationPage.BarBackgroundColor = themeColor;
                navigationPage.BarTextColor = themeTitileColor;
                // The push is not awaited, so the handler returns before the modal animation ends.
                Navigation.PushModalAsync(navigationPage, App.Animation);
            }
        }

        /// <summary>
        /// Adds a close button that pops the modal from the page's own Navigation, dismissing the
        /// NavigationPage pushed in Handle_ItemTapped.
        /// </summary>
        Page SetPageCloseButton(Page page)
        {
            page.ToolbarItems.Add(new ToolbarItem { IconImageSource = "ic_navigationbar_close_wh", Command = new Command(async () => await page.Navigation.PopModalAsync(App.Animation)), Priority = 1, Order = ToolbarItemOrder.Primary });
            return page;
        }

        async void SetLanguage()
        {
            // The current language is left out, so picking it again is impossible.
            var choices = Languages.Where(t => t.Key != App.User.Lang).Select(t => t.Value).ToArray();
            var selected = await Application.Current.MainPage.DisplayActionSheet(Translate.Get("PleaseSelectLanguage"), Translate.Get("Close"), null, choices);
            // Cancelling can yield the Close text or an empty result, depending on the platform;
            // both leave the language unchanged.
            if (string.IsNullOrEmpty(selected) || selected.Equals(Translate.Get("Close"))) return;
            if (selected.Equals(Translate.Get("Release"))) { return; }
            // The display name is mapped back to its code by value, so the names in Languages must
            // be unique.
            var lang = Languages.Where(x => x.Value == selected).Select(x => x.Key).FirstOrDefault();
            App.ChangeLanguage(lang);
        }

        async void MenuCell_Toggled(object sender, ToggledEventArgs e)
        {
            var switchButton = sender as Switch;
            var item = switchButton.BindingContext as ViewModel;
            bool isSuccess = true;
            switch (item.Id)
            {
                case 46:
                    // Returns early when the switch already matches the stored flag. This stops a
                    // service call when a binding sets the switch, and it ends the re-entry caused
                    // by the revert below.
                    if (App.User.IsRecivedBousaiMail == e.Value) return;
                    isSuccess = await App.User.ChangeRecivedBousaiMail(e.Value);
                    break;
                case 47:
                    if (App.User.IsRecivedNotice == e.Value) { return; }
                    isSuccess = await App.User.ChangeRecivedNotice(e.Value);
                    break;
            }
            // Reverting fires Toggled again. If the user turned the switch on and the call failed,
            // the switch is set back to false and the handler runs with false. While the stored
            // flag still holds false, the early return stops it there.
            if (!isSuccess) { switchButton.IsToggled = !e.Value; }
        }
    }
}
