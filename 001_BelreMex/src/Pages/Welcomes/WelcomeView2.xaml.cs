/*
 * Collects three welcome-flow answers (area, birth year and sex), each chosen through an action
 * sheet, and stores them as integer keys where 0 means nothing chosen. Each button's text also
 * holds the state: it shows the current choice, so that choice is left out of the list, and a
 * Release option appears only when the text is set. Birth year and sex share OnSelect, which maps
 * the chosen label back to its dictionary key. Area is chosen in two steps: the resident type is
 * picked first, then a modal AreaPage supplies the code. Next hands all three keys to
 * WelcomeView3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Pages.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Welcomes
{
    //避難者情報
    public partial class WelcomeView2 : ContentView
    {
        Dictionary<int, string> DicArea = new Dictionary<int, string>()
        {
            { 1, Translate.Get("Resident")},
            { 2, Translate.Get("NonResident")},
        };

        /// <summary>
        /// Starts with one catch-all entry keyed to the year 100 years ago. The constructor then
        /// adds one entry per year, so if the current year is Y, the keys run Y-100, Y-99 … Y.
        /// </summary>
        Dictionary<int, string> DicBirth = new Dictionary<int, string>()
        {
            { DateTime.Now.AddYears(-100).Year,DateTime.Now.AddYears(-100).ToString(Translate.Get("FormatBeforeYear"))},
        };

        Dictionary<int, string> DicSex = new Dictionary<int, string>()
        {
            { 1, Translate.Get("Male")},
            { 2, Translate.Get("Female")},
            { 3, Translate.Get("Other")},
        };

        /// <summary>
        /// Release resets these to 0, and they are passed on unchanged even if they were never
        /// picked.
        /// </summary>
        int SelectArea = 0;
        int SelectBirth = 0;
        int SelectSex = 0;

        public WelcomeView2()
        {
            InitializeComponent();

            // Years are added in ascending order, so the action sheet lists the oldest years
            // first, just after the catch-all entry.
            for (var year = DateTime.Now.AddYears(-99).Year; year <= DateTime.Now.Year; year++)
            {
                DicBirth.Add(year, $"{year}年");
            }
        }

        //次へ
        private void Handle_Clicked(object sender, EventArgs e)
        {
            //処理中なら無効
            if (!App.Processing.RunPossible()) return;

            WelcomePage page = new WelcomePage()
            {
                Content = new WelcomeView3(SelectArea, SelectBirth, SelectSex)
            };
            // Hides the back button so the new page cannot return to this view with it.
            NavigationPage.SetHasBackButton(page, false);
            Navigation.PushAsync(page, App.Animation);
        }

        //地域選択
        private async void Handle_Area_Clicked(object sender, EventArgs e)
        {
            CornerRoundInput button = sender as CornerRoundInput;

            // Leaves out the label already shown on the button, so the current choice is not
            // offered again.
            string[] choices = DicArea
                    .Where(t => t.Value != button.Text)
                    .Select(t => t.Value)
                    .ToArray();

            string selected = await Application.Current.MainPage.DisplayActionSheet(Translate.Get("PleaseSelectArea"),
                Translate.Get("Close"),
                string.IsNullOrEmpty(button.Text) ? null : Translate.Get("Release"),
                choices);

            //未選択かCloseなら処理を抜ける
            if (string.IsNullOrEmpty(selected) || selected.Equals(Translate.Get("Close"))) return;

            //解除
            if (selected.Equals(Translate.Get("Release")))
            {
                button.Text = "";
                SelectArea = 0;
            }
            else
            {
                //居住区分を選択された表示名から特定
                int regident_type = selected.Equals(Translate.Get("Resident")) ? 1 : 2;

                //地域一覧ページを開く
                AreaPage areaPage = new AreaPage(regident_type);
                // The handler is attached before the modal is pushed, so a selection made in
                // AreaPage always reaches this view. Non-residents (type 2) get the group name in
                // front of the area name.
                areaPage.Selected += (sender2, e2) =>
                {
                    if (sender2 is AreaItems item)
                    {
                        SelectArea = item.Code;
                        button.Text = (regident_type == 2 ? item.GroupName : "") + item.Name;
                    }
                    // The modal is closed even when the sender is not an AreaItems, and in that
                    // case the previous area is kept.
                    Navigation.PopModalAsync(App.Animation);
                };
                await Navigation.PushModalAsync(new NavigationPage(areaPage) { BarTextColor = Color.White }, App.Animation);
            }
        }

        private async void Handle_Birth_Clicked(object sender, EventArgs e)
        {
            SelectBirth = await OnSelect(DicBirth, sender as CornerRoundInput, Translate.Get("PleaseSelectBirth"));
        }

        private async void Handle_Sex_Clicked(object sender, EventArgs e)
        {
            SelectSex = await OnSelect(DicSex, sender as CornerRoundInput, Translate.Get("PleaseSelectSex"));
        }

        private async Task<int> OnSelect(Dictionary<int, string> dicSelector, CornerRoundInput button, string selectMessage)
        {
            string[] choices = dicSelector
                    .Where(t => t.Value != button.Text)
                    .Select(t => t.Value)
                    .ToArray();

            string selected = await Application.Current.MainPage.DisplayActionSheet(selectMessage,
                Translate.Get("Close"),
                string.IsNullOrEmpty(button.Text) ? null : Translate.Get("Release"),
                choices);

            //未選択かCloseなら現在の選択を維持
            if (string.IsNullOrEmpty(selected) || selected.Equals(Translate.Get("Close")))
            {
                // Looks up the key of the text still shown on the button; when the text is empty,
                // FirstOrDefault returns 0.
                return dicSelector.Where(t => t.Value == button.Text).Select(t => t.Key).FirstOrDefault();
            }

            //解除なら
            if (selected.Equals(Translate.Get("Release")))
            {
                button.Text = "";
                return 0;
            }

            //ボタンの表示テキストを変更し、IDを返却
            button.Text = selected;
            // Maps the chosen label back to its key; if two entries shared a label, the first key
            // found would be returned.
            return dicSelector.Where(t => t.Value == selected).Select(t => t.Key).FirstOrDefault();
        }
    }
}
