/*
 * Collects a one-to-five star rating, a mobile number and feedback text, and posts them to a web
 * service. The constructor fills the labels from App.GetLabelByKey and, when the local usermaster
 * table has a row, locks the mobile field to that row's number. Each star tap handler redraws all
 * five stars and stores the chosen count in rateing. Submitting runs in a fixed order: rating
 * check, internet check, checkvalidation, then SaveFeedback, which sends the encrypted,
 * form-encoded fields and reports the outcome through alerts while Loading_activity is shown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingsPage : ContentPage
    {
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;
        /// <summary>
        /// Taken from the first usermaster row, or "N" when the table is empty.
        /// </summary>
        string islogin;
        public RatingsPage()
        {
            InitializeComponent();

            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            // The heading shows two lines, the feedback heading and then the mandatory-field note,
            // joined by a newline.
            lbl_heading.Text = App.GetLabelByKey("feedbkhd") + "\n" +App.GetLabelByKey("mandatory");
            lbl_taprating.Text = App.GetLabelByKey("taprating");
            lbl_mobno.Text = App.GetLabelByKey("entermob");
            entry_mobileno.Placeholder = App.GetLabelByKey("entermob");
            lbl_complaint.Text = App.GetLabelByKey("enterfeedbk");
            editor_complaint.Placeholder = App.GetLabelByKey("enterfeedbk");
            btn_skipratings.Text = App.GetLabelByKey("Skip");
            btn_submitratings.Text = App.GetLabelByKey("Submit");
            lbl_footer.Text = App.GetLabelByKey("footer");

            userMasterDatabase = new UserMasterDatabase();
            // Reads every row, but only the first one is used below.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
                entry_mobileno.Text = userMasterslist.ElementAt(0).MobileNo;
                // Disabled so that the number sent with the feedback is the stored one rather than
                // a typed one.
                entry_mobileno.IsEnabled = false;
                lbl_mobno.Text = App.GetLabelByKey("mobileno");
            }
            else
            {
                islogin = "N";
                // With no stored user, the label gets a " #" suffix and the field stays editable,
                // so the typed number must pass checkvalidation.
                lbl_mobno.Text = App.GetLabelByKey("entermob") + " #";
            }
        }

        /// <summary>
        /// Holds 1 to 5 once a star is tapped and stays at the int default 0 until then, which
        /// btn_submitratings_Clicked treats as no rating chosen.
        /// </summary>
        int rateing;
        /// <summary>
        /// Each of the five handlers selects the stars up to and including the tapped one and
        /// unselects the rest, so a lower tap clears higher stars; for example, tapping three after
        /// five leaves stars four and five unselected and rateing at 3.
        /// </summary>
        private void rateone_Tapped(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starunselected";
            ratethree.Source = "Starunselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 1;
        }

        private void ratetwo_Tapped(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starunselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 2;
        }

        private void ratethree_Tapped(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 3;
        }

        private void ratefour_Tapped(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starselected";
            ratefive.Source = "Starunselected";
            rateing = 4;
        }

        private void ratefive_Tapped(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starselected";
            ratefive.Source = "Starselected";
            rateing = 5;
        }

        /// <summary>
        /// Navigation from the toolbar is handed to App.sethomeclickonpages.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }

        private async void btn_submitratings_Clicked(object sender, EventArgs e)
        {
            // The rating check comes first, so no network or field checks run until a star is
            // chosen.
            if(rateing == 0)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("SelRating"), App.GetLabelByKey("close"));
                return;
            }
            // Only NetworkAccess.Internet counts as online; any other value, including
            // ConstrainedInternet, takes the offline branch.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (await checkvalidation() == true)
                {
                    await SaveFeedback();
                }
            }
            else
            {
                Loading_activity.IsVisible = false;
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                return;
            }
        }

        async System.Threading.Tasks.Task SaveFeedback()
        {
            // The spinner stays up with the savefeed text for the whole request, and every exit
            // path below hides it again.
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("savefeed");
            try
            {
                using var client = new System.Net.Http.HttpClient();
                // The same URI, App.Method_Name plus "/savemobileappfeedback", is also the target
                // passed to PostAsync.
                client.BaseAddress = new Uri(App.Method_Name + "/" + "savemobileappfeedback");
                // Each value goes through App.Encrypt first and is then URL-encoded, as an
                // x-www-form-urlencoded body needs; the rating is sent as its text, for example
                // "4".
                var postData = "&mobileno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(entry_mobileno.Text)) + "&rating=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(rateing.ToString()))
                    + "&feedback_details=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(editor_complaint.Text)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey));

                var content = new System.Net.Http.StringContent(postData, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                System.Net.Http.HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);
                // A non-success status shows the status code with the unconnect and tryagain
                // labels and leaves the user on this page, so they can retry.
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n"+ App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    return;
                }
                var result = await response.Content.ReadAsStringAsync();
                // A body containing "//tempuri" counts as a failed save: an error alert is shown
                // and then the page is popped off the navigation stack.
                if (result.Contains("//tempuri"))
                {
                    Loading_activity.IsVisible = false;
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errsavefeed"), App.GetLabelByKey("close"));
                    await Navigation.PopAsync();
                    return;
                }
                else
                {
                    // A body that is not valid JSON makes JObject.Parse throw, which ends in the
                    // general catch and shows the exception message.
                    var parsed = JObject.Parse(result);
                    if (parsed.HasValues)
                    {
                        // The success alert appears only when a top-level key
                        // savemobileappfeedback exists and the body text contains Column1;
                        // otherwise control falls through to hide the spinner with no message.
                        foreach (var item in parsed)
                        {
                            if (item.Key == "savemobileappfeedback")
                            {
                                if (result.Contains("Column1"))
                                {
                                    string savemobileappfeedback = App.Decrypt(parsed["savemobileappfeedback"][0]["Column1"].ToString());
                                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("sucesssavefeed"), App.GetLabelByKey("close"));
                                    Loading_activity.IsVisible = false;
                                    // After a success, navigation goes to
                                    // App.sethomeclickonInstantpages, the same call the Skip
                                    // button makes.
                                    App.sethomeclickonInstantpages();
                                }
                            }
                        }
                    }
                }
                Loading_activity.IsVisible = false;
                return;
            }
            catch (OperationCanceledException)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
                return;
            }
            catch (TimeoutException)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
                return;
            }
            catch (System.Net.Sockets.SocketException)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
                return;
            }
            catch (Exception ex)
            {
                // Any other failure shows its raw message, and the spinner is hidden only after
                // the alert is closed.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
                return;
            }
        }

        /// <summary>
        /// Skip leaves without any validation or network call.
        /// </summary>
        private void btn_skipratings_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }

        /// <summary>
        /// Returns true only when the number is exactly ten characters, parses as a long of at
        /// least 6000000000, and the feedback is non-empty; each failure shows its own alert and
        /// returns false. For example, "5987654321" has ten characters but is below 6000000000 and
        /// gets invalidmob, while "9876543210" passes.
        /// </summary>
        async System.Threading.Tasks.Task<bool> checkvalidation()
        {
            try
            {
                if (!string.IsNullOrEmpty(entry_mobileno.Text))
                {
                    if (entry_mobileno.Text.Length == 0)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (entry_mobileno.Text.Length != 10)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    // Text that is not all digits makes long.Parse throw; the catch below then
                    // shows the exception message and returns false.
                    if (long.Parse(entry_mobileno.Text) < 6000000000)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    if (string.IsNullOrEmpty(editor_complaint.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enterfeedbk"), App.GetLabelByKey("Close"));
                        return false;
                    }
                }
                else
                {
                    // The empty field is focused before the alert, so the user can type right
                    // after closing it.
                    entry_mobileno.Focus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("Close"));
                return false;
            }
            return true;
        }
    }
}
