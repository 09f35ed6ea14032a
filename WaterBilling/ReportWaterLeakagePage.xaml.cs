/*
 * Drives a form for reporting a water leak: the user enters contact details, the leak location and
 * remarks, picks a division and sub-division, and attaches a photo along with the device's GPS
 * position. On open it posts to the getiphdivisions endpoint, replaces the local IPHDivison table
 * with the decrypted rows, and lists them in a searchable popup. Tapping a division fetches its
 * sub-divisions the same way into IPHSubDivison and the picker. The chosen ids are kept in
 * divisonid and subdivisonid until submit, where checkvalidation must pass before
 * SaveleakageComplaint posts every field encrypted and shows the server's decrypted reply. All
 * three requests follow one pattern: show Loading_activity, post form-encoded fields with the
 * encrypted access id and key, treat a body containing "//tempuri" as a failure, and hide the
 * spinner before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportWaterLeakagePage : ContentPage
    {
        /// <summary>
        /// Rows read from the local usermaster table in the constructor; only the first row is
        /// used, to prefill and lock the mobile number.
        /// </summary>
        List<UserMaster> userMasterslist;
        /// <summary>
        /// Taken from the stored user row, or set to "N" when no row exists.
        /// </summary>
        String islogin;
        IPHDivisonDatabase DivisonDatabase;
        IPHSubDivisonDatabase subDivisonDatabase;
        /// <summary>
        /// Full division list, ordered by name and excluding empty names, that the popup shows when
        /// the search box is empty; it is refilled from the local table after each fetch and each
        /// tap.
        /// </summary>
        List<IPHDivison> iPHDivisonslist;
        /// <summary>
        /// Sub-divisions of the chosen division; it is also the picker's ItemsSource, so a picker
        /// index maps directly onto this list.
        /// </summary>
        List<IPHSubDivison> iPHSubDivisonsList;
        /// <summary>
        /// Id of the division tapped in the popup; it starts empty and is sent as divisionid with
        /// the complaint.
        /// </summary>
        String divisonid = "";
        /// <summary>
        /// Id of the picked sub-division; it is reset to empty when the picker has no selection and
        /// is sent as subdivisionid.
        /// </summary>
        String subdivisonid = "";
        
        /// <summary>
        /// Sets every label and placeholder from App.GetLabelByKey, fills the mobile field from the
        /// stored user if there is one, and starts the division download when the device is online.
        /// </summary>
        public ReportWaterLeakagePage()
        {
            InitializeComponent();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_heading.Text = App.GetLabelByKey("rptleak") + "\n" + App.GetLabelByKey("mandatory");
            btn_popupimageCancel.Text = App.GetLabelByKey("close");

            //get Stored UserMaster from local database
            UserMasterDatabase UserMasterDatabase = new UserMasterDatabase();
            userMasterslist = UserMasterDatabase.GetUserMaster("Select * from usermaster").ToList();

            // A stored user means the mobile number is already known, so it is shown and the field
            // is locked; otherwise the field is left editable and labelled as mandatory with " #".
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
                String mobno = userMasterslist.ElementAt(0).MobileNo.ToString();
                lbl_mobileno.Text = App.GetLabelByKey("mobileno");
                entry_mobno.Text = mobno;
                entry_mobno.IsEnabled = false;
            }
            else {
                lbl_mobileno.Text = App.GetLabelByKey("entermob") + " #";
                entry_mobno.Placeholder = App.GetLabelByKey("entermob");
                islogin = "N";
                entry_mobno.IsEnabled = true;
            }
            lbl_name.Text = App.GetLabelByKey("Name") + " #";
            entry_name.Placeholder = App.GetLabelByKey("enName");
            lbl_address.Text = App.GetLabelByKey("address") + " #";
            editor_address.Placeholder = App.GetLabelByKey("enaddress");
            lbl_locationofleakage.Text = App.GetLabelByKey("locofleak") + " #";
            editor_locationofwaterleakage.Placeholder = App.GetLabelByKey("enlocofleak");
            lbl_jsvdiv.Text = App.GetLabelByKey("jsvdiv")+" #";
            editor_divname.Placeholder = App.GetLabelByKey("selectjsvdiv");
            lbl_tapdiv.Text = App.GetLabelByKey("tapdiv");
            SearchBar_divison.Placeholder = App.GetLabelByKey("typdiv");
            lbl_jsvsubdiv.Text = App.GetLabelByKey("jsvsubdiv") + " #";
            picker_subdivison.Title= App.GetLabelByKey("jsvsubdiv");
            lbl_remarks.Text = App.GetLabelByKey("Remarks") + " #";
            editor_remarks.Placeholder = App.GetLabelByKey("enRemarks");
            btn_uploadimage.Text = App.GetLabelByKey("clkimg");
            btn_save.Text= App.GetLabelByKey("Submit");

            UserMasterDatabase = new UserMasterDatabase();
            DivisonDatabase = new IPHDivisonDatabase();
            subDivisonDatabase = new IPHSubDivisonDatabase();

            // The fetch is queued on the main thread because a constructor cannot await, and
            // GetIPHDivisons updates UI controls. When the device is offline no download is
            // started, and iPHDivisonslist stays unset until SearchBar_TextChanged or a tap
            // reloads it from the local table.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await GetIPHDivisons();
                });
            }
            else
            {
                DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
            }
        }

        /// <summary>
        /// The division field works as a trigger, not a text box. Unfocusing right away stops
        /// keyboard entry, and the popup list opens instead. Any earlier name is cleared, so the
        /// field shows text again only when DetailedList_ItemTapped writes the new choice.
        /// </summary>
        private void editor_divname_Focused(object sender, FocusEventArgs e)
        {
            editor_divname.Unfocus();
            if (String.IsNullOrEmpty(editor_divname.Text))
            {
                popupdivison.IsVisible = true;
                DetailedList.ItemsSource = iPHDivisonslist;

            }
            else
            {               
                editor_divname.Text = null;
                popupdivison.IsVisible = true;
                DetailedList.ItemsSource = iPHDivisonslist;
            }
        }

        /// <summary>
        /// Filters the popup list from the local IPHDivison table as the user types, and restores
        /// the full ordered list when the box is cleared.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(SearchBar_divison.Text))
            {

                // The search text goes in as a bound parameter wrapped in %, so it matches names
                // containing it anywhere; typing "ur" would match any officename that contains
                // "ur". Filtered results are shown but not stored in iPHDivisonslist.
                DetailedList.ItemsSource = DivisonDatabase.GetIPHDivisonCustom("Select * from IPHDivison where  officename !='' and  officename like ?", new string[] { "%" + SearchBar_divison.Text + "%" });
            }
            else
            {
                iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
                DetailedList.ItemsSource = iPHDivisonslist;
            }
        }

        /// <summary>
        /// Takes a photo through App.UploadPhoto and then reads the GPS position that
        /// checkvalidation and the complaint depend on.
        /// </summary>
        private async void btn_uploadimage_Clicked(object sender, EventArgs e)
        {
            // The source is cleared first so the null check below can tell whether UploadPhoto
            // actually set a new image; if the user cancels, nothing else happens.
            img_uplodaedimage.Source = null;
            await App.UploadPhoto(img_uplodaedimage);
            if (img_uplodaedimage.Source != null)
            {
                try
                {
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchgeocoor");
                    Loading_activity.IsVisible = true;
                    // App.GetLocation fills App.Latitude, App.Longitude and App.Accuracy, which
                    // are shown here, checked in validation and posted with the complaint. If it
                    // throws, only the spinner is hidden and an alert shown, so the image still
                    // appears but the coordinates keep their earlier values.
                    await App.GetLocation();
                    Loading_activity.IsVisible = false;
                    imgbtn_viewgmap.IsVisible = true;
                    lbl_geocoordinate.Text = App.GetLabelByKey("Latitude") + App.Latitude + "\n" + App.GetLabelByKey("Longitude") + App.Longitude + "\n" + App.GetLabelByKey("Accuracy") + App.Accuracy;

                }
                catch (Exception exp)
                {
                    Loading_activity.IsVisible = false;
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("unablefetchlocation"), App.GetLabelByKey("close"));
                }
                img_uplodaedimage.IsVisible = true;
            }
        }

        /// <summary>
        /// Hands the home toolbar action to App.sethomeclickonpages, the same call made after a
        /// complaint is saved.
        /// </summary>
        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }

        /// <summary>
        /// Records the tapped division and loads its sub-divisions. The full list is reloaded first
        /// because the popup may have been showing a filtered search result, and the next popup
        /// opening expects the complete list in iPHDivisonslist.
        /// </summary>
        private async void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
            // ItemsSource only ever holds IPHDivison rows, from either the full list or the search
            // query, so the cast gives the tapped division.
            IPHDivison selectedItem = e.Item as IPHDivison;
            editor_divname.Text = selectedItem.officename;
            divisonid = selectedItem.officeid;
            popupdivison.IsVisible = false;   
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {               
                    await GetIPHSubDivisons(divisonid);             

            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
            }
        }
        private void btn_divCancel_Clicked(object sender, EventArgs e)
        {
            popupdivison.IsVisible = false;
        }

        /// <summary>
        /// Downloads the division list and caches it in the local IPHDivison table, then reloads
        /// iPHDivisonslist from that table.
        /// </summary>
        private async Task GetIPHDivisons()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsv");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/getiphdivisions");
                    // Both the access id and key are encrypted with App.Encrypt, then URL-encoded,
                    // because the encrypted text can hold characters that have a meaning in form
                    // data.
                    StringContent content = new StringContent("cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                    //read response
                    HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);

                    // A non-success status shows the code followed by a connect-failure message,
                    // for example "NotFound-" followed by the localized text, and the local table
                    // is left unchanged.
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        // A body containing "//tempuri" is treated as "no records" and is not
                        // parsed as JSON.
                        if (result.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else if (result != null)
                        {
                            var parsed = JObject.Parse(result);

                            if (parsed.HasValues)
                            {
                                foreach (var item in parsed)
                                {
                                    // Only the "getiphdivisions" key is read. Its array replaces
                                    // the whole local table, which is cleared before insertion,
                                    // and each row's officeid and officename are decrypted before
                                    // they are stored. If the key is missing, the table keeps its
                                    // earlier contents.
                                    if (item.Key == "getiphdivisions")
                                    {
                                        var rows = item.Value;
                                        DivisonDatabase.DeleteIPHDivison();
                                        IPHDivison iPHDivison = new IPHDivison();
                                        foreach (var row in rows)
                                        {
                                            iPHDivison.officeid = App.Decrypt(row["officeid"].ToString());
                                            iPHDivison.officename = App.Decrypt(row["officename"].ToString());
                                            DivisonDatabase.AddIPHDivison(iPHDivison);
                                        }

                                    }


                                }
                            }
                        }

                        // This runs on every successful-status path, including the "//tempuri"
                        // case, so the list always reflects the local table, which may hold data
                        // from an earlier session.
                        iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();

                        Loading_activity.IsVisible = false;
                    }
                }
                catch (OperationCanceledException)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.TimeoutException)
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
        }
        /// <summary>
        /// Same request-and-cache flow as GetIPHDivisons, but it also posts the encrypted division
        /// id, so the server returns only that division's sub-divisions, and the result is bound to
        /// the picker.
        /// </summary>
        private async Task GetIPHSubDivisons(String divid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsvsub");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/getiphsubdivisions");
                    StringContent content = new StringContent("divid=" + HttpUtility.UrlEncode(App.Encrypt(divid)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");                

                    //read response
                    HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);

                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        if (result.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else if (result != null)
                        {
                            var parsed = JObject.Parse(result);

                            if (parsed.HasValues)
                            {
                                foreach (var item in parsed)
                                {
                                    if (item.Key == "getiphsubdivisions")
                                    {
                                        var rows = item.Value;
                                        // The local sub-division table is cleared before each
                                        // load, so it only ever holds the sub-divisions of the
                                        // most recently fetched division.
                                        subDivisonDatabase.DeleteIPHSubDivison();
                                        IPHSubDivison iPHSubDivison = new IPHSubDivison();
                                        foreach (var row in rows)
                                        {
                                            iPHSubDivison.officeid = App.Decrypt(row["officeid"].ToString());
                                            iPHSubDivison.officename = App.Decrypt(row["officename"].ToString());
                                            subDivisonDatabase.AddIPHSubDivison(iPHSubDivison);
                                        }

                                    }


                                }
                            }
                        }

                        // Unlike the division query, rows with an empty name are not filtered out
                        // here.
                        iPHSubDivisonsList = subDivisonDatabase.GetIPHSubDivison("Select * from IPHSubDivison order by officename ASC").ToList();
                        picker_subdivison.ItemsSource = iPHSubDivisonsList;
                        // The picker shows each item's officename, while the item itself stays an
                        // IPHSubDivison so its officeid can be read on selection.
                        picker_subdivison.ItemDisplayBinding = new Binding("officename");
                        // Selecting index 0 raises SelectedIndexChanged, which copies the first
                        // sub-division's id into subdivisonid when the list has entries, so a
                        // default is always chosen after each fetch.
                        picker_subdivison.SelectedIndex = 0;
                        Loading_activity.IsVisible = false;
                    }
                }
                catch (OperationCanceledException)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.TimeoutException)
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
        }
        /// <summary>
        /// Keeps subdivisonid in step with the picker. Because ItemsSource is iPHSubDivisonsList,
        /// the picker index is used as an index into that list; an index of -1, meaning no
        /// selection, clears the id.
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
        /// Submission runs only when every validation rule passes, and then only if the device is
        /// online; either check failing leaves the form as it is.
        /// </summary>
        private async void btn_save_Clicked(object sender, EventArgs e)
        {
            if (await checkvalidation())
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await SaveleakageComplaint();
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                }
            }
        }
        /// <summary>
        /// Checks the form in a fixed order: photo, GPS, mobile, name, address, leak location,
        /// division, sub-division, remarks. It stops at the first failure, shows that field's
        /// message and returns false, so the user fixes one field at a time. It returns true only
        /// when every check passes.
        /// </summary>
        private async Task<Boolean> checkvalidation()
        {
            try
            {            
                if (img_uplodaedimage.Source == null)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("kindlyuploadimage"), App.GetLabelByKey("Close"));
                    return false;
                }
                // A latitude or longitude of exactly 0 is treated as "no position", which covers
                // the case where GetLocation never succeeded.
                if(App.Latitude == 0 || App.Longitude == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nogps"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_mobno.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entermob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (entry_mobno.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                // Numbers shorter than 10 characters are rejected. Longer input is not rejected
                // here, but digits beyond the Int64 range make Parse below throw, and the catch
                // turns that into an alert and false.
                if (entry_mobno.Text.Length < 10)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                    return false;
                }

                if (!App.isNumeric(entry_mobno.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("numeric")+" "+ App.GetLabelByKey("mobileno"), App.GetLabelByKey("Close"));
                    return false;
                }
                // Numbers must be at least 6000000000 to pass. For example, 9876543210 passes,
                // while 5999999999 and 0123456789 (parsed as 123456789) are rejected.
                if (Int64.Parse(entry_mobno.Text) < 6000000000)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (String.IsNullOrEmpty(entry_name.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enName"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (entry_name.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enName"), App.GetLabelByKey("Close"));
                    return false;
                }
                // The name must pass App.isAlphabetonly; the address and leak location further
                // down use App.isAlphaNumeric instead, and remarks again use App.isAlphabetonly.
                if (!App.isAlphabetonly(entry_name.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets")+" "+ App.GetLabelByKey("Name") + " "+ App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(editor_address.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enaddress"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (editor_address.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enaddress"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (!App.isAlphaNumeric(editor_address.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") +" "+ App.GetLabelByKey("address") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (String.IsNullOrEmpty(editor_locationofwaterleakage.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enlocofleak"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (editor_locationofwaterleakage.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enlocofleak"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (!App.isAlphaNumeric(editor_locationofwaterleakage.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric")+ " " + App.GetLabelByKey("locofleak") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                // The division is checked by its displayed name, which only
                // DetailedList_ItemTapped fills, while the sub-division is checked by the picker
                // index.
                if (String.IsNullOrEmpty(editor_divname.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectjsvdiv"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (editor_divname.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectjsvdiv"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (picker_subdivison.SelectedIndex == -1)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectjsvsubdiv"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (String.IsNullOrEmpty(editor_remarks.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enRemarks"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (editor_remarks.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enRemarks"), App.GetLabelByKey("Close"));
                    return false;
                }
                if (!App.isAlphabetonly(editor_remarks.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets")+" "+ App.GetLabelByKey("Remarks")+" "+ App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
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

        /// <summary>
        /// Opens the image popup with the current coordinates and the captured photo. The stream
        /// factory is called each time the image is loaded, so every load gets a fresh stream from
        /// App.imagememroystreamsource.
        /// </summary>
        private void image_tapped(object sender, EventArgs e)
        {
            lbl_coordinates.Text = App.GetLabelByKey("Latitude") + App.Latitude + "\n" + App.GetLabelByKey("Longitude") + App.Longitude + "\n" + App.GetLabelByKey("Accuracy") + App.Accuracy;
            btn_popupimageCancel.Text = App.GetLabelByKey("Close");
            img_popupimage.Source = ImageSource.FromStream(() => { return App.imagememroystreamsource.GetStream(); });
            popupimage.IsVisible = true;
        }

        private void btn_popupimageCancel_Clicked(object sender, EventArgs e)
        {
            popupimage.IsVisible = false;
        }
        /// <summary>
        /// Opens a map search at the current latitude and longitude through the platform launcher.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri(String.Format("https://www.google.com/maps/search/?api=1&query={0},{1}", App.Latitude, App.Longitude)));
        }
        /// <summary>
        /// Posts the complaint to savewaterleakagecomplaint with every form field encrypted and
        /// URL-encoded, then shows the decrypted reply from the server.
        /// </summary>
        private async Task SaveleakageComplaint()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("savingappdtls");            
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.Method_Name + "/savewaterleakagecomplaint");

                // The complaint number is sent as an encrypted "0", and the division and
                // sub-division ids come from the fields set by the popup and the picker. The photo
                // is sent as App.PhotoBase64 with URL encoding only, with no App.Encrypt step, and
                // coordinates are sent as their ToString text.
                var postData = "&complaintno=" + HttpUtility.UrlEncode(App.Encrypt("0"))
                                     + "&mobileno=" + HttpUtility.UrlEncode(App.Encrypt(entry_mobno.Text))
                                     + "&name=" + HttpUtility.UrlEncode(App.Encrypt(entry_name.Text))
                                     + "&address=" + HttpUtility.UrlEncode(App.Encrypt(editor_address.Text))
                                     + "&leakage_location_desc=" + HttpUtility.UrlEncode(App.Encrypt(editor_locationofwaterleakage.Text))
                                     + "&leakage_description=" + HttpUtility.UrlEncode(App.Encrypt(editor_remarks.Text))
                                     + "&leakage_photo=" + HttpUtility.UrlEncode(App.PhotoBase64)
                                     + "&longitude=" + HttpUtility.UrlEncode(App.Encrypt(App.Longitude.ToString()))
                                     + "&latitude=" + HttpUtility.UrlEncode(App.Encrypt(App.Latitude.ToString()))
                                     + "&divisionid=" + HttpUtility.UrlEncode(App.Encrypt(divisonid))
                                     + "&subdivisionid=" + HttpUtility.UrlEncode(App.Encrypt(subdivisonid))
                                     + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                                     + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                StringContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");

                //read response
                HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);

                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                }
                else
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // A body containing "//tempuri" shows the "errcomp" message instead of being
                    // parsed.
                    if (result.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errcomp"), App.GetLabelByKey("Close"));
                    }
                    else if (result != null)
                    {
                        var parsed = JObject.Parse(result);

                        if (parsed.HasValues)
                        {
                            foreach (var item in parsed)
                            {
                                if (item.Key == "savewaterleakagecomplaint")
                                {
                                    // The reply is read only when its raw text contains "Column1".
                                    // Then the first element's Column1 value is decrypted and
                                    // shown as the server's message, after which
                                    // App.sethomeclickonpages is called. If it is missing, nothing
                                    // is shown and the spinner is hidden below.
                                    if (result.Contains("Column1"))
                                    {
                                        String decryptedstring = App.Decrypt(parsed["savewaterleakagecomplaint"][0]["Column1"].ToString());                                       

                                        await DisplayAlert(App.GetLabelByKey("appname"), decryptedstring, App.GetLabelByKey("close"));
                                        App.sethomeclickonpages();

                                    }
                                }


                            }
                        }
                    }


                }
                // Reached after every non-exception path, including failure status, "//tempuri"
                // and replies without Column1, so the spinner never stays visible after a normal
                // return.
                Loading_activity.IsVisible = false;
            }
            catch (OperationCanceledException)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            catch (System.TimeoutException)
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
    }
}
