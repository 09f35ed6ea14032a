/*
 * Sign-in page that has the user type a mobile number twice, checks both entries and, if they
 * match, saves a user record marked as logged in and replaces the app's main page with a
 * navigation page that hosts the tabbed dashboard. All visible text comes from App.GetLabelByKey.
 * The two text-changed handlers move focus on once ten characters are typed. On a tap, the first
 * entry is checked before the confirmation entry; each check shows one alert and stops at the
 * first failure.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
        
        /// <summary>
        /// Created in the constructor and used only by the sign-in handler to replace the stored
        /// user record.
        /// </summary>
        UserMasterDatabase userMasterDatabase;
        public LoginPage()
		{
			InitializeComponent ();
            // Label, placeholder and button text are looked up by key, so the shown wording
            // depends on what App.GetLabelByKey returns for each key.
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_signin.Text = App.GetLabelByKey("signin");
            Entry_regMobileNo.Placeholder = App.GetLabelByKey("entermob");
            Entry_regconfirmMobileNo.Placeholder = App.GetLabelByKey("conmob");
            btn_registermobno.Text = App.GetLabelByKey("signin");
            lbl_footer.Text = App.GetLabelByKey("footer");
            userMasterDatabase = new UserMasterDatabase();

            // Puts the cursor in the first mobile entry as soon as the page is built.
            Entry_regMobileNo.Focus();
        }

        private void Entry_Mobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Once exactly ten characters are present, focus jumps to the confirmation entry;
                // any exception in this handler is ignored.
                if (Entry_regMobileNo.Text.Length == 10)
                {
                    Entry_regMobileNo.Unfocus();
                    Entry_regconfirmMobileNo.Focus();
                }
            }
            catch { }
        }

        private async void btn_registermobno_Clicked(object sender, EventArgs e)
        {
            // The awaits run in order, so a bad first entry gives its alert and the confirmation
            // entry is not checked at all.
            if (await checkvalidationreg()==true) 
            {
                if (await checkvalidationconfirmreg()==true) 
                {
                    // Exact string comparison: "9876543210" and " 9876543210" do not match and
                    // lead to the mismatch alert.
                    if (Entry_regMobileNo.Text.Equals(Entry_regconfirmMobileNo.Text))
                    {
                        // Existing user data is deleted before the new record with islogin "Y" is
                        // added.
                        userMasterDatabase.DeleteUserMaster();
                        UserMaster item = new UserMaster();
                        item.MobileNo = Entry_regconfirmMobileNo.Text.ToString();
                        item.islogin = "Y";
                        userMasterDatabase.AddUserMaster(item);
                        // Assigning MainPage rather than pushing a page means the sign-in page is
                        // not left on a navigation stack under the dashboard.
                        App.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage()))
                        {
                            BarBackgroundColor = Color.FromHex("#2196f3"),
                            BarTextColor = Color.WhiteSmoke
                        };
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("conmobvalid"), App.GetLabelByKey("close"));
                    }
                }
            }
            
        }
        /// <summary>
        /// Returns true only after four checks pass in order: not null or empty, at least ten
        /// characters, numeric per App.isNumeric, and a value of at least 6000000000. For example,
        /// "5999999999" passes the first three but fails the last, while "9876543210" passes.
        /// </summary>
        private async Task<bool> checkvalidationreg() { 
            try
            {
               

                if (string.IsNullOrEmpty(Entry_regMobileNo.Text))
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entermob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (Entry_regMobileNo.Text.Length == 0)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (Entry_regMobileNo.Text.Length < 10)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (App.isNumeric(Entry_regMobileNo.Text) == false)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("numeric")+" "+ App.GetLabelByKey("mobileno"), App.GetLabelByKey("Close"));
                    return false;
                }             
                // A digit string too large for a long makes long.Parse throw, which lands in the
                // catch below and shows the exception message.
                if (long.Parse(Entry_regMobileNo.Text) < 6000000000)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                    return false;
                }
            }

            catch (Exception ex)
            {
                // Any exception counts as a failed check, so sign-in does not go ahead.
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, "OK");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies the same four checks to the confirmation entry, with its own message keys for
        /// the empty and short cases.
        /// </summary>
        private async Task<bool> checkvalidationconfirmreg()
        {
            try
            {


                if (string.IsNullOrEmpty(Entry_regconfirmMobileNo.Text))
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enconmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (Entry_regconfirmMobileNo.Text.Length == 0)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmobcon"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (Entry_regconfirmMobileNo.Text.Length < 10)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmobcon"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (App.isNumeric(Entry_regconfirmMobileNo.Text) == false)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("numeric") + " " + App.GetLabelByKey("conmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (long.Parse(Entry_regconfirmMobileNo.Text) < 6000000000)
                {

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                    return false;
                }
            }

            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, "OK");
                return false;
            }
            return true;
        }

        private void Entry_regconfirmMobileNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // At ten characters the confirmation entry loses focus, with no further field to
                // move to.
                if (Entry_regconfirmMobileNo.Text.Length == 10)
                {
                    Entry_regconfirmMobileNo.Unfocus();
                }
            }
            catch { }
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The toolbar action is handed entirely to App.sethomeclickonpages.
            App.sethomeclickonpages();
        }
    }
}
