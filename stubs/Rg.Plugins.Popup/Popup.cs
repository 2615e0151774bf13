// Stand-in for the Rg.Plugins.Popup package (not served here): popup pages kept in a layer of
// their own, which the headless platform shows in front of every page, with only the members the
// app and the platform call.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Nothing to set up: the headless platform shows the popup stack.</summary>
        public static void Init(object context)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the current one.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        /// <summary>The popups shown, the front one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>Shows the popup in front of everything, modal pages pushed later included.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            return Task.CompletedTask;
        }

        /// <summary>Closes the front popup.</summary>
        public Task PopAsync(bool animate = true)
        {
            if (stack.Count > 0)
            {
                stack.RemoveAt(stack.Count - 1);
            }
            return Task.CompletedTask;
        }

        /// <summary>Closes every popup.</summary>
        public Task PopAllAsync(bool animate = true)
        {
            stack.Clear();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
