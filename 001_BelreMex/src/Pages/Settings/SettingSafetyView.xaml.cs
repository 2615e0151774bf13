/*
 * Edits the user's safety profile (name, sex, phone, location toggle and memo) in a settings
 * panel. The constructor fills the sex picker and loads current values from App.User through
 * Reload. Save writes the controls back through ChangeInfo, while Clear only resets the controls
 * and stores nothing. Message builds the safety text from the name, or a fallback, and the memo.
 * Two flags show or hide the alert and location sections.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingSafetyView : StackLayout
    {
        bool _alertVisible = false;
        bool _locationVisible = false;

        public SettingSafetyView()
        {
            InitializeComponent();

            // The blank first entry lets index 0 mean that no sex is chosen, which Clear relies on
            // when it sets index 0.
            Sex.Items.Add(" ");
            Sex.Items.Add(Localization.Translate.Get("Male"));
            Sex.Items.Add(Localization.Translate.Get("Female"));
            Sex.Items.Add(Localization.Translate.Get("Other"));

            Reload();
        }
        public bool AlertVisible
        {
            get
            {
                return _alertVisible;
            }
            set
            {
                _alertVisible = value;
                Alert1.IsVisible = _alertVisible;
                Alert2.IsVisible = _alertVisible;
            }
        }

        public bool LocationVisible
        {
            get
            {
                return _locationVisible;
            }
            set
            {
                _locationVisible = value;
                LocationTitle.IsVisible = _locationVisible;
                LocationBox.IsVisible = _locationVisible;
            }
        }
        public bool IsLocation
        {
            get { return Location.IsToggled; }
            set { Location.IsToggled = value; }
        }
        public string InputName
        {
            get { return Name.Text; }
            set { Name.Text = value; }
        }
        public int InputSex
        {
            get { return Sex.SelectedIndex; }
            set { Sex.SelectedIndex = value; }
        }

        public string InputTel
        {
            get { return Tel.Text; }
            set { Tel.Text = value; }
        }
        public string InputMemo
        {
            get { return Memo.Text; }
            set { Memo.Text = value; }
        }



        public void Save()
        {
            // Sex is stored as the raw picker index, the same number Reload later puts back into
            // the picker.
            App.User.ChangeInfo(Name.Text, Sex.SelectedIndex, Tel.Text, Location.IsToggled, Memo.Text);
        }
        public void Reload()
        {
            Name.Text = App.User.SendName;
            // App.User.Sex is used directly as the picker index, so it must lie within 0 to 3 to
            // match the four entries added in the constructor.
            Sex.SelectedIndex = App.User.Sex;
            Tel.Text = App.User.Tel;
            Location.IsToggled = App.User.IsLocationSend;
            Memo.Text = App.User.Memo;
        }

        public void Clear()
        {
            Name.Text = "";
            Sex.SelectedIndex = 0;
            Tel.Text = "";
            Location.IsToggled = false;
            Memo.Text = "";
        }

        void Handle_Sex_Clicked(object sender, System.EventArgs e)
        {
            // Focusing the picker opens its list, so a tap on the sex field starts the choice.
            Sex.Focus();
        }

        void Handle_Sex_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Copies the chosen entry's text into SexInput, so that field follows the picker.
            SexInput.Text = Sex.SelectedItem.ToString();
        }

        public string Message()
        {
            var re = new StringBuilder();
            // SafetySend is used as a format string whose {0} gets the name; an empty name is
            // replaced by the translated NoName text.
            re.AppendFormat(Localization.Translate.Get("SafetySend"), string.IsNullOrEmpty(Name.Text) ? Localization.Translate.Get("NoName") : Name.Text);
            // Two line breaks separate the header from the memo part, which is added only when the
            // memo has text.
            re.AppendLine("");
            re.AppendLine("");

            if (!string.IsNullOrEmpty(Memo.Text))
            {
                re.AppendFormat(Localization.Translate.Get("SafetyMessage"), Memo.Text);
            }

            return re.ToString();
        }
    }
}
