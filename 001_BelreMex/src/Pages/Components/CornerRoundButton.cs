/*
 * Button preset to the theme colour, with the AiForms border effect switched on at radius 10;
 * callers can still set BackgroundColor afterwards.
 */
using AiForms.Effects;
using BelreMex.Common;
using Xamarin.Forms;

namespace BelreMex.Pages.Components
{
    /// <summary>
    /// 角丸のボタン (既定はテーマ色)
    /// </summary>
    public class CornerRoundButton : Button
    {
        public CornerRoundButton()
        {
            BackgroundColor = Constants.ThemeColor;
            Border.SetOn(this, true);
            Border.SetRadius(this, 10);
        }
    }
}
