/*
 * Declares a Xamarin.Forms view whose state is a latitude, a longitude and an error flag, each a
 * two-way bindable property, along with an event-args type that carries one integer. The view
 * defines no content or drawing of its own.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BelreMex.Views
{
    public class SegmentSelectEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class StreetView : View, INotifyPropertyChanged
    {
        /// <summary>
        /// TwoWay by default, so a change made on the view is written back to a bound source. Both
        /// coordinates start at 0.0 until they are set.
        /// </summary>
        public static readonly BindableProperty LatitudeProperty = BindableProperty.Create(
            propertyName: nameof(Latitude),
            returnType: typeof(double),
            declaringType: typeof(StreetView),
            defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty LongitudeProperty = BindableProperty.Create(
            propertyName: nameof(Longitude),
            returnType: typeof(double),
            declaringType: typeof(StreetView),
            defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsErrorProperty = BindableProperty.Create(
            propertyName: nameof(IsError),
            returnType: typeof(bool),
            declaringType: typeof(StreetView),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public double Latitude
        {
            get { return (double)GetValue(LatitudeProperty); }
            set { SetValue(LatitudeProperty, value); }
        }

        public double Longitude
        {
            get { return (double)GetValue(LongitudeProperty); }
            set { SetValue(LongitudeProperty, value); }
        }

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            // SetValue already raises PropertyChanged when the value changes. The extra call
            // raises it again, even when the value stays the same.
            set { SetValue(IsErrorProperty, value); OnPropertyChanged(nameof(IsError)); }
        }
    }
}
