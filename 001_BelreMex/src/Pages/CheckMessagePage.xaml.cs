/*
 * Shows a popup with a title, either a text message or a supplied view, and a checkbox whose
 * visibility the caller chooses. Agree first stores the checkbox state under the given name
 * through App.MessageChecker, then closes the popup and runs the success callback. Cancel closes
 * the popup and runs the cancel callback without storing anything. Both buttons do nothing when
 * App.Processing.RunPossible() returns false.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckMessagePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Key for the stored checkbox state; only the parameterized constructors set it, so the
        /// parameterless one leaves it null.
        /// </summary>
        private string updatePropertyName;
        private Action SuccessAction;
        private Action CancelAction;

        public CheckMessagePage()
        {
            InitializeComponent();
        }

        public CheckMessagePage(string name, string title, string message, System.Action successAction = null, System.Action cancelAction = null, bool isCheckBoxVisible = true)
        {
            InitializeComponent();
            updatePropertyName = name;
            TitleLabel.Text = title;
            SuccessAction = successAction;
            CancelAction = cancelAction;
            Message.Text = message;
            NextViewChecked.IsVisible = isCheckBoxVisible;

        }

        /// <summary>
        /// Same as the text overload, except the view fills Contents instead of setting Message.
        /// </summary>
        public CheckMessagePage(string name, string title, View view, System.Action successAction = null, System.Action cancelAction = null, bool isCheckBoxVisible = true)
        {
            InitializeComponent();
            updatePropertyName = name;
            TitleLabel.Text = title;
            SuccessAction = successAction;
            CancelAction = cancelAction;
            Contents.Content = view;
            NextViewChecked.IsVisible = isCheckBoxVisible;

        }

        void Handle_Clicked_Agree(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;

            // Stored even when the popup stack is empty and nothing closes.
            App.MessageChecker.SetBool(updatePropertyName, NextViewChecked.IsChecked);

            // Callbacks run only while some popup is on the stack.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                // The close is queued, not awaited, so the callback below is called without
                // waiting for it to finish.
                Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false));

                if (SuccessAction != null)
                {
                    SuccessAction();
                }
            }

        }

        void Handle_Clicked_Cancel(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;

            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false));

                if (CancelAction != null)
                {
                    CancelAction();
                }
            }
        }

        void ClickableLabel_Clicked(System.Object sender, System.EventArgs e)
        {
            // Tapping the label text toggles the checkbox.
            NextViewChecked.IsChecked = !NextViewChecked.IsChecked;
        }
    }
}
