using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// Borderless Entry
    /// </summary>
    public class BorderlessEntry : Entry
	{
		/// <summary>
		/// Adds no behaviour and exists as a separate type from Entry.
		/// </summary>
		public BorderlessEntry()
		{
		}
	}
}
