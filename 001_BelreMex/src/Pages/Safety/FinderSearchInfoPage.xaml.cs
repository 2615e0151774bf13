/*
 * Shows one person's details as label/value rows taken from the person and its note, leaving out
 * empty values, and offers a command that opens a URL on the device. The last known location is
 * shown as a map query link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelreMex.Localization;
using BelreMex.PersonFinder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Safety
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinderSearchInfoPage : BaseContentPage
    {
        public ICommand OpenUrlCommand { get; private set; } = new Command<string>((url) =>
        {
            // The string must be an absolute URL, or the Uri constructor throws.
            Device.OpenUri(new Uri(url));
        });

        public FinderSearchInfoPage()
        {
            InitializeComponent();

            AutoReload = false;
        }

        public FinderSearchInfoPage(Person person)
        {
            InitializeComponent();


            var url = "";
            // Spaces are removed and CR and LF each become commas, so "35.6, 139.7" becomes
            // "35.6,139.7"; a CRLF gives two commas.
            if (person.Note.LastKnownLocation != null)
                url = $"https://www.google.co.jp/maps?q={person.Note.LastKnownLocation.Replace(" ", "").Replace("\r", ",").Replace("\n", ",")}";

            BindingContext = person;

            var dic = new Dictionary<string, string>
            {
                { "登録日時", person.Note.EntryDate },
                { "自由記述", person.Description },
                { "電話番号", person.Note.AuthorPhone },
                { "年齢", person.Age },
                { "性別", person.Sex },
                { "安否", person.Note.StatusString },
                { "メモ", person.Note.Text },
                { "登録者", person.AuthorName },
                { "最終の位置情報",  string.IsNullOrEmpty(person.Note.LastKnownLocation) ? "" : url }
            };

            // Rows with null or empty values are skipped, so they never appear in the list.
            List.ItemsSource = dic.Where(t => !string.IsNullOrEmpty(t.Value));
        }

        async protected override System.Threading.Tasks.Task<bool> LoadingAsync()
        {
            // Reports success right away without loading anything.
            return true;
        }
    }
}
