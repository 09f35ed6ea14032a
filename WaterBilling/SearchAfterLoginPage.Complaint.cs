/*
 * Runs the complaint form that the search page can show before opening the payment web view, along
 * with a few popup-closing handlers. The Yes handler fills the form from the local saved-account
 * table. The raise handler reads the account's bill period from that table, validates the text,
 * posts the complaint through SaveComplaint and then opens the payment web view. The page fields
 * onlineaccnoforpayment, savedmobno and savedAccountLst carry state between these handlers, so the
 * account number must be set before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SQLite;

namespace WaterBilling
{
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// Skips the complaint: hides the concern popup, then with internet opens the payment web
        /// view for the account; offline it shows an alert and hides the loading overlay.
        /// </summary>
        async void PopupconcernNoBtn_Clicked(object sender, EventArgs e)
        {

            popupraiseconcern.IsVisible = false;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                popupadvancepayment.IsVisible = false;
                // Assigning MainPage replaces the whole navigation stack, so this page is not left
                // underneath to return to.
                Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", ""))
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),  
                    BarTextColor = Color.WhiteSmoke,
                };
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                Loading_activity.IsVisible = false;
            }
        }

        void PopupconcernYesBtn_Clicked(object sender, EventArgs e)
        {
            popupraiseconcern.IsVisible = false;
            popupcomplaint.IsVisible = true;
            // A null account becomes an empty string, and each single quote is doubled so the
            // value stays inside the SQL literal, e.g. O'Neil becomes 'O''Neil'.
            string query1 = "Select onlineaccountno,ConsumerName,address,mobileno from savedAccountList where onlineaccountno='" + (onlineaccnoforpayment ?? "").Replace("'", "''") +"' ";
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList(query1).ToList();
            // ElementAt(0) needs at least one saved row for the account and throws
            // ArgumentOutOfRangeException when the query returns none.
            lbl_name.Text = savedAccountLst.ElementAt(0).ConsumerName;
            // The mobile shown comes from the savedmobno field, not from the mobileno column just
            // queried.
            lbl_mobile.Text = savedmobno;
            lbl_accountnumber.Text = onlineaccnoforpayment;
        }

        async void PopupBtn_raisecomplaint_Clicked(object sender, EventArgs e)
        {
            string query1 = "Select periodofbillid from savedAccountList where onlineaccountno='" + (onlineaccnoforpayment ?? "").Replace("'", "''") +"'";
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList(query1).ToList();
            // The bill period is read before the connectivity check, so this lookup runs even when
            // offline.
            string periodofbillid = savedAccountLst.ElementAt(0).periodofbillid;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // If validation fails, the form stays open with its text so the user can correct
                // it.
                if (await checkvalidationcomplaint())
                {
                    // SaveComplaint catches its own errors and returns normally, so the popup
                    // closes and navigation happens whether or not the server accepted the
                    // complaint.
                    await SaveComplaint(periodofbillid);
                    popupcomplaint.IsVisible = false;
                    Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", ""))
                    {
                        BarBackgroundColor = Color.FromHex("#2196f3"),  
                        BarTextColor = Color.WhiteSmoke,
                    };
                }
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                Loading_activity.IsVisible = false;
            }
        }

        async Task SaveComplaint(string periodofbill)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("subcomp");
            try
            {
                using HttpClient httpClient = new HttpClient();
                // BaseAddress holds the full endpoint and is passed again as the request URI.
                httpClient.BaseAddress = new Uri(App.Method_Name + "/savewaterbillcomplaint");
                // Each value goes through App.Encrypt and then UrlEncode, so reserved characters
                // in the encrypted text survive form decoding on the server.
                HttpContent contentPost = new StringContent("&OnlineAccountno=" + HttpUtility.UrlEncode(App.Encrypt(onlineaccnoforpayment))
                                                             + "&periodofbillid=" + HttpUtility.UrlEncode(App.Encrypt(periodofbill))
                                                             + "&Complaindesp=" + HttpUtility.UrlEncode(App.Encrypt(editor_complaint.Text))
                                                             + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                                                             + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey))
                                                             , Encoding.UTF8, "application/x-www-form-urlencoded");
                HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, contentPost);
                // A failed status shows its name followed by a dash, e.g. NotFound becomes
                // "NotFound-" ahead of the unconnect and tryagain labels.
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), String.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") +"\n"+  App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    return;
                }
                else
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // A body containing "//tempuri" counts as a failed save, and no JSON parse is
                    // attempted.
                    if (result.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errcomp"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        JObject parsed = JObject.Parse(result);
                        if (parsed.HasValues)
                        {
                            // Only the "postwterbillcomplaint" key matters, and its message is
                            // shown only when the raw text contains "Column1".
                            foreach (KeyValuePair<string, JToken> x in parsed)
                            {
                                if (x.Key == "postwterbillcomplaint")
                                {
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        // Reads Column1 from the first array element and decrypts
                                        // it before display.
                                        string msg = App.Decrypt((parsed["postwterbillcomplaint"][0]["Column1"]).ToString());
                                        await DisplayAlert(App.GetLabelByKey("appname"), msg, App.GetLabelByKey("Close"));
                                    }
                                }
                            }
                        }
                    }

                }
                // Also reached after the "//tempuri" branch, so the overlay is hidden on every
                // path that does not return early.
                Loading_activity.IsVisible = false;
            }
            #region ExceptionCatching
            catch (OperationCanceledException)
            {
                // HttpClient timeouts surface as TaskCanceledException, which derives from
                // OperationCanceledException and is caught here before the general handler.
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
                // Any other failure lands here, including a JSON parse error on an unexpected
                // body, and its message is shown as is.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
            #endregion
        }

        /// <summary>
        /// Returns true only for non-empty text that App.isAlphaNumeric accepts; a thrown exception
        /// is reported and treated as invalid.
        /// </summary>
        async Task<bool> checkvalidationcomplaint()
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
                else if (!(App.isAlphaNumeric(editor_complaint.Text)))
                {
                    // The message is built from three labels joined by single spaces.
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric")+ " "+ App.GetLabelByKey("comp") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("Close"));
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

        void PopupBtn_cancelcomplaint_Clicked(System.Object sender, System.EventArgs e)
        {
            // Only hides the form; the editor text is kept for the next time it opens.
            popupcomplaint.IsVisible = false;

        }


      
        void PopupPaycancelBtn_Clicked(object sender, System.EventArgs e)
        {
            // Closes the advance-payment confirmation popup without other changes.
            popupadvancepaymentyes.IsVisible = false;
        }



        void btn_divCancel_Clicked(object sender, System.EventArgs e)
        {
            // Closes the division popup.
            popupdivison.IsVisible = false;
        }
    }

   
}
