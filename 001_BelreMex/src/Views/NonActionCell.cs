/*
 * A ViewCell disabled at construction, so its row can't be selected.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 選択できない行 (グループの見出しなど)
    /// </summary>
    public class NonActionCell : ViewCell
    {
        public NonActionCell()
        {
            IsEnabled = false;
        }
    }
}
