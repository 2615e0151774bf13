/*
 * A ScrollView subclass that adds no members or behavior.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    public class HideScrollView : ScrollView
    {
        public HideScrollView()
        {
        }
    }
}
