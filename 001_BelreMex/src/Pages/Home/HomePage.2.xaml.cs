using System;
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
    /// <summary>
    /// One static generator is shared by every HomePage instance instead of one per page.
    /// </summary>
    static Random random = new Random();
  }
}
