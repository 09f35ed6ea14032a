/*
 * Runs an online water-bill payment inside a web view, driven by a chain of form POSTs to the
 * service at App.Method_Name. Construction starts the chain by asking the service for a new
 * transaction number. If the payment type contains "A", the advance amount is saved and the
 * advance payment page is loaded. Otherwise the consumer's period id and bill amount are fetched,
 * a payment transaction is registered, and the bill payment page is loaded. Every request field is
 * encrypted with App.Encrypt and URL-encoded, and returned fields are decoded with App.Decrypt. A
 * failure at any step shows an alert, hides Loading_activity and ends the chain.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentWebviewPage : ContentPage
    {
        /// <summary>
        /// Both fields are set once by the constructor and then only read. paymentype picks the
        /// branch after the transaction number arrives. advanceamount is used only by
        /// Saveadvanceamount, which sends it in the POST body and in the page URL.
        /// </summary>
        string paymentype, advanceamount;
        /// <summary>
        /// accno is not stored on the page. It is passed into the request chain, which ends in a
        /// web view URL.
        /// </summary>
        public PaymentWebviewPage(string accno, string paymentty,string amount)
        {
            InitializeComponent();
            paymentype = paymentty;
            advanceamount = amount;
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            btn_back.Text = App.GetLabelByKey("back");
            lbl_loading.Text = App.GetLabelByKey("loading");
            // A constructor cannot await, so the first request is queued on the UI thread as a
            // fire-and-forget async lambda. The alerts and control changes in the chain therefore
            // run on the main thread. Each step catches its own exceptions, so none reach this
            // lambda.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GenerateNewTransactionNumber(accno);
            });
        }

        private void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Replaces the whole MainPage with a new NavigationPage rooted at RatingsPage. This
            // drops the current navigation stack, including this page and its web view.
            Application.Current.MainPage = new NavigationPage(new RatingsPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Animates the progress bar to 90% over 900 ms each time the page appears.
            // OnNavigating and OnNavigated only show or hide the bar; they do not reset its value.
            await progress.ProgressTo(.9, 900, Easing.SpringIn);

        }
        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Shown when the web view starts loading a page and hidden again in OnNavigated. The
            // same panel is also switched on just after webView.Source is set.
            stack_loading.IsVisible = true;
            progress.IsVisible = true;
        }

        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            stack_loading.IsVisible = false;
            progress.IsVisible = false;
        }
        private void imgback_Tapped(object sender, EventArgs e)
        {
        }
       /// <summary>
       /// First step of the chain. It POSTs the access credentials to generateuniquetransno and
       /// reads TransationId from the reply. It then hands the decrypted number, with the account
       /// number, to the advance or bill branch. Both branches make their own requests and handle
       /// their own errors.
       /// </summary>
       private async Task GenerateNewTransactionNumber(string onlineaccno)
        {
            // With no internet access, no request is made. An alert is shown and the activity
            // indicator is hidden.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // BaseAddress holds the full endpoint URL, and PostAsync posts straight to it.
                    // Disposing the client at the end of the method closes this one-off
                    // connection.
                    using var httpClient = new HttpClient { BaseAddress = new Uri(App.Method_Name + "/generateuniquetransno") };
                    // Each value is URL-encoded after encryption. Encrypted text can contain
                    // characters such as '+', '=' or '&', which would otherwise be read as form
                    // syntax.
                    var content = new StringContent("cAccessID= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        var apiResponse = await response.Content.ReadAsStringAsync();
                        // A reply containing "//tempuri" is treated as a service error page and is
                        // not parsed as JSON. In this step the user is alerted and the page is
                        // popped off the navigation stack. The later steps alert but do not pop.
                        if (apiResponse.Contains("//tempuri"))
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errorservice"), App.GetLabelByKey("Close"));
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            string onlinetransactionno = "";
                            var obj = JObject.Parse(apiResponse);
                            // If the JSON object has no properties, nothing further happens. No
                            // alert is shown, no branch is called, and the loading indicators stay
                            // as they are.
                            if (obj.HasValues)
                            {
                                foreach (var item in obj)
                                {

                                    if (item.Key == "generateuniquetransno")
                                    {
                                        // Every element of the array is visited, and each one
                                        // overwrites the number, so the last element's
                                        // TransationId wins. If the key is missing or the array is
                                        // empty, an empty transaction number is still passed on.
                                        foreach (var value in item.Value)
                                        { onlinetransactionno = App.Decrypt(value["TransationId"].ToString()); }
                                    }
                                }
                                // The test is a case-sensitive substring match. "A" or "ADV" take
                                // the advance branch, while "a" or "B" take the bill branch.
                                if (paymentype.Contains("A"))
                                {
                                    await Saveadvanceamount(onlineaccno, onlinetransactionno);
                                }
                                else
                                {
                                    await GetConsumerDetailsfornewaccount(onlineaccno, onlinetransactionno);
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                    // HttpClient reports its own timeout as TaskCanceledException, a subclass of
                    // OperationCanceledException, so a timed-out request lands here. The more
                    // specific catches must come before the general Exception catch, or they would
                    // never run.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));

                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    // Catches anything else. That includes a malformed JSON body or a reply
                    // element without TransationId, where ToString on the missing value throws.
                    // The raw exception message is shown to the user.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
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
        /// Advance branch. It POSTs the account number, the advance amount from the field, the
        /// transaction number, the device IP and the credentials to saveAdvanceamount. On any JSON
        /// reply with at least one property, it loads the advance payment page.
        /// </summary>
        private async Task Saveadvanceamount(string OnlineaccountNo, string tranNoEchallan)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/saveAdvanceamount");
                    // When App.GetIPAddress returns null or empty, a fixed literal IP is sent so
                    // the ipaddress field is never empty.
                    var ip = await App.GetIPAddress(); if (String.IsNullOrEmpty(ip)) { ip = "192.168.1.1"; }
                    var content = new StringContent(
                        "&OnlineAccountno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(OnlineaccountNo))
                        + "&Advanceamount=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(advanceamount))
                        + "&txnNumberEchallan=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(tranNoEchallan))
                        + "&ipaddress=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ip))
                        + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                        + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    var result = await client.PostAsync(client.BaseAddress, content);
                    if (!result.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{result.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        var jsonResult = await result.Content.ReadAsStringAsync();
                        var obj = JObject.Parse(jsonResult);
                        // The web view is loaded whenever the reply has any property at all,
                        // whatever the value of Column1 is. A reply that is not a JSON object
                        // makes JObject.Parse throw, which the general catch handles.
                        if (obj.HasValues)
                        {
                            foreach (var item in obj)
                            {
                                if (item.Key == "WCInsertUpdateBillEchallanMobileAppAdvance")
                                {
                                    if (jsonResult.Contains("Column1"))
                                    {
                                        string output = App.Decrypt(obj["WCInsertUpdateBillEchallanMobileAppAdvance"][0]["Column1"].ToString());
                                    }
                                }
                            }
                            // The query uses the plain, unencrypted account number, transaction
                            // number and advance amount, joined as given. For example, account
                            // 1001, transaction T55 and amount 500 give
                            // id=1001&transactionno=T55&advanceamount=500.
                            webView.Source = "https://payments.example/Citizen/WaterBillPaymentAdvance.aspx?id=" + OnlineaccountNo + "&transactionno=" + tranNoEchallan + "&advanceamount=" + advanceamount;
                            // The loading panel stays visible until OnNavigated fires for the
                            // loaded page.
                            stack_loading.IsVisible = true;
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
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
        /// Bill branch. It looks up the consumer's online account number, period id and total bill
        /// amount, then passes them with the transaction number to StartPaymentTransaction. The
        /// period id becomes the Billid of the next request.
        /// </summary>
        private async Task GetConsumerDetailsfornewaccount(string accno, string transactionnumber)
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/Getconsumerdetails");
                    var content = new StringContent("mOnlineaccountNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        var apiResponse = await response.Content.ReadAsStringAsync();
                        // Unlike the transaction-number step, a "//tempuri" reply here only shows
                        // an alert. The page stays open and Loading_activity is left as it was.
                        if (apiResponse.Contains("//tempuri"))
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errorservice"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            string onlineconsumernumber = "", periodid = "", billamount = "";
                            var obj = JObject.Parse(apiResponse);
                            if (obj.HasValues)
                            {
                                foreach (var item in obj)
                                {
                                    if (item.Key == "Getconsumerdetails")
                                    {
                                        // As with the transaction number, the last array element
                                        // overwrites the earlier ones. If the Getconsumerdetails
                                        // key is absent, StartPaymentTransaction is still called,
                                        // with empty strings for all three values.
                                        foreach (var value in item.Value)
                                        {
                                            onlineconsumernumber = App.Decrypt(value["onlineaccountno"].ToString());
                                            periodid = App.Decrypt(value["periodid"].ToString());
                                            billamount = App.Decrypt(value["totalbillamount"].ToString());
                                        }
                                    }
                                }
                                await StartPaymentTransaction(onlineconsumernumber, periodid, billamount, transactionnumber);
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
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
        /// Final step of the bill branch. It POSTs the decrypted consumer values, the transaction
        /// number, the device IP and the credentials to startpaymentTransaction, then points the
        /// web view at the bill payment page.
        /// </summary>
        private async Task StartPaymentTransaction(string mOnlineaccountNo, string Billid, string billamount, string tranNoEchallan)
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/startpaymentTransaction");
                    // Same IP handling as the advance step: an empty lookup result is replaced by
                    // a fixed literal before encryption.
                    var ip = await App.GetIPAddress(); if (String.IsNullOrEmpty(ip)) { ip = "192.168.1.1"; }
                    var content = new StringContent(
                        "&mOnlineaccountNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(mOnlineaccountNo))
                        + "&Billid=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Billid))
                        + "&billamount=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(billamount))
                        + "&tranNoEchallan=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(tranNoEchallan))
                        + "&ipaddress=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ip))
                        + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                        + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    var result = await client.PostAsync(client.BaseAddress, content);
                    if (!result.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{result.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                        // Only this step calls App.sethomeclickonInstantpages after a failed
                        // status code. The other steps just show the alert.
                        App.sethomeclickonInstantpages();
                    }
                    else
                    {
                        var jsonResult = await result.Content.ReadAsStringAsync();
                        if (jsonResult.Contains("//tempuri"))
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errorservice"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            var obj = JObject.Parse(jsonResult);
                            // As in the advance step, the Column1 value does not gate navigation.
                            // Any non-empty JSON object leads to the web view being loaded.
                            if (obj.HasValues)
                            {
                                foreach (var item in obj)
                                {
                                    if (item.Key == "startpaymentTransaction")
                                    {
                                        if (jsonResult.Contains("Column1"))
                                        {
                                            string output = App.Decrypt(obj["startpaymentTransaction"][0]["Column1"].ToString());
                                        }
                                    }
                                }
                                // Unlike the advance URL, this query carries only the account
                                // number and transaction number. The bill amount is sent to the
                                // service in the POST above but does not appear in the page
                                // address.
                                webView.Source = "https://payments.example/Citizen/WaterBillPaymentMobile.aspx?id=" + mOnlineaccountNo + "&transactionno=" + tranNoEchallan;
                                stack_loading.IsVisible = true;
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                // Every step ends the same way without connectivity: an alert, then
                // Loading_activity is hidden. The chain stops, and the user must leave with the
                // back button.
                Loading_activity.IsVisible = false;
            }
        }
    }
}
