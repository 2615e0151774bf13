/*
 * Exposes a collection of views to data binding. Replacing the whole collection raises
 * PropertyChanged so that bound views reload it, while ObservableCollection itself signals items
 * being added or removed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BelreMex.Pages
{
    public class CarouselViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<View> _myItemsSource;

        public event PropertyChangedEventHandler PropertyChanged;

        public CarouselViewModel(ObservableCollection<View> views)
        {
            MyItemsSource = views;
            MyCommand = new Command(() =>
            {
            });
        }

        public ObservableCollection<View> MyItemsSource
        {
            get { return _myItemsSource; }
            set
            {
                _myItemsSource = value;
                // This runs on every assignment, including the first one in the constructor. It
                // also runs when the same instance is passed again, because the setter does not
                // check for equality.
                OnPropertyChanged(nameof(MyItemsSource));
            }
        }

        public Command MyCommand { get; protected set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when nothing has subscribed yet.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
