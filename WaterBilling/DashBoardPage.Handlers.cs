/*
 * Event handlers and server calls for the dashboard page. Most handlers do one of three things:
 * replace the app's root page with another screen in a NavigationPage with a blue bar, show or
 * hide overlay popups, or post a form to an endpoint under App.Method_Name and act on the JSON
 * reply. The network methods follow one pattern: show Loading_activity with a message, check
 * Connectivity, encrypt each field with App.Encrypt and URL-encode it, decrypt reply values with
 * App.Decrypt, and turn exceptions into alerts. The payment popups run in order: advance-payment
 * prompt, details popup, amount validation, then the payment web view. The concern popup either
 * goes straight to payment or collects a complaint, saves it and then goes to payment. These
 * handlers share page fields such as onlineaccnoforpayment, savedmobno, billDetailslist and the
 * database helpers, and the popup handlers need onlineaccnoforpayment to be set before they run.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class DashBoardPage : ContentPage
    {
        /// <summary>
        /// Fetches the receipt for one account and bill period. A reply that contains Column1 is
        /// shown as a decrypted message. Otherwise the receipt rows replace the local receipt table
        /// and the app moves to the receipt page for the account.
        /// </summary>
        private async Task ViewPaymentReceipt(string accno,string billid)
        {
            // The overlay stays up until a branch below hides it. Most result and error paths hide
            // it, but a reply with no getWaterBillPaymentReceipt key leaves it showing.
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait")+"\n"+ App.GetLabelByKey("fetchpaydtls");
            // Only the Internet access level counts as online. Local or constrained access goes to
            // the no-internet alert.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // The using declaration disposes the client when the method returns, after the
                    // response has been read.
                    using var httpClient = new HttpClient();
                    // BaseAddress holds the full endpoint URL and is posted to directly, so no
                    // relative path is ever combined with it.
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getWaterBillPaymentReceipt");
                    // Each value is encrypted first and then URL-encoded, so any reserved
                    // characters in the encrypted text survive the form encoding. The server
                    // receives accno and billid only in encrypted form.
                    var content = new StringContent("mOnlineaccountNo= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno))
                                                    +"&mbillperiodid= "+System.Web.HttpUtility.UrlEncode(App.Encrypt(billid))
                                                    + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                                                    + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)),
                                                    Encoding.UTF8, "application/x-www-form-urlencoded");
                    // A non-success status goes to the else branch below and shows the status
                    // code. Transport failures go to the catch blocks instead.
                    var response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // JObject.Parse throws on a reply that is not a JSON object. That
                        // exception falls through to the general Exception catch and shows its
                        // message.
                        JObject parsed = JObject.Parse(result);
                        // HasValues is false for an empty object such as {}, which is reported
                        // with the norcf label.
                        if (parsed.HasValues)
                        {
                            foreach (var jToken in parsed)
                            {
                                // Only the getWaterBillPaymentReceipt property is used. Any other
                                // top-level keys in the reply are skipped.
                                if (jToken.Key == "getWaterBillPaymentReceipt")
                                {
                                    var rows = jToken.Value;
                                    // The test searches the whole raw reply text, not just this
                                    // array. A reply that holds Column1 anywhere takes the message
                                    // path, which reads Column1 from the first element of the
                                    // array.
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        // The server text in Column1 is encrypted like every other
                                        // field, so it is decrypted before it is shown.
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["getWaterBillPaymentReceipt"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
                                    }
                                    else
                                    {
                                        // The local receipt table is cleared before new rows are
                                        // written, so the receipt page only sees data from this
                                        // request.
                                        viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
                                        viewPaymentReceiptDatabase.DeleteViewPaymentReceipt();
                                        // One ViewPaymentReceipt instance is filled from each row
                                        // in turn and passed to AddViewPaymentReceipt.
                                        var viewpayment = new ViewPaymentReceipt();

                                        foreach (var item in rows)
                                        {
                                            // Every receipt field comes back encrypted and is
                                            // decrypted one by one. A row that lacks one of these
                                            // keys makes the indexer return null, and ToString
                                            // then throws into the general catch.
                                            viewpayment.OnlineAccountNumber = App.Decrypt(item["OnlineAccountNumber"].ToString());
                                            viewpayment.ConsumerName = App.Decrypt(item["ConsumerName"].ToString());
                                            viewpayment.ReceiptNumber = App.Decrypt(item["ReceiptNumber"].ToString());
                                            viewpayment.totalbillamount = App.Decrypt(item["totalbillamount"].ToString());
                                            viewpayment.BillPeriod = App.Decrypt(item["BillPeriod"].ToString());
                                            viewpayment.BankTransaction = App.Decrypt(item["BankTransaction"].ToString());
                                            viewpayment.DateofPayment = App.Decrypt(item["DateofPayment"].ToString());
                                            viewpayment.Amountpaid = App.Decrypt(item["Amountpaid"].ToString());
                                            // The bill period id comes from the method argument,
                                            // not from the server row.
                                            viewpayment.billperiodid = billid;

                                            viewPaymentReceiptDatabase.AddViewPaymentReceipt(viewpayment);
                                            Loading_activity.IsVisible = false;
                                            // Assigning MainPage replaces the whole navigation
                                            // stack, so the dashboard is no longer reachable
                                            // through the back button. The receipt page gets only
                                            // the account number and reads the stored rows itself.
                                            Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(accno))
                                            {
                                                BarBackgroundColor = Color.FromHex("#2196f3"),
                                                BarTextColor = Color.WhiteSmoke
                                            };
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("close"));

                        }
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect")
                            + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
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
        }

        /// <summary>
        /// Opens the bill history for the account whose icon was tapped. The cast requires the
        /// sender to be an ImageButton, and a null CommandParameter makes ToString throw.
        /// </summary>
        void History_Tapped(System.Object sender, System.EventArgs e)
        {

            var accountno = ((ImageButton)sender).CommandParameter.ToString();
            // The second argument "Y" is passed to WaterBillHistoryPage as is.
            Application.Current.MainPage = new NavigationPage(new WaterBillHistoryPage(accountno,"Y"))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Refresh button. It reloads the user's account details from the server, then rebuilds the
        /// tabbed dashboard from scratch.
        /// </summary>
        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            userMasterDatabase = new UserMasterDatabase();
            // The mobile number comes from the first UserMaster row. If the table is empty,
            // ElementAt(0) throws ArgumentOutOfRangeException.
            userMastersList = userMasterDatabase.GetUserMaster("Select * from UserMaster").ToList();
            string mobno = userMastersList.ElementAt(0).MobileNo.ToString();
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("Refreshing");
            // Await the refresh before hiding the overlay, so the new dashboard is only built
            // after GetDetailsByMobileNo has finished.
            await App.GetDetailsByMobileNo(mobno);
            Loading_activity.IsVisible = false;
            // A new DashBoardPage instance is built instead of reusing this one, wrapped in
            // UserTabbedPage and a fresh NavigationPage.
            Application.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage()))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Moves to the first page of the new connection application, replacing the current root
        /// page.
        /// </summary>
        void btn_apply_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage1())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
        /// <summary>
        /// Links accno to the saved mobile number on the server. For each row in the reply, it then
        /// marks the matching local savedAccountList entry with searchedfrom 'L'.
        /// </summary>
        private async Task AddanewAccountNo(string accno)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("lnkacc");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/AddanewAccountNo");
                    // savedmobno is sent as the mobile number, so it must be set before this call.
                    // Like the account number, it is encrypted and then URL-encoded.
                    var content = new StringContent("mOnlineaccountNo= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno))
                                                    + "&mMobileNo= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(savedmobno))
                                                    + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                                                    + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)),
                                                    Encoding.UTF8, "application/x-www-form-urlencoded");
                    var response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // A reply containing "//tempuri" is treated as a failed link and shown
                        // with the errlnk label, without trying to parse it as JSON.
                        if (result.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errlnk"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            JObject parsedData = JObject.Parse(result);
                            if (parsedData.HasValues)
                            {
                                foreach (var jToken in parsedData)
                                {
                                    // Only the AddanewAccountNo array is used. If it is empty, the
                                    // loop runs zero times and no local row is updated.
                                    if (jToken.Key == "AddanewAccountNo")
                                    {
                                        foreach (var item in jToken.Value)
                                        {

                                            var val = App.Decrypt(item["Column1"].ToString());
                                            Loading_activity.IsVisible = true;
                                            lbl_PleaseWait.Text = App.GetLabelByKey("updccdtls");
                                            // Single quotes in accno are doubled so the value
                                            // stays inside the SQL string literal; for example,
                                            // 12'3 becomes '12''3'. A null accno joins as an empty
                                            // string, giving onlineaccountno =''.
                                            var query = "update savedAccountList set searchedfrom = 'L' where onlineaccountno ='" + accno?.Replace("'", "''") + "'";
                                            // The update runs once for each reply row. The
                                            // statement is the same each time, so extra rows only
                                            // repeat it.
                                            savedAccountListDatabase.updateSavedAccountListCustom(query);
                                            Loading_activity.IsVisible = false;

                                        }
                                    }
                                }
                            }
                            else
                            {
                                Loading_activity.IsVisible = false;
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("close"));

                            }
                        }
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect")
                            + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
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
        }

        /// <summary>
        /// Opens the status page for applied connections as the new root page.
        /// </summary>
        void btn_status_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new AppliedConnectionStatusPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Opens the ratings page as the new root page.
        /// </summary>
        void btn_ratings_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new RatingsPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Declining the advance-payment prompt only hides it. No other state changes.
        /// </summary>
        void PopupNoBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            popupadvancepayment.IsVisible = false;
        }

        /// <summary>
        /// Accepting the advance-payment prompt swaps it for the details popup, filled from the
        /// local bill record. This only happens when online.
        /// </summary>
        async void PopupYesBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                popupadvancepayment.IsVisible = false;
                popupadvancepaymentyes.IsVisible = true;

                // Quotes in the account number are doubled, as in the update above, and a null
                // value becomes an empty literal.
                var q = "Select accountno,ConsumerName,address,mobileno from billDetails where accountno='" + onlineaccnoforpayment?.Replace("'", "''") + "' ";
                billDetailslist = billDetailsDatabase.GetBillDetails(q).ToList();
                // Uses the first matching billDetails row. If the account has no local bill
                // record, ElementAt(0) throws.
                lbl_namead.Text = billDetailslist.ElementAt(0).ConsumerName;
                lbl_mobilead.Text = savedmobno;
                lbl_accountnumberad.Text = onlineaccnoforpayment;
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }

        /// <summary>
        /// Proceeds to the payment web view only if checkvalidationadvancepay accepts the amount.
        /// Otherwise its alert has already been shown and the popup stays open.
        /// </summary>
        async void PopupPayBtn_Clicked(System.Object sender, System.EventArgs e)
        {

            if (await checkvalidationadvancepay())
            {
                popupadvancepaymentyes.IsVisible = false;

                // Mode "A" is passed with the amount text as entered. This is the only payment
                // path that sends an amount.
                Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "A", entry_advanceamount.Text))
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
        }

        /// <summary>
        /// Declining to raise a concern goes straight to payment in mode "N" with an empty amount.
        /// The concern popup is hidden first, so it is gone even when the device is offline.
        /// </summary>
        async void PopupconcernNoBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            popupraiseconcern.IsVisible = false;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                popupadvancepayment.IsVisible = false;
                Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", ""))
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }

        /// <summary>
        /// Accepting the concern prompt opens the complaint popup, filled with the name from the
        /// local bill record, the saved mobile number and the account number.
        /// </summary>
        void PopupconcernYesBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            popupraiseconcern.IsVisible = false;
            popupcomplaint.IsVisible = true;
            var q = "Select accountno,ConsumerName,address,mobileno from billDetails where accountno='" + onlineaccnoforpayment?.Replace("'", "''") + "' ";
            billDetailslist = billDetailsDatabase.GetBillDetails(q).ToList();
            // As in the payment popup, a missing billDetails row for the account makes
            // ElementAt(0) throw.
            lbl_name.Text = billDetailslist.ElementAt(0).ConsumerName;
            lbl_mobile.Text = savedmobno;
            lbl_accountnumber.Text = onlineaccnoforpayment;
        }

        /// <summary>
        /// Looks up the bill period for the tapped account in the local table and opens the bill
        /// report for that period and account with Launcher.OpenAsync.
        /// </summary>
        void img_download_Clicked(System.Object sender, System.EventArgs e)
        {
            var accountno = ((ImageButton)sender).CommandParameter.ToString();
            // Unlike the other queries, accountno is not null-checked here. A null
            // CommandParameter has already thrown at ToString above.
            var q = "Select accountno,periodofbillid from billDetails where accountno='" + accountno.Replace("'", "''") + "' ";
            billDetailslist = billDetailsDatabase.GetBillDetails(q).ToList();
            string periodofbillid = billDetailslist.ElementAt(0).periodofbillid;

            // The account number is added to the query string as is, without URL-encoding.
            Launcher.OpenAsync(new Uri("https://waterbills.example/Citizen/Reports/rptWaterBillreport.aspx?&PeriodId="
                + periodofbillid
                + "&OnlineAccountNumber=" + accountno + "&cAccessID=YOUR_ACCESS_ID&cAccessKey=YOUR_ACCESS_KEY"));
        }

        /// <summary>
        /// Submits the complaint and then continues to payment. The period id is read from the
        /// local table before the connectivity check, so a missing bill row throws even when
        /// offline.
        /// </summary>
        async void PopupBtn_raisecomplaint_Clicked(System.Object sender, System.EventArgs e)
        {
            var q = "Select periodofbillid from billDetails where accountno='" + onlineaccnoforpayment?.Replace("'", "''") + "'";
            billDetailslist = billDetailsDatabase.GetBillDetails(q).ToList();
            string periodofbillid = billDetailslist.ElementAt(0).periodofbillid;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // checkvalidation shows its own alert on failure, so nothing else happens here
                // when it returns false.
                if (await checkvalidation())
                {
                    // SaveComplaint reports its own errors and returns no status, so the
                    // navigation below happens whether or not the complaint was stored.
                    await SaveComplaint(periodofbillid);
                    popupcomplaint.IsVisible = false;
                    Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", ""))
                    {
                        BarBackgroundColor = Color.FromHex("#2196f3"),
                        BarTextColor = Color.WhiteSmoke
                    };
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }

        /// <summary>
        /// Posts the complaint text for onlineaccnoforpayment and the given bill period to
        /// savewaterbillcomplaint, then shows any decrypted Column1 message from the reply. It does
        /// not check connectivity; the caller does that first.
        /// </summary>
        private async Task SaveComplaint(string periodofbill)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait")+"\n"+ App.GetLabelByKey("subcomp");
            try
            {
                using var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.Method_Name + "/savewaterbillcomplaint");
                // The complaint text from editor_complaint is encrypted and URL-encoded together
                // with the account, period and access fields.
                var content = new StringContent("&OnlineAccountno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(onlineaccnoforpayment))
                                                + "&periodofbillid=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(periodofbill))
                                                + "&Complaindesp=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(editor_complaint.Text))
                                                + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                                                + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)),
                                                    Encoding.UTF8, "application/x-www-form-urlencoded");
                var response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                if (!response.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect")
                        + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                }
                else
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // As with account linking, a reply containing "//tempuri" is reported as an
                    // error (errcomp) and is not parsed.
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
                            foreach (var jToken in parsed)
                            {
                                // The reply is read under the key postwterbillcomplaint, which
                                // differs from the endpoint name savewaterbillcomplaint.
                                if (jToken.Key == "postwterbillcomplaint")
                                {
                                    // The message is shown only when Column1 appears somewhere in
                                    // the reply. Otherwise the method ends silently after hiding
                                    // the overlay.
                                    if (result.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["postwterbillcomplaint"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
                                    }
                                }
                            }
                        }
                    }

                }
                // Hides the overlay on every path that returns without throwing, including the
                // ones that already hid it.
                Loading_activity.IsVisible = false;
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

        /// <summary>
        /// Checks the advance amount. It shows an alert and returns false for empty text or text
        /// that App.isNumeric rejects, and returns true otherwise.
        /// </summary>
        private async Task<bool> checkvalidationadvancepay()
        {
            try
            {
                // IsNullOrEmpty covers both a null Text, which an untouched Entry can have, and an
                // empty string, so the later length check is never reached with an empty value.
                if (string.IsNullOrEmpty(entry_advanceamount.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("EnterAmount"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (entry_advanceamount.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("EnterAmount"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (!App.isNumeric(entry_advanceamount.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("numeric"), App.GetLabelByKey("Close"));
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
        /// Checks the complaint text in the same way: empty text gives the entrcomp alert, and text
        /// rejected by App.isAlphaNumeric gives an alert built from three labels joined by spaces.
        /// </summary>
        private async Task<bool> checkvalidation()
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
                else if (!App.isAlphaNumeric(editor_complaint.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric")+" "+App.GetLabelByKey("comp")+" "+App.GetLabelByKey("mein"), App.GetLabelByKey("Close"));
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
        /// Cancelling the complaint only hides its popup. The concern prompt is not shown again.
        /// </summary>
        void PopupBtn_cancelcomplaint_Clicked(System.Object sender, System.EventArgs e)
        {
            popupcomplaint.IsVisible = false;
        }

        /// <summary>
        /// Cancelling the amount popup only hides it. The amount already entered is kept.
        /// </summary>
        void PopupPaycancelBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            popupadvancepaymentyes.IsVisible = false;
        }

        /// <summary>
        /// Opens the water leakage report page as the new root page.
        /// </summary>
        void btn_reportleakage_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ReportWaterLeakagePage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Opens the leakage complaint status page as the new root page.
        /// </summary>
        void btn_viewcompstatus_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ViewLeakageComplaintStatusPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
    }
}
