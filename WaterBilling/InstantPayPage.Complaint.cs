/*
 * Sends a water bill complaint to the billing web service and handles this page's popups, bill
 * downloads and list row colouring. SaveComplaint encrypts and form-encodes the account number,
 * bill period, complaint text and access credentials, posts them, shows the decrypted server reply
 * and then rebuilds the page. checkvalidationcomplaint checks the complaint text and reports each
 * problem to the user. The download handler looks up the saved bill period for an account in the
 * local saved account list and opens the report in the system browser, and ViewCell_Appearing
 * alternates row backgrounds using the shared isRowEven flag.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WaterBilling
{
    public partial class InstantPayPage : ContentPage
    {
        /// <summary>
        /// Shows the loading overlay with a two-line wait message, then posts the complaint; every
        /// path, each catch included, hides the overlay again so the page is not left blocked.
        /// </summary>
        private async Task SaveComplaint(string periodofbill)
        {
            Loading_activity.IsVisible = true;            
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("subcomp");

            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.Method_Name + "/savewaterbillcomplaint");

                // Each value is encrypted first and then URL-encoded, so any reserved characters
                // in the encrypted text survive inside the form body. The leading ampersand
                // produces an empty pair before the first field.
                var content = new StringContent("&OnlineAccountno=" + HttpUtility.UrlEncode(App.Encrypt(onlineaccnoforpayment)) + "&periodofbillid=" + HttpUtility.UrlEncode(App.Encrypt(periodofbill)) + "&Complaindesp=" + HttpUtility.UrlEncode(App.Encrypt(editor_complaint.Text)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                // BaseAddress already holds the full endpoint URI, so it doubles as the request
                // URI.
                HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);
                // A non-success status shows the status code with the connection message, and the
                // body is not read.
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                }
                else
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // A reply containing this marker text is treated as a failed submission and is
                    // never handed to the JSON parser.
                    if (result.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errcomp"), App.GetLabelByKey("Close"));

                    }
                    else
                    {
                        // A reply that is not valid JSON makes Parse throw, which ends in the
                        // general catch and shows the exception message.
                        JObject parsed = JObject.Parse(result);
                        if (parsed.HasValues)
                        {
                            foreach (var item in parsed)
                            {

                                // Only the postwterbillcomplaint key is acted on; a reply without
                                // it, or without Column1, ends with the overlay hidden and no
                                // message. Contains searches the whole raw reply, not just this
                                // array.
                                if(item.Key == "postwterbillcomplaint")
                                {
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        // For a reply shaped like
                                        // {"postwterbillcomplaint":[{"Column1":"..."}]}, the first
                                        // element's Column1 value is decrypted and shown as the
                                        // message.
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["postwterbillcomplaint"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
                                        // Replacing MainPage with a new InstantPayPage discards
                                        // this page's state, including the typed complaint and any
                                        // open popup.
                                        Application.Current.MainPage = new NavigationPage(new InstantPayPage())
                                        {
                                            BarBackgroundColor = Color.FromHex("#2196f3"),
                                            BarTextColor = Color.WhiteSmoke
                                        };

                                    }
                                }
                            }
                        }

                    }
                }
                Loading_activity.IsVisible = false;
            }
            catch (OperationCanceledException ex)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            catch (TimeoutException et)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            catch (SocketException s)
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
        /// Returns true only when the complaint text is non-empty and passes App.isAlphaNumeric.
        /// Every failure, including an exception, shows its own alert before returning false, so
        /// callers only need the result.
        /// </summary>
        private async Task<bool> checkvalidationcomplaint()
        {

            try
            {
                if (string.IsNullOrEmpty(editor_complaint.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entrcomp"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (editor_complaint.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entrcomp"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (App.isAlphaNumeric(editor_complaint.Text) == false)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("comp") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("Close"));
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception es) {
                await DisplayAlert(App.GetLabelByKey("appname"), es.Message, App.GetLabelByKey("Close"));
                return false;
            }
        }
        
        private void PopupBtn_cancelcomplaint_Clicked(object sender, EventArgs e)
        {
            popupcomplaint.IsVisible = false;
        }

        private void PopupPaycancelBtn_Clicked(object sender, EventArgs e)
        {
            popupadvancepaymentyes.IsVisible = false;
        }

        

        private void btn_divCancel_Clicked(object sender, EventArgs e)
        {
            popupdivison.IsVisible = false;
        }

        

        private void img_download_Clicked(object sender, EventArgs e)
        {
            // The tapped button's CommandParameter carries the account number.
            string accountno = ((ImageButton)sender).CommandParameter.ToString();
            // Single quotes are doubled so that an account number containing ' stays inside the
            // SQL string literal.
            string query = "Select onlineaccountno,periodofbillid from savedAccountList where onlineaccountno='" + accountno.Replace("'", "''") + "' ";
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList(query).ToList();
            // The period comes from the first matching saved row, so the account must already be
            // in the saved list; ElementAt(0) throws when there is no match.
            string perioidofbillfor = savedAccountLst.ElementAt(0).periodofbillid;
            // OpenAsync is not awaited, so the handler returns at once while the browser opens the
            // report.
            Launcher.OpenAsync(new Uri("https://waterportal.example/Citizen/Reports/rptWaterBillreport.aspx?" +"&PeriodId=" + perioidofbillfor + "&OnlineAccountNumber=" + accountno + "&cAccessID=ACCESS_ID_PLACEHOLDER&cAccessKey=ACCESS_KEY_PLACEHOLDER"));

        }
        

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var currentCell = (ViewCell)sender;
            if (currentCell.View != null)
            {
                // Only cells still holding the default colour are painted, so a cell that appears
                // again keeps its first colour.
                if (currentCell.View.BackgroundColor == default)
                {
                    if (isRowEven)
                    {
                        currentCell.View.BackgroundColor = Color.FromHex("#FFFFFF");
                    }
                    else
                    {
                        currentCell.View.BackgroundColor = Color.FromHex("#FCF2F0");
                    }
                }
            }
            // The flag flips on every appearance, painted or not, so colours follow the order in
            // which cells appear. If isRowEven starts true, the first cell is white, the second
            // #FCF2F0 and the third white again.
            isRowEven = !isRowEven;
        }

    }

}
