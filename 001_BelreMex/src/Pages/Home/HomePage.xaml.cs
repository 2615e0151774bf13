/*
 * Home screen page. The constructor picks a random top image from the bundled images folder.
 * LoadingAsync fetches a per-language JSON, sets the shelter banner's colour and text from it,
 * starts the telop, and returns whether the JSON could be deserialized. Button, shelter and telop
 * taps go through the click handlers, and the button and telop handlers act only when
 * App.Processing.RunPossible() allows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BelreMex.Effects;
using BelreMex.Items;
using BelreMex.Common;
using BelreMex.LocalStorage;
using BelreMex.Localization;
using BelreMex.Views;

namespace BelreMex.Pages.Home
{
    public partial class HomePage : BaseContentPage
    {
        static Random random = new Random();

        public HomePage()
        {
            InitializeComponent();

            // Only the English setting changes the title font size to 13; every other language
            // keeps the size set in the XAML.
            if (App.User.Lang == "en")
            {
                AppTitleLabel.FontSize = 13;
            }

            //起動時の画像を選出
            var file_list = App.FileService.GetDirectoryInFiles("images");
            var target_list = new List<string>();
            foreach (var file in file_list)
            {
                var fileName = Path.GetFileName(file);
                // The file name is taken without its directory, so only files whose own name
                // begins with "top_image" become candidates.
                if (fileName.StartsWith("top_image"))
                {
                    target_list.Add(file);
                }
            }
            Random rnds = null;
            using (var cryptRnd = new RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[4];
                cryptRnd.GetBytes(bytes);
                var seed = BitConverter.ToInt32(bytes, 0);
                rnds = new Random(seed);
            }
            // Next excludes its upper bound, so index falls in 0 to Count-1; with three candidates
            // it is 0, 1 or 2.
            int index = rnds.Next(0, target_list.Count);
            DcpCenter.Source = target_list[index];
        }
        protected override async Task<bool> LoadingAsync()
        {
            // 防災アプリの情報取得
            var url = App.WebRequest.GetUrl("data/json/top/" + App.User.Lang + ".json", null);
            string json = await App.WebRequest.GetAsync(url, null, 5);
            // When deserialization fails, the method returns false without touching the banner or
            // starting the telop.
            if (Common.Functions.DeserializeObject(json, out Items.TopItems topItem))
            {
                // The banner update is only posted to the main thread, so Telop.OnStart can run
                // before the colour and text change.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Any value other than true shows the closed state with the theme colour.
                    if (topItem.Shelter == true)
                    {
                        ShelterStatus.BackgroundColor = Color.Red;
                        ShelterStatusLabel.Text = Localization.Translate.Get("OpeningShelters");
                    }
                    else
                    {
                        ShelterStatus.BackgroundColor = Common.Constants.ThemeColor;
                        ShelterStatusLabel.Text = Localization.Translate.Get("ClosingShelters");
                    }
                });

                Telop.OnStart();
                return true;
            }
            return false;
        }

        private void Handle_Clicked(object sender, EventArgs e)
        {
            if (App.Processing.RunPossible())
            {
                if (!(sender is HomeButton btn))
                {
                    return;
                }

                switch (btn.TriggerType)
                {
                    case HomeTriggerType.PageLink:
                        // TriggerParam holds a type name. The page is pushed only if Type.GetType
                        // resolves it and the new instance is a BaseContentPage.
                        if (Activator.CreateInstance(Type.GetType(btn.TriggerParam)) is BaseContentPage page)
                        {
                            Navigation.PushAsync(page, App.Animation);
                        }
                        break;
                    case HomeTriggerType.UrlLinl:
                        Launcher.OpenAsync(new Uri(btn.TriggerParam));
                        break;
                    case HomeTriggerType.AppLink:
                        break;
                }
            }
        }

        private void Shelter_Clicked(object sender, EventArgs e)
        {
            // Tapping the status label opens ShelterPage with 0, while any other sender opens it
            // with 1. The page is shown modally inside a themed NavigationPage.
            Navigation.PushModalAsync(new NavigationPage(new Shelter.ShelterPage(sender == ShelterStatusLabel ? 0 : 1))
            {
                BarBackgroundColor = Common.Constants.ThemeColor,
                BarTextColor = Common.Constants.ThemeTitleColor
            }, App.Animation);
        }

        private void Telop_Clicked(object sender, EventArgs e)
        {
            if (App.Processing.RunPossible())
            {
                Telop.ShowNoticeTelop();
            }
        }
    }
}
