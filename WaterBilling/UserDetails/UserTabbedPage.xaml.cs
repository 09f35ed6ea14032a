/*
 * Post-login tabbed shell with four child pages and Android tabs at the bottom. It opens on the
 * tab given by App.CurrentTabpageIndex, then resets that index to 0. The toolbar logout reads the
 * stored mobile number and asks for confirmation. If the user agrees, it clears UserMaster and
 * replaces the app's main page with a navigation page around MainPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserTabbedPage : TabbedPage
    {
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMastersList = new List<UserMaster>();
        public UserTabbedPage(Page pagename)
        {
            InitializeComponent();

            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");

            this.BarBackgroundColor = Color.FromHex("#2196f3");
            this.SelectedTabColor = Color.White;
            this.UnselectedTabColor = Color.Black;

            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(On<Xamarin.Forms.PlatformConfiguration.Android>(),
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);

            Children.Add(new DashBoardPage());
            Children.Add(new SearchAfterLoginPage());
            Children.Add(new ChangeLanguagePage());
            Children.Add(new AboutPage());

            // The index must be between 0 and 3 to match the four children added above; for
            // example, 2 opens ChangeLanguagePage. Resetting it to 0 means the next construction
            // starts on DashBoardPage unless a caller sets the index first.
            CurrentPage = Children[App.CurrentTabpageIndex];
            App.CurrentTabpageIndex = 0;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            userMasterDatabase = new UserMasterDatabase();
            userMastersList = (from t in userMasterDatabase.GetUserMaster("Select * from UserMaster")
                               select t).ToList();

            // Only the first stored user is used. ElementAt(0) throws if UserMaster has no rows.
            var mobileno = userMastersList.ElementAt(0).MobileNo.ToString();

            if (await DisplayAlert(App.GetLabelByKey("Logout"), App.GetLabelByKey("AreYouSure") + mobileno + " " + App.GetLabelByKey("youlogout"), App.GetLabelByKey("yes"), App.GetLabelByKey("no")))
            {
                userMasterDatabase.DeleteUserMaster();
                // Replacing MainPage discards this tabbed page and its whole navigation stack, so
                // Back cannot return to the logged-in tabs.
                Application.Current.MainPage = new NavigationPage(new MainPage())
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
        }
    }
}
