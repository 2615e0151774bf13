// Stand-in for Xamarin.Forms' FormsAppCompatActivity: hands the activity's life cycle and the back
// button to the application, as the real one does through its renderers.
using System.Linq;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Screen.Update();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!started) application?.SendStart();
            else application?.SendResume();
            started = true;
        }

        protected override void OnPause()
        {
            application?.SendSleep();
            base.OnPause();
        }

        /// <summary>
        /// The front popup is closed unless it handles Back itself (as Rg.Plugins.Popup does); else an open
        /// side menu is closed (as Android's drawer does); else the page in front handles Back first; a
        /// modal page is closed, otherwise the activity is.
        /// </summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main == null)
            {
                base.OnBackPressed();
                return;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return;
            }
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if ((modal ?? main) is MasterDetailPage menu && menu.IsPresented)
            {
                menu.IsPresented = false;
                return;
            }
            if ((modal ?? main).SendBackButtonPressed()) return;
            if (modal != null) main.Navigation.PopModalAsync();
            else base.OnBackPressed();
        }
    }
}
