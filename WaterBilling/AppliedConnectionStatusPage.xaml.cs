/*
 * Lets a user look up the status of a water-connection application by application number and
 * mobile number. The constructor fills the page labels from App.GetLabelByKey and reads the local
 * usermaster table; when a stored user exists, that user's mobile number is filled in and locked.
 * The search button runs checkvalidation, and only when it returns true does
 * ViewAppliedConnectionStatus post the encrypted inputs to the remote getoldapplicationdetails
 * endpoint. The decrypted reply either fills the result labels in stack_statuslabels or appears as
 * an alert. Loading_activity is the busy indicator: it is shown at the start of the lookup and
 * hidden again on its exit paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppliedConnectionStatusPage : ContentPage
    {
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;
        /// <summary>
        /// Holds the islogin value of the first stored user row, or "N" when the usermaster table
        /// is empty.
        /// </summary>
        string islogin;

        public AppliedConnectionStatusPage()
        {
            InitializeComponent();
            // Results stay hidden until a lookup returns application rows.
            stack_statuslabels.IsVisible = false;

            entry_applicationno.Focus();

            userMasterDatabase = new UserMasterDatabase();

            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");

            lbl_heading.Text = App.GetLabelByKey("connstatus") + "\n" + App.GetLabelByKey("mandatory");

            lbl_enterappno.Text = App.GetLabelByKey("enterappno") + " #";
            btn_search.Text = App.GetLabelByKey("search");
            lbl_footer.Text = App.GetLabelByKey("footer");

            entry_mobileno.Placeholder = App.GetLabelByKey("entermob");

            // Reads every usermaster row, but only the first row is used below.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();

            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
                entry_mobileno.Text = userMasterslist.ElementAt(0).MobileNo;
                // Locked so a stored user's lookup always sends the registered mobile number.
                entry_mobileno.IsEnabled = false;

                lbl_mobno.Text = App.GetLabelByKey("mobileno");
            }
            else
            {
                islogin = "N";

                // With no stored user the number must be typed in, so the label gets the same " #"
                // suffix as the application-number label.
                lbl_mobno.Text = App.GetLabelByKey("entermob") + " #";
                entry_mobileno.Placeholder = App.GetLabelByKey("entermob");
            }

        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }

        private async void btn_search_Clicked(object sender, EventArgs e)
        {
            // The lookup only starts once validation succeeds, so no request is sent while an
            // alert is reporting bad input.
            if (await checkvalidation())
                await ViewAppliedConnectionStatus();
        }

        async Task<bool> checkvalidation()
        {
            try
            {
                // An empty application number shows the enterappno alert; a non-empty one must
                // also pass App.isNumericSlash.
                if (!string.IsNullOrEmpty(entry_applicationno.Text))
                {
                    if (entry_applicationno.Text.Length == 0)
                    {
                        entry_applicationno.Focus();
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enterappno"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (!App.isNumericSlash(entry_applicationno.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlynumslash"), App.GetLabelByKey("close"));
                        return false;
                    }                  
                }
                else
                {
                    entry_applicationno.Focus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enterappno"), App.GetLabelByKey("close"));
                    return false;
                }

                // The mobile number must be exactly 10 characters and parse to at least
                // 6000000000. For example, "5999999999" gets the invalidmob alert and "9876543210"
                // passes.
                if (!string.IsNullOrEmpty(entry_mobileno.Text))
                {
                    int length = entry_mobileno.Text.Length;
                    if (length == 0)
                    {
                        entry_mobileno.Focus();
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (length != 10)
                    {
                        entry_mobileno.Focus();
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (long.Parse(entry_mobileno.Text) < 6000000000)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                }
                else
                {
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
            // Reached only after both fields have passed every check.
            return true;
        }

        async Task ViewAppliedConnectionStatus()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchdtls");

            // Without internet access no request is made; the nointernet alert is shown and the
            // indicator hidden.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    // The base address is the full endpoint URL, and PostAsync posts to that same
                    // address.
                    client.BaseAddress = new Uri(App.Method_Name + "/getoldapplicationdetails");
                    // The application number gets a "WC/" prefix before encryption. Each value is
                    // encrypted with App.Encrypt and then URL-encoded so that any reserved
                    // characters in the encrypted text survive the form encoding.
                    var formContent = new StringContent("ApplicationId=" + HttpUtility.UrlEncode(App.Encrypt("WC/" + entry_applicationno.Text))
                        + "&mobileno=" + HttpUtility.UrlEncode(App.Encrypt(entry_mobileno.Text))
                        + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                         + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                    var response = await client.PostAsync(client.BaseAddress, formContent);

                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();

                        // A reply containing "//tempuri.org/" is treated as no record found and is
                        // never parsed as JSON.
                        if (json.Contains("//tempuri.org/"))
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            
                            // A reply that is not a JSON object makes JObject.Parse throw, which
                            // the general catch below reports.
                            JObject parsed = JObject.Parse(json);

                            if (parsed.HasValues)
                            {
                                // Only the "getoldapplicationdetails" property is used; any other
                                // top-level properties are ignored.
                                foreach (KeyValuePair<String, JToken> obj in parsed)
                                {
                                    if (obj.Key == "getoldapplicationdetails")
                                    {
                                        var jarray = obj.Value;

                                        // The search runs over the whole reply text. If "Column1"
                                        // appears anywhere, the reply is read as a message:
                                        // Column1 of the first array element is decrypted and
                                        // shown, and the results stay hidden.
                                        if (json.Contains("Column1"))
                                        {
                                            stack_statuslabels.IsVisible = false;
                                            Loading_activity.IsVisible = false;
                                            await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["getoldapplicationdetails"][0]["Column1"].ToString()), App.GetLabelByKey("close"));
                                        }
                                        else
                                        {
                                            // Each element overwrites the same labels, so with
                                            // several rows the last row's values stay on screen.
                                            // With an empty array no label is set, but the results
                                            // stack is still shown.
                                            foreach (var item in jarray)
                                            {
                                                lbl_dateofsubmissionkey.Text = App.GetLabelByKey("dateofsubmission");
                                                lbl_namekey.Text = App.GetLabelByKey("Name");
                                                lbl_addresskey.Text = App.GetLabelByKey("address");
                                                lbl_statuskey.Text = App.GetLabelByKey("status");

                                                // Every value in the reply is encrypted and must go
                                                // through App.Decrypt before display.
                                                lbl_dateofsubmission.Text = App.Decrypt(item["FormSubmissionDate"].ToString());
                                                lbl_name.Text = App.Decrypt(item["OwnerName"].ToString());
                                                lbl_address.Text = App.Decrypt(item["CorrespondenseAddress"].ToString());

                                                var statusofapplication = App.Decrypt(item["statusofApplication"].ToString());
                                                lbl_status.Text = statusofapplication;
                                                // The check is case-sensitive and matches "Approved"
                                                // anywhere in the decrypted status. Any other status
                                                // is shown in red.
                                                if (statusofapplication.Contains("Approved"))
                                                {
                                                    lbl_status.TextColor = Color.DarkGreen;
                                                }
                                                else
                                                {
                                                    lbl_status.TextColor = Color.Red;
                                                }
                                            }
                                            stack_statuslabels.IsVisible = true;
                                        }                                
                                    }
                                }
                            }
                        }                                                             
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // The alert starts with the status code's enum name and a dash, for
                        // example "NotFound-", followed by the unconnect and tryagain texts.
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }

                    // Hides the indicator after the reply has been handled, including the
                    // no-record and message branches.
                    Loading_activity.IsVisible = false;
                }
                catch (OperationCanceledException)
                {
                    // HttpClient reports a request timeout as a TaskCanceledException, which
                    // derives from OperationCanceledException, so timed-out requests end up here.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Socket-level connection failures get their own alert title.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // Everything else, including JSON parsing errors and missing fields in the
                    // reply, is reported with the exception message.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }                                      
            }
            else {                          
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));           
                Loading_activity.IsVisible = false; 
            }
        }
    }
}
