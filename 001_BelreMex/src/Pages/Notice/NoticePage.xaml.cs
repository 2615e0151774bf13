/*
 * Enter loads a NoticeView on a background task, then shows that view on the main thread if
 * loading succeeded, or LoadingError if it failed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelreMex.Pages.Notice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticePage : BaseContentPage
    {
        private NoticeView noticeView;

        public NoticePage() {
            InitializeComponent();
        }

        public NoticePage(EventHandler handler)
        {
            InitializeComponent();
            Content = Loading;
            noticeView = new NoticeView(this, handler);
        }

        public override void Enter()
        {
            Task.Run(async () =>
            {
                // Reuses the view built by the handler constructor; after the parameterless
                // constructor it is null, so one is made here without a handler.
                noticeView = noticeView == null ? new NoticeView(this, null) : noticeView;
                bool isSuccess = await noticeView.LoadingAsync();

                // Content is a UI property, so it is set on the main thread, not inside Task.Run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = (isSuccess) ? noticeView : LoadingError;
                });
            });
        }

        protected override async Task<bool> LoadingAsync()
        {
            return true;
        }

	}
}
