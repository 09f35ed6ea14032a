/*
 * Lets the user switch between the language of btn_english (0) and btn_hindi (1). The current
 * choice gets a check mark, and a pick rewrites the stored language, sets App.Language and
 * rebuilds the home page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLanguagePage : ContentPage
    {
        public ChangeLanguagePage()
        {
            InitializeComponent();
            Title = App.GetLabelByKey("changelanguage");
            lbl_heading.Text = App.GetLabelByKey("changelanguage");
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            (App.Language == 0 ? btn_english : btn_hindi).Text += " ✔";
        }

        private void btn_english_Clicked(object sender, EventArgs e)
        {
            SaveLanguage(0);
        }

        private void btn_hindi_Clicked(object sender, EventArgs e)
        {
            SaveLanguage(1);
        }

        private async void SaveLanguage(int language)
        {
            try
            {
                LanguageMasterDatabase languageMasterDatabase = new LanguageMasterDatabase();
                // Deleting first keeps a single row, which Getsavedlanguage reads with
                // FirstOrDefault.
                languageMasterDatabase.DeleteLanguageMaster();
                languageMasterDatabase.AddLanguageMaster(new LanguageMaster { Language = language.ToString() });
                // Set before the home page is rebuilt, so labels looked up while building it use
                // the new choice.
                App.Language = language;
                App.sethomeclickonpages();
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
            }
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }
    }
}
