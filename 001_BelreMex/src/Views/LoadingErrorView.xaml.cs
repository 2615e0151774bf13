/*
 * A content view that shows a title message and raises Retry when Handle_Clicked runs; SetMessage
 * can be called from any thread.
 */
using System;
using BelreMex.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingErrorView : ContentView
    {
        #region Event

        public event EventHandler<EventArgs> Retry = delegate { };

        #endregion

        #region Constractor

        public LoadingErrorView()
        {
            InitializeComponent();
        }

        public LoadingErrorView(string title){
            InitializeComponent();
            SetMessage(title);
        }

        #endregion


        #region Public Method
        public void SetMessage(string title)
        {
            // The label update is queued on the main thread, so the text changes after this call
            // returns, including when the constructor sets it.
            Device.BeginInvokeOnMainThread(() =>
            {
                TitleLabel.Text = title;
            });
        }

        #endregion

        #region Private Method

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // Forwards the clicked control as sender, not this view.
            Retry?.Invoke(sender,e);
        }

        #endregion
    }
}
