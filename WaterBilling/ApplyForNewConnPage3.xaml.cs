/*
 * Collects the connection-detail step of a multi-page new water connection application and saves
 * it into the draft row of the local ApplyForNewConnection table. The constructor localizes the
 * labels, reads the login flag, loads cached division and sub-division lists, restores saved draft
 * answers, and queues a server refresh of divisions on the main thread. That refresh fills the
 * division picker and selects an entry, which raises the picker's change handler, and that handler
 * fetches the sub-divisions for the chosen division. Radio-button handlers keep three one-letter
 * codes in fields. Continue validates every input, writes all values with one SQL update on the
 * draft row and moves to the next page, while Back returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.Net.Http;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyForNewConnPage3 : ContentPage
    {
        /// <summary>
        /// Local store of divisions; GetIPHDivisons clears it and refills it from the server before
        /// the picker is filled from it.
        /// </summary>
        IPHDivisonDatabase DivisonDatabase;
        IPHSubDivisonDatabase subDivisonDatabase;
        /// <summary>
        /// Divisions in the same order as picker_divison's items, so a picker index maps directly
        /// to an element; re-read from the table after each refresh.
        /// </summary>
        List<IPHDivison> iPHDivisonslist;
        /// <summary>
        /// Sub-divisions backing picker_subdivison, indexed the same way as that picker and
        /// replaced after each sub-division fetch.
        /// </summary>
        List<IPHSubDivison> iPHSubDivisonsList;

        /// <summary>
        /// Office ids of the selected division and sub-division, empty while nothing is selected;
        /// both are written into the draft row on Continue.
        /// </summary>
        string divisonid = "", subdivisonid = "";

        /// <summary>
        /// One-letter codes from the three radio groups ("O"/"T", "N"/"O", "Y"/"N"); each stays
        /// empty until a button in its group is checked.
        /// </summary>
        string OwnerOrTenant = "", NewOrOldConst = "", WhetherApproved = "";


        ApplyForNewConnectionDatabase applyForNewConnectionDatabase;
        /// <summary>
        /// Draft rows (formstatus 'D') whose OwnerOrTenant is set; only the first one is read, both
        /// to restore answers and to preselect division and sub-division.
        /// </summary>
        List<ApplyForNewConnection> applyForNewConnectionslist;

        /// <summary>
        /// Login flag copied from the first usermaster row, or "N" when that table is empty.
        /// </summary>
        string islogin;
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;

        /// <summary>
        /// Sets the page up in a fixed order: labels, cached lists, the queued division refresh,
        /// then restoration of saved answers. When the page is built on the UI thread, the posted
        /// refresh runs after the constructor returns, so applyForNewConnectionslist is already
        /// assigned when GetIPHDivisons reads it to preselect a division.
        /// </summary>
        public ApplyForNewConnPage3()
        {
            InitializeComponent();

            DivisonDatabase = new IPHDivisonDatabase();
            subDivisonDatabase = new IPHSubDivisonDatabase();
            applyForNewConnectionDatabase = new ApplyForNewConnectionDatabase();
            userMasterDatabase = new UserMasterDatabase();


            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");

            // Labels ending in " #" are the required inputs that checkvalidation enforces; the
            // sub-division label has no marker and checkvalidation never checks it.
            lbl_heading.Text = App.GetLabelByKey("ConnectionDetails") + "\n" + App.GetLabelByKey("mandatory");
            lbl_nameofperson.Text = App.GetLabelByKey("nameofpersonconn") + " #";
            rb_owner.Content = App.GetLabelByKey("Owner");
            rb_tenant.Content = App.GetLabelByKey("Tenant");
            lbl_connnewold.Text = App.GetLabelByKey("connnewold") + " #";
            rb_new.Content = App.GetLabelByKey("New");
            rb_old.Content = App.GetLabelByKey("Old");
            lbl_planapproved.Text = App.GetLabelByKey("planapproved") + " #";
            rb_yes.Content = App.GetLabelByKey("yes");
            rb_no.Content = App.GetLabelByKey("no");
            lbl_sizeofpipe.Text = App.GetLabelByKey("sizeofpipe") + " #";
            entry_pipesize.Placeholder = App.GetLabelByKey("ensizeofpipe");
            lbl_flushingdistance.Text = App.GetLabelByKey("flushingdistance") + " #";
            entry_flushingdistance.Placeholder = App.GetLabelByKey("enflushingdistance");
            lbl_existingfitting.Text = App.GetLabelByKey("existingfitting") + " #";
            entry_existingfitting.Placeholder = App.GetLabelByKey("enexistingfitting");
            lbl_pincode.Text = App.GetLabelByKey("PinCode") + " #";
            entry_pincode.Placeholder = App.GetLabelByKey("enPinCode");
            lbl_addoftenant.Text = App.GetLabelByKey("addoftenant") + " #";
            entry_address.Placeholder = App.GetLabelByKey("enaddoftenant");
            lbl_jsvdiv.Text = App.GetLabelByKey("selectjsvdiv") + " #";
            picker_divison.Title = App.GetLabelByKey("selectjsvdiv");
            lbl_jsvsubdiv.Text = App.GetLabelByKey("jsvsubdiv");
            picker_subdivison.Title = App.GetLabelByKey("jsvsubdiv");
            back_Btn.Text = " ⬅️ " + App.GetLabelByKey("Back");
            Next_Btn.Text = App.GetLabelByKey("Continue") + " ➡️ ";

            // Every usermaster row is read, but only the first row's islogin value is kept.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();

            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
            }
            else
            {
                islogin = "N";
            }

            // Divisions with an empty officename are excluded here and again after every refresh,
            // so blank offices never reach the picker.
            iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
            iPHSubDivisonsList = subDivisonDatabase.GetIPHSubDivison("Select * from IPHSubDivison order by officename ASC").ToList();
            // The network refresh is posted rather than awaited, so the constructor does not block
            // on it.
            Device.BeginInvokeOnMainThread(async () => { await GetIPHDivisons(); });


            // notnull is SQLite's postfix NOT NULL test, so a draft whose OwnerOrTenant is still
            // null restores nothing on this page.
            applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection where OwnerOrTenant notnull and formstatus='D' ").ToList();
            if (applyForNewConnectionslist.Any())
            {
                string otp = applyForNewConnectionslist.ElementAt(0).OwnerOrTenant;
                string noc = applyForNewConnectionslist.ElementAt(0).NewOrOldConst;
                string wa = applyForNewConnectionslist.ElementAt(0).WhetherApproved;
                string csp = applyForNewConnectionslist.ElementAt(0).CommPipeSize;
                string fd = applyForNewConnectionslist.ElementAt(0).FlushingDist;
                string ef = applyForNewConnectionslist.ElementAt(0).ExistingFitting;
                string pc = applyForNewConnectionslist.ElementAt(0).PinCode;
                string ca = applyForNewConnectionslist.ElementAt(0).CorrespondenceAddress;
                // A stored code other than "O" or "T" leaves both buttons unchecked, and
                // checkvalidation will then ask for that choice again.
                if (otp.Equals("O"))
                {
                    rb_owner.IsChecked = true;
                    OwnerOrTenant = "O";
                }
                else if (otp.Equals("T"))
                {
                    rb_tenant.IsChecked = true;
                    OwnerOrTenant = "T";
                }
                // Only "N" and "O" restore a construction choice; any other value leaves the group
                // empty.
                if (noc.Equals("N"))
                {
                    rb_new.IsChecked = true;
                    noc = "N";
                }
                else if (noc.Equals("O"))
                {
                    rb_old.IsChecked = true;
                    noc = "O";
                }
                // Only "Y" and "N" restore the approval choice; any other value leaves both
                // buttons unchecked.
                if (wa.Equals("Y"))
                {
                    rb_yes.IsChecked = true;
                    wa = "Y";
                }
                else if (wa.Equals("N"))
                {
                    rb_no.IsChecked = true;
                    wa = "N";
                }
                // Free-text answers are restored exactly as saved; they are checked only when
                // Continue is pressed.
                entry_pipesize.Text = csp;
                entry_flushingdistance.Text = fd;
                entry_existingfitting.Text = ef;
                entry_pincode.Text = pc;
                entry_address.Text = ca;
            }

        }
        /// <summary>
        /// Shared by the owner and tenant buttons. It reads the state of both buttons instead of
        /// the event arguments, so the result is the same whichever button raised the event; if
        /// neither is checked, the previous code is kept.
        /// </summary>
        private void RadioButtonconnectionowner_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton)
            {
                if (rb_owner.IsChecked == true)
                {
                    OwnerOrTenant = "O";
                }
                else if (rb_tenant.IsChecked == true)
                {
                    OwnerOrTenant = "T";
                }
            }
        }
        /// <summary>
        /// Same pattern for the construction group: "N" for new, "O" for old.
        /// </summary>
        private void RadioButtonconnectionconstruction_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton)
            {
                if (rb_new.IsChecked == true)
                {
                    NewOrOldConst = "N";
                }
                else if (rb_old.IsChecked == true)
                {
                    NewOrOldConst = "O";
                }
            }
        }
        /// <summary>
        /// Same pattern for the plan-approval group: "Y" or "N".
        /// </summary>
        private void RadioButtonauthority_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton)
            {
                if (rb_yes.IsChecked == true)
                {
                    WhetherApproved = "Y";
                }
                else if (rb_no.IsChecked == true)
                {
                    WhetherApproved = "N";
                }
            }
        }
        /// <summary>
        /// An index of -1 means the selection was cleared; the id is reset and sub-divisions are
        /// left alone. Otherwise the id comes from iPHDivisonslist at the same index, which depends
        /// on that list being the picker's ItemsSource. For example, picking the third entry reads
        /// iPHDivisonslist[2].officeid, and the sub-division list is then fetched for it.
        /// </summary>
        private async void picker_divison_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (picker_divison.SelectedIndex == -1)
            {
                divisonid = "";
            }
            else
            {
                divisonid = iPHDivisonslist.ElementAt(picker_divison.SelectedIndex).officeid;
                await GetIPHSubDivisons(divisonid);
            }
        }
        /// <summary>
        /// Maps the picker index back into iPHSubDivisonsList in the same way, and -1 clears the
        /// id. No check requires a sub-division, so an empty id still passes on Continue.
        /// </summary>
        private void picker_subdivison_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (picker_subdivison.SelectedIndex == -1)
            {
                subdivisonid = "";
            }
            else
            {
                subdivisonid = "";
                subdivisonid = iPHSubDivisonsList.ElementAt(picker_subdivison.SelectedIndex).officeid;
            }
        }
        /// <summary>
        /// Replaces the whole MainPage with a new page two inside a fresh NavigationPage, so no
        /// navigation stack is kept; anything entered here since the last Continue is not written.
        /// </summary>
        private void back_Btn_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage2())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal, for example
        /// it's becomes it''s. Null is returned as null, and both concatenation and string.Format
        /// turn that into an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Writes to the database only after checkvalidation returns true. The three code fields
        /// are inserted without EscapeSql because the radio handlers only ever assign them fixed
        /// letters or leave them empty. Every typed value, both ids and the device IP go through
        /// EscapeSql.
        /// </summary>
        private async void Next_Btn_Clicked(object sender, EventArgs e)
        {

            if (await checkvalidation())
            {
                // The only filter is formstatus='D', so every draft row in the table receives
                // these values. The IP address is awaited inside the argument list, so the query
                // is built only after App.GetIPAddress completes.
                string q = "update ApplyForNewConnection set " +
                    "OwnerOrTenant ='" + OwnerOrTenant + "'," +
                    "NewOrOldConst='" + NewOrOldConst + "'," +
                    "WhetherApproved='" + WhetherApproved + "'," +
                    "CommPipeSize='" + EscapeSql(entry_pipesize.Text) + "'," +
                    "FlushingDist='" + EscapeSql(entry_flushingdistance.Text) + "'," +
                    "ExistingFitting='" + EscapeSql(entry_existingfitting.Text) + "'," +
                    string.Format("PinCode='{0}', CorrespondenceAddress='{1}', DivisionId='{2}', SubDivid='{3}', ipaddress='{4}' where formstatus='D'"
                    , EscapeSql(entry_pincode.Text), EscapeSql(entry_address.Text), EscapeSql(divisonid), EscapeSql(subdivisonid), EscapeSql(await App.GetIPAddress()));
                applyForNewConnectionDatabase.UpdateCustomquery(q);
                // Moves forward by replacing MainPage with page four in a new NavigationPage
                // styled like the one Back creates.
                Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage4())
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
        }
        /// <summary>
        /// Checks the inputs from top to bottom and stops at the first failure, showing one
        /// localized alert and returning false, so the user fixes one field at a time. The radio
        /// groups are judged by button state, not by the code fields. Text entries must be
        /// non-empty and pass App.isAlphaNumeric, except the pin code, which must pass
        /// App.isNumeric.
        /// </summary>
        private async Task<bool> checkvalidation()
        {
            try
            {
                if (rb_owner.IsChecked == false && rb_tenant.IsChecked == false)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("select") + App.GetLabelByKey("nameofpersonconn"), App.GetLabelByKey("close"));
                    return false;
                }
                if (rb_new.IsChecked == false && rb_old.IsChecked == false)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("select") + App.GetLabelByKey("connnewold"), App.GetLabelByKey("close"));
                    return false;
                }
                if (rb_yes.IsChecked == false && rb_no.IsChecked == false)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("select") + App.GetLabelByKey("planapproved"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_pipesize.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("ensizeofpipe"), App.GetLabelByKey("close"));
                    return false;
                }
                if (entry_pipesize.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("ensizeofpipe"), App.GetLabelByKey("close"));
                    return false;
                }
                // The alert text joins three labels: the rule, the field name and a trailing word.
                if (!App.isAlphaNumeric(entry_pipesize.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("sizeofpipe") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_flushingdistance.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enflushingdistance"), App.GetLabelByKey("close"));
                    return false;
                }
                if (entry_flushingdistance.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enflushingdistance"), App.GetLabelByKey("close"));
                    return false;
                }
                if (!App.isAlphaNumeric(entry_flushingdistance.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("flushingdistance") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_existingfitting.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enexistingfitting"), App.GetLabelByKey("close"));
                    return false;
                }
                if (entry_existingfitting.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enexistingfitting"), App.GetLabelByKey("close"));
                    return false;
                }
                if (!App.isAlphaNumeric(entry_existingfitting.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("existingfitting") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_pincode.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enPinCode"), App.GetLabelByKey("close"));
                    return false;
                }
                if (entry_pincode.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enPinCode"), App.GetLabelByKey("close"));
                    return false;
                }
                // The pin code uses the numeric check instead of the alphanumeric one, and its
                // length is not checked here.
                if (!App.isNumeric(entry_pincode.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlynumbers") + " " + App.GetLabelByKey("PinCode") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_address.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enaddoftenant"), App.GetLabelByKey("close"));
                    return false;
                }
                if (entry_address.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enaddoftenant"), App.GetLabelByKey("close"));
                    return false;
                }
                if (!App.isAlphaNumeric(entry_address.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("addoftenant") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception from any check is shown by its message and counts as a failure, so
                // Next never writes after an error.
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("close"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// The toolbar home action is handed entirely to App.sethomeclickonpages.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }
        /// <summary>
        /// Refreshes divisions from the server, then fills the picker from the local table whatever
        /// the outcome, so an offline or failed refresh still shows the cached divisions. The
        /// spinner is shown at the start and hidden at the end, and each failure branch also hides
        /// it.
        /// </summary>
        private async Task GetIPHDivisons()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsv");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    // The endpoint name is appended to App.Method_Name, and the same URI is reused
                    // as the POST target.
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getiphdivisions");
                    // The body is form-encoded. The access id and key are encrypted by App.Encrypt
                    // and then URL-encoded, so reserved characters in the encrypted text survive
                    // form decoding.
                    StringContent queryString = new StringContent("&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, queryString);
                    if (response.IsSuccessStatusCode)
                    {
                        // The reply must parse as a JSON object. Only its getiphdivisions property
                        // is used; other keys are ignored.
                        JObject data = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if (data.HasValues)
                        {
                            foreach (var x in data)
                            {
                                if (x.Key == "getiphdivisions")
                                {
                                    var ar = x.Value;
                                    // The table is cleared only when that key is present, so a
                                    // reply without it leaves the cache as it was. Each array
                                    // element's officeid and officename are decrypted and added
                                    // one at a time.
                                    DivisonDatabase.DeleteIPHDivison();
                                    var dr = new IPHDivison();
                                    foreach (var y in ar)
                                    {
                                        dr.officeid = App.Decrypt(y["officeid"].ToString());
                                        dr.officename = App.Decrypt(y["officename"].ToString());
                                        DivisonDatabase.AddIPHDivison(dr);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-success status is shown with its status code and a retry message,
                        // and the cached table is kept.
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("close"));
                    }
                }
                catch (OperationCanceledException)
                {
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
                    // A socket failure gets its own alert title but the same no-server message.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as invalid JSON or an element without officeid or
                    // officename, is shown by its message.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            // Re-read after the refresh so the picker's ItemsSource and iPHDivisonslist are the
            // same list, which keeps the index lookup in picker_divison_SelectedIndexChanged
            // aligned.
            iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
            picker_divison.ItemsSource = iPHDivisonslist;
            picker_divison.ItemDisplayBinding = new Binding("officename");
            try
            {
                // Preselects the division saved in the draft. Assigning SelectedIndex raises
                // SelectedIndexChanged, which fetches that division's sub-divisions. If the saved
                // id is not found, FindIndex returns -1 and the first division is chosen; if there
                // is no draft row, ElementAt throws and the catch also picks the first.
                picker_divison.SelectedIndex = iPHDivisonslist.FindIndex(s => s.officeid == applyForNewConnectionslist.ElementAt(0).DivisionId);
                if (picker_divison.SelectedIndex == -1)
                {
                    picker_divison.SelectedIndex = 0;
                }
            }
            catch
            {
                picker_divison.SelectedIndex = 0;
            }
            Loading_activity.IsVisible = false;

        }
        /// <summary>
        /// Uses the same fetch-then-reload pattern as GetIPHDivisons, but for the sub-divisions of
        /// divid, which is encrypted and sent as the divid form field along with the access values.
        /// </summary>
        private async Task GetIPHSubDivisons(string divid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsvsub");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getiphsubdivisions");
                    StringContent queryString = new StringContent("divid=" + HttpUtility.UrlEncode(App.Encrypt(divid)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, queryString);
                    if (response.IsSuccessStatusCode)
                    {
                        JObject data = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if (data.HasValues)
                        {
                            foreach (var x in data)
                            {
                                if (x.Key == "getiphsubdivisions")
                                {
                                    var ar = x.Value;
                                    // After a reply that contains the key, the sub-division table
                                    // holds only the offices returned for divid.
                                    subDivisonDatabase.DeleteIPHSubDivison();
                                    var dr = new IPHSubDivison();
                                    foreach (var y in ar)
                                    {
                                        dr.officeid = App.Decrypt(y["officeid"].ToString());
                                        dr.officename = App.Decrypt(y["officename"].ToString());
                                        subDivisonDatabase.AddIPHSubDivison(dr);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("close"));
                    }
                }
                catch (OperationCanceledException)
                {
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
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            // Unlike divisions, sub-division offices with an empty name are not filtered out here.
            iPHSubDivisonsList = subDivisonDatabase.GetIPHSubDivison("Select * from IPHSubDivison order by officename ASC").ToList();
            picker_subdivison.ItemsSource = iPHSubDivisonsList;
            picker_subdivison.ItemDisplayBinding = new Binding("officename");
            try
            {
                // Preselects the draft's saved sub-division. If it is not in the list, the first
                // entry is selected and its id is copied into subdivisonid directly; if there is
                // no draft row, ElementAt throws and the catch selects the first entry.
                picker_subdivison.SelectedIndex = iPHSubDivisonsList.FindIndex(s => s.officeid == applyForNewConnectionslist.ElementAt(0).SubDivid);
                if (picker_subdivison.SelectedIndex == -1)
                {
                    picker_subdivison.SelectedIndex = 0;
                    subdivisonid = iPHSubDivisonsList.ElementAt(picker_subdivison.SelectedIndex).officeid;
                }
            }
            catch
            {
                picker_subdivison.SelectedIndex = 0;
            }
            Loading_activity.IsVisible = false;

        }
    }
}
