/*
 * A tappable map-type button that shows a title and an icon, and styles itself theme-colored when
 * active and white when inactive.
 */
using AiForms.Effects;
using BelreMex.Common;
using BelreMex.Converter;
using BelreMex.Localization;
using BelreMex.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Maps
{
	public partial class MapTypeButton : ClickableStackLayout
	{
		public MapTypeButton()
		{
			InitializeComponent();
		}

		private string iconPath;

		public string Title
		{
			get
			{
				return TitleLabel.Text;
			}
			set
			{
				TitleLabel.Text = value;
			}
		}

		public string Icon
		{
			get
			{
				return iconPath;
			}
			set
			{
				iconPath = value;
				// The raw path is kept in iconPath, so the getter returns the string that was set
				// rather than the converted image source.
				IconImage.Source = ImageResourceConverter.Convert(value, null, null);
			}
		}

		public bool IsChangeColor { get; set; }

		private bool _IsActivate;
		public bool IsActivate
		{
			get
			{
				return _IsActivate;
			}
			set
			{
				if (value)
				{
					BackgroundColor = Constants.ThemeColor;
					TitleLabel.TextColor = Color.White;
					// IsChangeColor must already be true when IsActivate is set, because the icon
					// tint is applied only at that moment.
					if(IsChangeColor)
					{
						IconImage.ImageColor = Color.White;
					}
				}
				else
				{
					BackgroundColor = Color.White;
					TitleLabel.TextColor = Color.FromHex("#555555");
					if (IsChangeColor)
					{
						IconImage.ImageColor = Color.Transparent;
					}
				}
				_IsActivate = value;
				// The button is disabled while active and enabled again when it is deactivated.
				IsEnabled = !_IsActivate;
			}
		}
	}
}
