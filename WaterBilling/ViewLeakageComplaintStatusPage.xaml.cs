/*
 * Shows the status of water leakage complaints registered against a mobile number, and the photo
 * attached to a chosen complaint. When online, a search validates the number and posts it,
 * encrypted along with the access ID and key, to the ViewwaterleakageComplaintStatus service. The
 * reply replaces the local ViewWaterLeakageComplaintStatus table, and the list is bound from that
 * table along with total and pending counts. When offline, the constructor binds whatever rows the
 * table already holds, so the last fetched results stay visible. Tapping a row's image button
 * posts the number and complaint id to a second service, and the returned base64 photo appears in
 * a popup.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Image = Xamarin.Forms.Image;

namespace WaterBilling
{
    
    
      [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewLeakageComplaintStatusPage : ContentPage
    {
        /// <summary>
        /// Rows read from usermaster; only the first row is used, for the login flag and the
        /// registered mobile number.
        /// </summary>
        List<UserMaster> userMasterslist;
        /// <summary>
        /// base64Image holds the photo text taken from the latest image response in loadimage.
        /// </summary>
        string islogin, base64Image;
        
        ViewWaterLeakageComplaintStatusDatabase viewWaterLeakageComplaintStatusDatabase;
        /// <summary>
        /// The full result list and the subset whose remarks contain "pending"; their counts feed
        /// lbl_noofcomplaints.
        /// </summary>
        List<ViewWaterLeakageComplaintStatus> viewWaterLeakageComplaintStatuseslist, viewWaterLeakageComplaintStatuseslistpending;
        /// <summary>
        /// Flipped on every cell appearance so that consecutive cells get alternating background
        /// colors.
        /// </summary>
        bool isRowEven;

        public ViewLeakageComplaintStatusPage()
        {
            InitializeComponent();
            viewWaterLeakageComplaintStatusDatabase = new ViewWaterLeakageComplaintStatusDatabase();
            UserMasterDatabase usermasterdatabase = new UserMasterDatabase();

            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_heading.Text = App.GetLabelByKey("compstsleakage") + "\n" + App.GetLabelByKey("mandatory");
            btn_search.Text = App.GetLabelByKey("search");
            btn_popupimageCancel.Text = App.GetLabelByKey("Close");

            // Kept hidden until there is something to show, either from the offline cache below or
            // from a successful search.
            listView_complaintdetails.IsVisible = false;

            userMasterslist = usermasterdatabase.GetUserMaster("Select * from usermaster").ToList();
            // With a stored user, the registered number is filled in and the field is locked, so
            // every search uses that number. Without one, the user must type a number and the
            // caption gets a " #" suffix.
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
                entry_mobileno.Text = userMasterslist.ElementAt(0).MobileNo;
                entry_mobileno.IsEnabled = false;
                lbl_mobno.Text = App.GetLabelByKey("mobileno");
            }
            else
            {
                islogin = "N";
                lbl_mobno.Text = App.GetLabelByKey("entermob")+" #";
                entry_mobileno.Placeholder = App.GetLabelByKey("entermob");
            }


            // Offline only: shows the rows cached by the previous successful search. Online, the
            // list stays hidden until a search fills it.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {

                // The label-text columns are constant literals selected next to each row, so every
                // row carries the localized captions with its data. Each label passes through
                // SqlText so that a quote in the text cannot end the literal.
                string sql_getcomp = "Select complaintid, description,location,complaintdate,remarks,'" + SqlText(App.GetLabelByKey("complaintidtext")) + "' as complaintidtext,'" + SqlText(App.GetLabelByKey("descriptiontext")) + "' as descriptiontext,'" + SqlText(App.GetLabelByKey("locationtext")) + "' as locationtext,'" + SqlText(App.GetLabelByKey("complaintdatetext")) + "' as complaintdatetext,'" + SqlText(App.GetLabelByKey("remarkstext")) + "' as remarkstext from ViewWaterLeakageComplaintStatus";
                viewWaterLeakageComplaintStatuseslist = viewWaterLeakageComplaintStatusDatabase.GetViewWaterLeakageComplaintStatus(sql_getcomp).ToList();
                if (viewWaterLeakageComplaintStatuseslist.Any())
                {
                    listView_complaintdetails.ItemsSource = viewWaterLeakageComplaintStatuseslist;
                }
                // The list is made visible even when the cached table is empty.
                listView_complaintdetails.IsVisible = true;
            }



        }

        /// <summary>
        /// Doubles each single quote so the text stays inside a SQL string literal. For example,
        /// Complaint's ID becomes Complaint''s ID, which the SQL engine reads back as the original
        /// text. A null label stays null, and string concatenation then inserts nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }
        
        /// <summary>
        /// Validation runs before the connectivity check, so bad input gets its own message even
        /// when offline.
        /// </summary>
        private async void btn_search_Clicked(object sender, EventArgs e)
        {
            if (await checkvalidation())
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await ViewleakagecomplaintStatus();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }

        }
        /// <summary>
        /// Accepts only non-empty text of exactly 10 characters whose numeric value is at least
        /// 6000000000. For example, 9876543210 passes, while 5123456789 has the right length but
        /// fails with "invalidmob". Text such as 98765abcde makes Int64.Parse throw; the catch
        /// shows the exception message and returns false.
        /// </summary>
        private async Task<bool> checkvalidation()
        {
            try
            {
                if (!string.IsNullOrEmpty(entry_mobileno.Text))
                {
                    int len = entry_mobileno.Text.Length;
                    if (len == 0)
                    {
                        entry_mobileno.Focus();
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (len != 10)
                    {
                        entry_mobileno.Focus();
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                    else if (Int64.Parse(entry_mobileno.Text) < 6000000000)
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
            return true;
        }

        /// <summary>
        /// Fetches the complaints for the entered number, refreshes the local table from the reply,
        /// then rebinds the list and counts from that table.
        /// </summary>
        async Task ViewleakagecomplaintStatus()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchdtls");
            try
            {

                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.Method_Name + "/ViewwaterleakageComplaintStatus");
                // Each value is encrypted with App.Encrypt and then URL-encoded, so any reserved
                // characters in the encrypted text survive the form body.
                string data = "mobileno=" + HttpUtility.UrlEncode(App.Encrypt(entry_mobileno.Text)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                StringContent queryString = new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded");

                // The request is posted to BaseAddress itself, which already holds the full
                // service path.
                HttpResponseMessage response = await client.PostAsync(client.BaseAddress, queryString);
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                }
                else
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // A reply containing "//tempuri.org/" is not parsed as JSON; the "norcf"
                    // message is shown instead and the table is left as it was.
                    if (result.Contains("//tempuri.org/"))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        // The expected shape is an object whose ViewwaterleakageComplaintStatus
                        // key holds an array of row objects.
                        JObject parsed = JObject.Parse(result);
                        if (parsed.HasValues)
                        {
                            foreach (var pair in parsed)
                            {
                                if (pair.Key == "ViewwaterleakageComplaintStatus")
                                {
                                    var appData = pair.Value;
                                    // If "Column1" appears anywhere in the reply, the server sent
                                    // a message row instead of data. Its decrypted text is shown
                                    // and the cached table is not touched.
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["ViewwaterleakageComplaintStatus"][0]["Column1"].ToString()), App.GetLabelByKey("close"));
                                    }
                                    else
                                    {
                                        // Clearing first means the table holds only this search's
                                        // rows. The constructor's offline view reads this same
                                        // table later.
                                        viewWaterLeakageComplaintStatusDatabase.DeleteViewWaterLeakageComplaintStatus();

                                        foreach (var attr in appData)
                                        {
                                            ViewWaterLeakageComplaintStatus viewWaterLeakageComplaintStatus = new ViewWaterLeakageComplaintStatus();
                                            // Each server field is decrypted and stored under the
                                            // local column name, for example lcomplaintid into
                                            // complaintid.
                                            viewWaterLeakageComplaintStatus.complaintid = App.Decrypt(attr["lcomplaintid"].ToString());
                                            viewWaterLeakageComplaintStatus.description = App.Decrypt(attr["leakage_description"].ToString());
                                            viewWaterLeakageComplaintStatus.location = App.Decrypt(attr["leakage_location_desciption"].ToString());
                                            viewWaterLeakageComplaintStatus.complaintdate = App.Decrypt(attr["complaint_date"].ToString());
                                            viewWaterLeakageComplaintStatus.remarks = App.Decrypt(attr["remarks_by_sdo"].ToString());





                                            viewWaterLeakageComplaintStatusDatabase.AddViewWaterLeakageComplaintStatus(viewWaterLeakageComplaintStatus);


                                        }
                                        // The list is re-read through SQL rather than bound from
                                        // the objects just built, so that the localized caption
                                        // columns are added to every row.
                                        string sql_getcomp = "Select  *,'" + SqlText(App.GetLabelByKey("complaintidtext")) + "' as complaintidtext,'" + SqlText(App.GetLabelByKey("descriptiontext")) + "' as descriptiontext,'" + SqlText(App.GetLabelByKey("locationtext")) + "' as locationtext,'" + SqlText(App.GetLabelByKey("complaintdatetext")) + "' as complaintdatetext,'" + SqlText(App.GetLabelByKey("remarkstext")) + "' as remarkstext from ViewWaterLeakageComplaintStatus";
                                        viewWaterLeakageComplaintStatuseslist = viewWaterLeakageComplaintStatusDatabase.GetViewWaterLeakageComplaintStatus(sql_getcomp).ToList();
                                        listView_complaintdetails.ItemsSource = viewWaterLeakageComplaintStatuseslist;
                                        listView_complaintdetails.IsVisible = true;

                                        // Pending means the remarks text contains "pending". For
                                        // example, 5 stored rows with 2 such remarks give Total 5
                                        // and Pending 2.
                                        string sql_notclosedcomplaints = "Select* from ViewWaterLeakageComplaintStatus where remarks like'%pending%'";
                                        viewWaterLeakageComplaintStatuseslistpending = viewWaterLeakageComplaintStatusDatabase.GetViewWaterLeakageComplaintStatus(sql_notclosedcomplaints).ToList();
                                        stack_noofcomplaints.IsVisible = true;
                                        // Counts are appended straight after their labels, with no
                                        // separator added here.
                                        lbl_noofcomplaints.Text = App.GetLabelByKey("noofcomp") + "\n" + App.GetLabelByKey("Total") + viewWaterLeakageComplaintStatuseslist.Count.ToString() + App.GetLabelByKey("Pending") + viewWaterLeakageComplaintStatuseslistpending.Count.ToString();

                                    }
                                }
                            }
                        }
                    }
                    // Hides the indicator on every non-exception path after a successful status
                    // code, including the no-record and message-row branches.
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

        /// <summary>
        /// Gives rows alternating backgrounds. A color is set only while the view still has the
        /// default color, so a cell that is shown again keeps the color it got first. The flag
        /// flips even when View is null, so the alternation follows the order in which cells
        /// appear, not the item index.
        /// </summary>
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            if (cell.View != null)
            {
                if (cell.View.BackgroundColor == default(Color))
                {
                    if (isRowEven)
                        cell.View.BackgroundColor = Color.FromHex("#FFFFFF");
                    else
                        cell.View.BackgroundColor = Color.FromHex("#FCF2F0");
                }
            }
            isRowEven = !isRowEven;
        }
        private async void img_viewcomplaintimage_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter supplies the complaint id; the mobile number is read
            // from the entry field at the time of the tap.
            string complaintno = ((ImageButton)sender).CommandParameter.ToString();
            string mobno = entry_mobileno.Text;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await loadimage(mobno, complaintno);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }

        }
        private void btn_popupimageCancel_Clicked(object sender, EventArgs e)
        {
            popupimage.IsVisible = false;
        }

        /// <summary>
        /// Requests the photo for one complaint and shows it in the popup. The flow mirrors
        /// ViewleakagecomplaintStatus, but the reply key is lowercase and the local table is never
        /// written.
        /// </summary>
        private async Task loadimage(string mob, string compid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait");
            try
            {

                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.Method_Name + "/ViewwaterleakageComplaintimage");
                StringContent queryString = new StringContent("mobileno=" + HttpUtility.UrlEncode(App.Encrypt(mob)) + "&complaintno=" + HttpUtility.UrlEncode(App.Encrypt(compid)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                HttpResponseMessage response = await client.PostAsync(client.BaseAddress, queryString);
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                }
                else
                {
                    var result = await response.Content.ReadAsStringAsync();
                    if (result.Contains("//tempuri.org/"))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                    }
                    else
                    {

                        JObject parsed = JObject.Parse(result);
                        if (parsed.HasValues)
                        {
                            foreach (var pair in parsed)
                            {
                                // The key must match exactly; it differs in case from the request
                                // path.
                                if (pair.Key == "viewwaterleakagecomplaintimage")
                                {
                                    var appData = pair.Value;
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["viewwaterleakagecomplaintimage"][0]["Column1"].ToString()), App.GetLabelByKey("close"));
                                    }
                                    else
                                    {
                                        base64Image = string.Empty;
                                        // If the array holds several rows, the last row's
                                        // leakage_photo is the one shown.
                                        foreach (var attr in appData)
                                        {
                                            base64Image = attr["leakage_photo"].ToString();
                                        }
                                        byte[] imageBytes = Convert.FromBase64String(base64Image);
  
                                        // The factory creates a fresh MemoryStream over the same
                                        // bytes each time it is invoked, so the image can be
                                        // loaded again without reusing a consumed stream.
                                        img_popupimage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));

                                        btn_popupimageCancel.Text = App.GetLabelByKey("Close");
                                        popupimage.IsVisible = true;

                                        Loading_activity.IsVisible = false;
                                    }
                                }
                            }
                        }
                    }
                    // Repeats the hide for paths that skipped it, such as the no-record reply or a
                    // reply without the expected key.
                    Loading_activity.IsVisible = false;
                }
            }

            catch (OperationCanceledException)
      {
          // Timeouts and cancellations share the "RequestTimeout" title, and each handler also
          // clears the loading indicator.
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
