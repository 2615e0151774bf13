/*
 * Fetches the notice list for the user's language and keeps only telop notices whose publish
 * window covers today, newest first. It then runs a self-rescheduling loop that slides each
 * notice's name across the screen from right to left. Each pass reads the shared TelopNews and
 * TelopIndex, so a later fetch swaps the list without restarting the loop. ShowNoticeTelop opens
 * the notice currently bound to Telop and, from the page's callback, stores it as read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.LocalStorage;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Views;

namespace BelreMex.Pages.Home
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HomeTelopView : HideScrollView
  {
    List<NoticeItems> TelopNews = new List<NoticeItems>();
    int TelopIndex = -1;
    bool TelopStarted = false;

    public HomeTelopView()
    {
      InitializeComponent();
    }

    public void OnStart()
    {
      HandleActionTimer();
    }

    public void OnStop()
    {
    }

    async void HandleActionTimer()
    {
      var json = await App.WebRequest.GetAsync(App.WebRequest.GetUrl($"data/json/notice/{App.User.Lang}.json"), null, 5);
      // If the response does not deserialize, the old list and any running loop are left as they
      // were.
      if (!Functions.DeserializeObject<List<NoticeItems>>(json, out var items))
      {
        return;
      }

      TelopNews = items.Where(x => x.IsTelop && x.PublishStart.Date <= DateTime.Now.Date && x.PublishEnd.Date >= DateTime.Now.Date)
                       .Select(x => x)
                       .OrderByDescending(x => x.PublishStart)
                       .ToList();

      // The loop steps the index before showing, so -1 shows the newest first.
      TelopIndex = -1;
      IsVisible = TelopNews.Count > 0;

      // The scroll loop starts only once while it runs; later calls only replace the list it reads.
      if (!TelopStarted)
      {
        RunTelopAsync();
        TelopStarted = true;
      }
    }

    public void ShowNoticeTelop()
    {
      if (Telop.BindingContext is NoticeItems noticeItems)
      {
        // Appending the current Unix time makes every request URL differ.
        var url = App.WebRequest.GetUrl($"data/html/notice/{noticeItems.Language}/{noticeItems.Id}.html?tm={Functions.GetNowUnixTime()}");
        Navigation.PushAsync(new WebViewPage(Translate.Get("Notice"), url, false, false, false, (obj, args) =>
        {
          NoticeItems oldItem;
          using (var db = new DbNotice())
          {
            var items = db.GetItems().ToList();
            oldItem = items.Where(x => x.Id == noticeItems.Id).FirstOrDefault();
            // A notice counts as unread until its stored row is marked read.
            noticeItems.IsUnread = (oldItem == null || oldItem.IsUnread);
          }

          if (noticeItems.IsUnread)
          {
            using (var db = new DbNotice())
            {
              noticeItems.IsUnread = false;
              // The second argument is true when no stored row matched this notice's Id.
              db.SaveItem(noticeItems, oldItem == null);
            }
          }
        }), App.Animation);
      }
    }

    async void RunTelopAsync()
    {
      await Task.Delay(10);
      
      // With an empty list the loop ends and no further animation is scheduled; the next fetch
      // starts it again.
      if (TelopNews.Count > 0)
      {
        Device.BeginInvokeOnMainThread(() =>
        {
          // This wraps to the start, so with 3 notices index 2 steps to 0.
          TelopIndex = TelopIndex >= TelopNews.Count - 1 ? 0 : TelopIndex + 1;
          Telop.BindingContext = TelopNews[TelopIndex];
          // The left margin of one page width starts the text just off the right edge.
          Telop.Margin = new Thickness(Application.Current.MainPage.Width, 0, 0, 0);
          Telop.TranslationX = 0;

          // For example, width 400, a name of 10 characters and FontSize 14 give 400 + 140 + 20 =
          // 560, and a period of 56000 / 5 = 11200 ms.
          var targetX = Application.Current.MainPage.Width + (TelopNews[TelopIndex].Name.Length * Telop.FontSize) + 20;
          var period = (targetX * 100) / 5;

          // The next pass starts only after this slide finishes.
          Telop.TranslateTo(-targetX, 0, (uint)period, null).ContinueWith(t =>
          {
            RunTelopAsync();
          });
        });
      }
      else
      {
        TelopStarted = false;
      }
    }
  }
}
