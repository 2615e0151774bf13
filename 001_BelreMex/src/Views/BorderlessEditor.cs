/*
 * Declares an Editor subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    //Borderless Editor
    public class BorderlessEditor : Editor
    {
        public BorderlessEditor()
        {
        }
    }
}
