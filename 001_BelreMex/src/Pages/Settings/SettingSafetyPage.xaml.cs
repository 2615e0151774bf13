/*
 * Saves or clears SafetySetting from two button handlers and shows a localized alert after each;
 * only saving raises Updated for listeners. Auto-reload is off and loading always reports success.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelreMex.Pages.Settings
{
    public partial class SettingSafetyPage : BaseContentPage
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no subscriber.
        /// </summary>
        public event EventHandler<EventArgs> Updated = (b, c) => { };

        public SettingSafetyPage()
        {
            InitializeComponent();

            AutoReload = false;
        }

        protected override async Task<bool> LoadingAsync()
        {
            return true;
        }

        private void Handle_Clicked_Clear(object sender, EventArgs e)
        {
            // When a run isn't possible, clearing is skipped silently, with no alert.
            if (!App.Processing.RunPossible())
                return;
            SafetySetting.Clear();
            Application.Current.MainPage.DisplayAlert(
                Localization.Translate.Get("AppName"),
                Localization.Translate.Get("DataClear"), "OK");
        }

        private void Handle_Clicked_Accept(object sender, EventArgs e)
        {
            SafetySetting.Save();
            // Raised after Save, so subscribers run once the settings are stored.
            Updated?.Invoke(sender, e);
            Application.Current.MainPage.DisplayAlert(
                Localization.Translate.Get("AppName"),
                Localization.Translate.Get("DataSave"),
                "OK");
        }
    }
}
