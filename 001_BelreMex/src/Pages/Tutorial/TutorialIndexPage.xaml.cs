/*
 * Shows a fixed list of five tutorial topics with translated titles and opens the tapped topic's
 * bundled HTML file in a modal page. The constructor builds the list once, and the tap handler
 * turns the chosen row into a file path and shows it inside its own navigation page with a close
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BelreMex.Pages.Tutorial
{
    public partial class TutorialIndexPage : BaseContentPage
    {
        /// <summary>
        /// Row item bound to the list: Id fixes display order and Url is a file name inside the
        /// tutorial content folder.
        /// </summary>
        private class ViewModel
        {
            public int Id { get; set; }

            public string Title { get; set; }
            public string Url { get; set; }
        }

        public TutorialIndexPage() : base()
        {
            InitializeComponent();

            AutoReload = false;

            var list = new List<ViewModel>() {
                new ViewModel()
                {
                    Id = 1,
                    Title = Localization.Translate.Get("GroupSOS"),
                    Url = "01.html"
                },
                new ViewModel()
                {
                    Id = 2,
                    Title = Localization.Translate.Get("CheckSafety"),
                    Url = "02.html"
                },
                new ViewModel()
                {
                    Id = 3,
                    Title = Localization.Translate.Get("DisasterMap"),
                    Url = "03.html"
                },
                new ViewModel()
                {
                    Id = 4,
                    Title = Localization.Translate.Get("ModeTitle2"),
                    Url = "04.html"
                },
                new ViewModel()
                {
                    Id = 5,
                    Title = Localization.Translate.Get("ModeTitle3"),
                    Url = "05.html"
                }
            };

            // Sorting by Id makes the on-screen order follow Id rather than the order the items
            // were written.
            List.ItemsSource = list.OrderBy(p => p.Id).ToList();
        }

        /// <summary>
        /// Nothing needs loading because the list is static, so this reports success at once.
        /// </summary>
        protected async override System.Threading.Tasks.Task<bool> LoadingAsync()
        {
            return true;
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted after the modal
            // closes.
            List.SelectedItem = null;
            var topic = e.Item as ViewModel;
            // For the third topic this joins "Contents/tutorial" with "03.html".
            var path = App.FileService.CreatePathToFile("Contents/tutorial", topic.Url);
            var tutorial = new TutorialPage("", path, false);
            // The close button pops the modal through the tutorial page's own Navigation,
            // returning to this list.
            tutorial.ToolbarItems.Add(new ToolbarItem()
            {
                IconImageSource = "ic_navigationbar_close_wh",
                Command = new Command(async () => await tutorial.Navigation.PopModalAsync(App.Animation)),
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            });
            // Wrapping the page in a NavigationPage gives the modal a bar where the close button
            // can appear.
            var nv = new Xamarin.Forms.NavigationPage(tutorial)
            {
                BarTextColor = Color.White
            };
            // The push is not awaited, so the handler returns before the animation finishes.
            Navigation.PushModalAsync(nv, App.Animation);
        }
    }
}
