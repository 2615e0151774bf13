/*
 * Shows a CustomCheckbox as a native Android CheckBox and keeps the two in step. IsChecked and
 * Color are copied onto the control once with a null property name, and again whenever the element
 * raises a change for one of them. A tap goes through ClickListener, which flips IsChecked on the
 * Forms element. The resulting property change then writes the value back to the native Checked
 * state.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CheckBox = Android.Widget.CheckBox;

[assembly: ExportRenderer(typeof(CustomCheckbox), typeof(CustomCheckboxRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class CustomCheckboxRenderer : ViewRenderer<CustomCheckbox, CheckBox>
    {
        CheckBox checkBox;

        public CustomCheckboxRenderer(Context context) :
            base(context)
        { }

        /// <summary>
        /// Uses e.NewElement without a null check, so it must be non-null here. The control is
        /// created and filled through the checkBox field before SetNativeControl, because
        /// CheckboxPropertyChanged reads that field, not Control.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<CustomCheckbox> e)
        {
            base.OnElementChanged(e);
            var model = e.NewElement;
            checkBox = new CheckBox(Context);
            checkBox.Tag = this;
            CheckboxPropertyChanged(model, null);
            // The listener holds the Forms element itself, so a tap changes the model, not just
            // the native view.
            checkBox.SetOnClickListener(new ClickListener(model));
            SetNativeControl(checkBox);
        }

        public class ClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            CustomCheckbox _myCheckbox;
            public ClickListener(CustomCheckbox myCheckbox)
            {
                _myCheckbox = myCheckbox;
            }
            public void OnClick(Android.Views.View v)
            {
                _myCheckbox.IsChecked = !_myCheckbox.IsChecked;
            }
        }

        /// <summary>
        /// A null propertyName applies every property, e.g. for the initial copy in
        /// OnElementChanged. A named property updates only its own part.
        /// </summary>
        void CheckboxPropertyChanged(CustomCheckbox model, string propertyName)
        {
            //propertyNameがnullの場合、初期値を反映 
            if (propertyName == null || CustomCheckbox.IsCheckedProperty.PropertyName == propertyName)
                checkBox.Checked = model.IsChecked;

            if (propertyName == null || CustomCheckbox.ColorProperty.PropertyName == propertyName)
            {
                // Each state spec pairs by index with an entry in colors. Because all four colors
                // are equal, the button tint is the same whether the box is enabled, checked or
                // pressed.
                var states = new int[][]
                {
                    new[] { Android.Resource.Attribute.StateEnabled },
                    new[] {Android.Resource.Attribute.StateEnabled},
                    new[] { Android.Resource.Attribute.StateChecked }, // checked
                    new[] { Android.Resource.Attribute.StatePressed }, // pressed
                };


                // ToAndroid yields a packed ARGB color, and the cast gives the int form that
                // ColorStateList takes.
                var color = (int)model.Color.ToAndroid();
                var colors = new[]
                {
                    color,
                    color,
                    color,
                    color
                };


                var colorStateList = new Android.Content.Res.ColorStateList(states, colors);
                checkBox.ButtonTintList = colorStateList;
            }
        }

        /// <summary>
        /// Property changes that arrive before the native CheckBox exists are ignored, base
        /// handling included. OnElementChanged later copies the current values anyway.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (checkBox != null)
            {
                base.OnElementPropertyChanged(sender, e);
                CheckboxPropertyChanged((CustomCheckbox)sender, e.PropertyName);
            }
        }
    }
}
