/*
 * Collects the first set of details for a new water connection application: applicant and guardian
 * name, relation, mobile number, connection type and optional email. The data is kept as a local
 * draft row whose formstatus is 'D'. The constructor sets localized labels and reads the local
 * user record to decide the login state and prefill the mobile number. It fills the relation
 * picker from the local table, downloading relation codes and districts when those tables are
 * empty, then restores any saved draft. The picker and radio-button handlers keep relationcode and
 * connectionvalue current. Next_Btn_Clicked validates the form, writes these values into the draft
 * and moves on to the second page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyForNewConnPage1 : ContentPage
    {
        /// <summary>
        /// Local store of relation codes; relationCodeslist holds the same rows in picker order, so
        /// a picker index maps straight to a list element.
        /// </summary>
        RelationCodesDatabase relationCodesDatabase;
        List<RelationCodes> relationCodeslist;
        /// <summary>
        /// RelationId of the chosen relation, set by picker_relation_SelectedIndexChanged and
        /// written into the draft on save.
        /// </summary>
        string relationcode;

        DistrictMasterDatabase districtMasterDatabase;
        List<DistrictMaster> districtMasterslist;

        /// <summary>
        /// Connection type code: "D" for domestic or "C" for commercial. It stays null until a
        /// radio button is checked or a draft supplies one of those codes.
        /// </summary>
        string connectionvalue;
        ApplyForNewConnectionDatabase applyForNewConnectionDatabase;
        List<ApplyForNewConnection> applyForNewConnectionslist;
        /// <summary>
        /// Login flag copied from the first local user row, or "N" when there is no user row. It
        /// decides whether a restored draft may override the mobile number.
        /// </summary>
        String islogin;
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;

        public ApplyForNewConnPage1()
        {
            InitializeComponent();
            relationCodesDatabase = new RelationCodesDatabase();
            districtMasterDatabase = new DistrictMasterDatabase();
            applyForNewConnectionDatabase = new ApplyForNewConnectionDatabase();
            userMasterDatabase = new UserMasterDatabase();
            //LabelAssignment
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            btn_status.Text = App.GetLabelByKey("connstatus");

            lbl_heading.Text = App.GetLabelByKey("BasicDetails") + "\n" + App.GetLabelByKey("mandatory");
            lbl_applicant.Text = App.GetLabelByKey("ApplicantName") + " #";
            entry_applicantname.Placeholder = App.GetLabelByKey("ApplicantName");
            lbl_guardian.Text = App.GetLabelByKey("GuardianName") + " #";
            picker_relation.Title = App.GetLabelByKey("Selectrelation");
            entry_Guardianname.Placeholder = App.GetLabelByKey("EnterGuardianName");
            entry_Mobile.Placeholder = App.GetLabelByKey("entermob");
            lbl_conntype.Text = App.GetLabelByKey("ConnectionType") + " #";
            rb_domestic.Content = App.GetLabelByKey("Domestic");
            rb_Commercial.Content = App.GetLabelByKey("Commercial");
            lbl_email.Text = App.GetLabelByKey("nicemailinfo");
            entry_email.Placeholder = App.GetLabelByKey("nicemailinfo");
            Next_Btn.Text = App.GetLabelByKey("Continue") + " ➡️ ";

            // The first row of the usermaster table stands for the current user. With a row
            // present, the mobile number comes from that record and the field is locked. Without
            // one, the user must type it and the label gets the mandatory marker.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
                entry_Mobile.Text = userMasterslist.ElementAt(0).MobileNo; // when logged in, fill the mobile number from the local user record
                entry_Mobile.IsEnabled = false;
                btn_status.IsVisible = false;
                lbl_mobno.Text = App.GetLabelByKey("mobileno");
            }
            else
            {
                islogin = "N";
                btn_status.IsVisible = false;
                lbl_mobno.Text = App.GetLabelByKey("entermob") + " #";
            }
            entry_applicantname.Focus();
            // The district list is read only to decide whether districts need to be downloaded;
            // this page does not display them.
            districtMasterslist = districtMasterDatabase.GetDistrictMaster("Select * from DistrictMaster").ToList();


            relationCodeslist = relationCodesDatabase.GetRelationCodes("Select * from RelationCodes").ToList();
            // When relation codes are cached, they are bound at once and the first entry is
            // preselected. Districts are fetched only if their table is empty, and GetDistricts
            // checks connectivity itself.
            if (relationCodeslist.Any())
            {
                picker_relation.ItemsSource = relationCodeslist;
                picker_relation.ItemDisplayBinding = new Binding("RelationDescription");
                picker_relation.SelectedIndex = 0;
                if (!districtMasterslist.Any())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await GetDistricts(); // Get Districts 
                    });
                }

            }
            else
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The calls run in sequence on the UI thread because both methods update the
                    // loading overlay and page controls. Relation codes come first so the picker
                    // is populated before districts are downloaded.
                    Device.BeginInvokeOnMainThread(async () =>
                   {
                       await GetRelationCodes(); //Get Relation Codes
                       await GetDistricts(); // Get Districts 
                   });
                }
                else
                {
                    // When no relation codes are cached and there is no connection, only an alert
                    // is shown; districts are not fetched and the picker stays empty.
                    DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                }
            }

            // Restores an unfinished draft (formstatus 'D') so the user can pick up where they
            // left off. The first matching row is used.
            applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection where formstatus='D' ").ToList();
            if (applyForNewConnectionslist.Any())
            {
                var appName = applyForNewConnectionslist.ElementAt(0).applicantname;
                var guardname = applyForNewConnectionslist.ElementAt(0).guardianname;
                var mob = applyForNewConnectionslist.ElementAt(0).mobile_number;
                var connec = applyForNewConnectionslist.ElementAt(0).connectiontype;
                var email = applyForNewConnectionslist.ElementAt(0).email;
                entry_applicantname.Text = appName;
                // FindIndex returns -1 when the draft's relation code is not in the list, which
                // leaves the picker with no selection.
                picker_relation.SelectedIndex = relationCodeslist.FindIndex(s => s.RelationId == (applyForNewConnectionslist.ElementAt(0).relation_code));
                entry_Guardianname.Text = guardname;
                entry_email.Text = email;
                // A logged-in user's mobile number always comes from the user record, even if the
                // draft holds another number.
                if (islogin.Equals("N"))
                {
                    entry_Mobile.Text = mob;
                }
                else
                {
                    entry_Mobile.Text = userMasterslist.ElementAt(0).MobileNo;
                }
                // Any stored type other than "C" or "D" leaves both radio buttons unchecked and
                // connectionvalue unset, so validation will ask for a type.
                if (connec.Equals("C"))
                {
                    rb_Commercial.IsChecked = true;
                    connectionvalue = "C";
                }
                else if (connec.Equals("D"))
                {
                    rb_domestic.IsChecked = true;
                    connectionvalue = "D";
                }

            }


        }

        /// <summary>
        /// Works out the code from whichever button is now checked rather than from the sender. If
        /// neither button is checked, the earlier value is kept.
        /// </summary>
        private void RadioButtonConnection_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (rb_domestic.IsChecked)
                {
                    connectionvalue = "D";
                }
                else if (rb_Commercial.IsChecked)
                {
                    connectionvalue = "C";
                }
            }
        }

        /// <summary>
        /// An index of -1 (no selection) leaves relationcode unchanged, so only a valid picker
        /// position is mapped to its RelationId.
        /// </summary>
        private void picker_relation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (picker_relation.SelectedIndex >= 0)
            {
                relationcode = relationCodeslist.ElementAt(picker_relation.SelectedIndex).RelationId;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example O'Neil becomes O''Neil. A null input returns null.
        /// </summary>
        static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The draft table is queried again at click time, so an existing draft row is updated in
        /// place and a new row is added only when none exists.
        /// </summary>
        private async void Next_Btn_Clicked(object sender, EventArgs e)
        {
            if (await checkvalidation())
            {
                var applyForNewConnection = new ApplyForNewConnection();
                applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection where formstatus='D'").ToList();
                if (applyForNewConnectionslist.Any())
                {
                    // Builds the update statement by concatenating text, with each value passed
                    // through EscapeSql. Every row with formstatus 'D' receives the same values.
                    var query = "update ApplyForNewConnection set " +
                        "applicantname ='" + EscapeSql(entry_applicantname.Text) + "'" +
                        ",relation_code ='" + EscapeSql(relationcode) + "'" +
                        ",guardianname ='" + EscapeSql(entry_Guardianname.Text) + "'" +
                        ",mobile_number ='" + EscapeSql(entry_Mobile.Text) + "'" +
                        ", connectiontype ='" + EscapeSql(connectionvalue) + "'" +
                        " , email='" + EscapeSql(entry_email.Text) + "' where formstatus='D'";
                    applyForNewConnectionDatabase.UpdateCustomquery(query);
                }
                else
                {
                    // When there is no draft, DeleteApplyForNewConnection is called before the new
                    // row is added through the object-based API, which needs no SQL escaping.
                    applyForNewConnectionDatabase.DeleteApplyForNewConnection();
                    applyForNewConnection.formstatus = "D";
                    applyForNewConnection.applicantname = entry_applicantname.Text;
                    applyForNewConnection.relation_code = relationcode;
                    applyForNewConnection.guardianname = entry_Guardianname.Text;
                    applyForNewConnection.mobile_number = entry_Mobile.Text;
                    applyForNewConnection.connectiontype = connectionvalue;
                    applyForNewConnection.email = entry_email.Text;
                    applyForNewConnectionDatabase.AddApplyForNewConnection(applyForNewConnection);
                }
                // Setting MainPage to a new NavigationPage replaces the whole navigation stack, so
                // the back button cannot return to this page. Page 2 works from the saved draft.
                Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage2()) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
            }
        }
        /// <summary>
        /// Checks run in a fixed order: applicant name, guardian name, mobile number, connection
        /// type, then email. The first failure shows its localized alert and returns false. Any
        /// exception thrown during the checks is shown as an alert and also returns false.
        /// </summary>
        async Task<bool> checkvalidation()
        {
            try
            {
                if (string.IsNullOrEmpty(entry_applicantname.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enApplicantName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_applicantname.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enApplicantName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (App.isAlphabetonly(entry_applicantname.Text) != true)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("ApplicantName") + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (string.IsNullOrEmpty(entry_Guardianname.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enGuardianName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_Guardianname.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enGuardianName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (App.isAlphabetonly(entry_Guardianname.Text) != true)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("GuardianName") + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!string.IsNullOrEmpty(entry_Mobile.Text))
                {
                    var length = entry_Mobile.Text.Length;

                    if (length == 0)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (length != 10)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (long.Parse(entry_Mobile.Text) < 6000000000)  // 6 se shru honi chahiye number in India
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                        return false;
                    }

                }
                else
                {
                    // An empty mobile number moves focus to the field before the alert is shown.
                    entry_Mobile.Focus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entermob"), App.GetLabelByKey("close"));
                    return false;
                }
                if (rb_domestic.IsChecked == false && rb_Commercial.IsChecked == false)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selConnectionType"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!string.IsNullOrEmpty(entry_email.Text))
                {
                    if (entry_email.Text.Length >= 1)
                    {
                        if (App.isemail(entry_email.Text) == false)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidemail"), App.GetLabelByKey("close"));
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, "OK");
                return false;
            }
            return true;
        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }

        /// <summary>
        /// Opens the status page on top of this one. The constructor hides btn_status in both
        /// branches, so this runs only if the button is made visible elsewhere.
        /// </summary>
        private async void btn_status_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AppliedConnectionStatusPage());
        }

        /// <summary>
        /// Downloads relation codes, replaces the local RelationCodes table with them, then rebinds
        /// the picker from that table and selects its first entry. A loading overlay is shown
        /// during the call and hidden on every exit path.
        /// </summary>
        private async Task GetRelationCodes()
        {
            try
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = "Please Wait...\nFetching Relation Details...";
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    // Posts to App.Method_Name plus "/getrelationcodes". The body is
                    // form-urlencoded and carries the access ID and key, each encrypted with
                    // App.Encrypt and then URL-encoded.
                    using var httpclient = new HttpClient { BaseAddress = new Uri(App.Method_Name + "/getrelationcodes") };
                    var content = new StringContent("&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                    HttpResponseMessage response = await httpclient.PostAsync(httpclient.BaseAddress, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsondata = JObject.Parse(await response.Content.ReadAsStringAsync());
                        // Only the "getrelationcodes" property counts as a success payload. Any
                        // other property is ignored, and the local table is cleared only when that
                        // property is present.
                        if (jsondata.HasValues)
                        {
                            foreach (KeyValuePair<String, JToken> obj in jsondata)
                            {
                                if (obj.Key == "getrelationcodes") // Success Response
                                {
                                    var jsonarray = obj.Value;
                                    relationCodesDatabase.DeleteRelationCodes(); //First Remove Local Records if Any
                                    var relationCodes = new RelationCodes();
                                    foreach (var r in jsonarray)
                                    {
                                        // Each server field is decrypted with App.Decrypt before
                                        // it is stored. A missing RelationId or
                                        // RelationDescription makes the indexer return null, and
                                        // the ToString call then throws, which the general catch
                                        // reports.
                                        relationCodes.RelationId = App.Decrypt(r["RelationId"].ToString());
                                        relationCodes.RelationDescription = App.Decrypt(r["RelationDescription"].ToString());
                                        relationCodesDatabase.AddRelationCodes(relationCodes); //Store All Records From Server 
                                    }
                                }
                            }
                        }
                        // The picker is rebound from the local table even when the response had no
                        // "getrelationcodes" property, so earlier cached rows or an empty list are
                        // shown.
                        relationCodeslist = relationCodesDatabase.GetRelationCodes("Select * from RelationCodes").ToList();
                        picker_relation.ItemsSource = relationCodeslist;
                        picker_relation.ItemDisplayBinding = new Binding("RelationDescription");
                        picker_relation.SelectedIndex = 0;

                        Loading_activity.IsVisible = false;

                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // Alerts go to Application.Current.MainPage rather than this page, and the
                        // HTTP status code is included in the message.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");
                    }

                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Internet", "No Internet Connection Found", "OK");
                    Loading_activity.IsVisible = false;

                }
            }
            catch (OperationCanceledException Canceled)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (TimeoutException Timeout)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (SocketException SocketExp)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Socket Closed", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Exception", ex.Message, "OK");
                Loading_activity.IsVisible = false;
            }

        }

        /// <summary>
        /// Same request and storage pattern as GetRelationCodes, using the "/getdistricts" endpoint
        /// and the "getdistricts" response property. It only refreshes the local DistrictMaster
        /// table and does not update any control or the districtMasterslist field.
        /// </summary>
        private async Task GetDistricts()
        {
            try
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = "Please Wait...\nFetching Districts...";
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    using var httpclient = new HttpClient { BaseAddress = new Uri(App.Method_Name + "/getdistricts") };
                    var content = new StringContent("&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                    HttpResponseMessage response = await httpclient.PostAsync(httpclient.BaseAddress, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsondata = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if (jsondata.HasValues)
                        {
                            foreach (KeyValuePair<String, JToken> obj in jsondata)
                            {
                                if (obj.Key == "getdistricts") // Success Response
                                {
                                    var jsonarray = obj.Value;
                                    districtMasterDatabase.DeleteDistrictMaster(); //First Remove Local Records if Any
                                    var districtMaster = new DistrictMaster();
                                    foreach (var r in jsonarray)
                                    {
                                        // The server's Dis_code and Dis_name fields are decrypted
                                        // into DistrictCode and DistrictName.
                                        districtMaster.DistrictCode = App.Decrypt(r["Dis_code"].ToString());
                                        districtMaster.DistrictName = App.Decrypt(r["Dis_name"].ToString());
                                        districtMasterDatabase.AddDistrictMaster(districtMaster); //Store All Records From Server 
                                    }
                                }
                            }
                        }
                        Loading_activity.IsVisible = false;
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // A non-success status only hides the overlay and reports the status code;
                        // the existing local districts are kept.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");
                    }

                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Internet", "No Internet Connection Found", "OK");
                    Loading_activity.IsVisible = false;

                }
            }
            catch (OperationCanceledException Canceled)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (TimeoutException Timeout)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (SocketException SocketExp)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Socket Closed", "Could not connect to server. Please try again later", "OK");
                Loading_activity.IsVisible = false;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Exception", ex.Message, "OK");
                Loading_activity.IsVisible = false;
            }

        }
    }
}
