/*
 * Shows the bill history of one water account and lets the user open a payment receipt, pay, or
 * download a bill. When online, the constructor starts ViewWaterBillsHistory. That method posts
 * the encrypted account number to the showwaterbillshistory service and decrypts each returned row
 * into the local billHist table. It then reads the table back with a SQL query that adds colours,
 * button visibility flags and localized captions for the list. Offline, the constructor runs the
 * same kind of query against whatever billHist already holds. Receipts follow the same fetch,
 * store and read pattern through getWaterBillPaymentReceipt and the ViewPaymentReceipt table, then
 * replace the app's main page with the receipt page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaterBillHistoryPage : ContentPage
    {
        /// <summary>
        /// Local store for bill rows; ViewWaterBillsHistory replaces this instance before rewriting
        /// the table from a fresh response.
        /// </summary>
        BillHistDatabase billHistDatabase;
        /// <summary>
        /// Local store for receipt rows, read by the offline receipt path and rewritten by
        /// ViewPaymentReceipt.
        /// </summary>
        ViewPaymentReceiptDatabase viewPaymentReceiptDatabase;
        /// <summary>
        /// Filled only on the offline receipt path, to test whether any cached receipt exists for
        /// the account.
        /// </summary>
        List<ViewPaymentReceipt> viewPaymentReceiptslist;
        string islogin;
        /// <summary>
        /// accno is both shown in lbl_accountno and used as the filter key for every local query
        /// and request on this page; the button handlers later read it back from that label.
        /// </summary>
        public WaterBillHistoryPage(string accno, string haslogin)
        {
            InitializeComponent();
            billHistDatabase = new BillHistDatabase();
            viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
            islogin = haslogin;
            // The payment details popup starts hidden; btn_close_Clicked hides it again.
            this.popup_paymentdetails.IsVisible = false;
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_accountnohead.Text = App.GetLabelByKey("AccountNumber");
            lbl_accountno.Text = accno;
            // When online, the list is filled asynchronously after the constructor returns;
            // otherwise it is filled at once from the local table.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // A constructor cannot await, so the fetch is queued on the main thread, where its
                // updates to the spinner, alerts and list can run.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ViewWaterBillsHistory(accno);
                });
            }
            else
            {
                // Each CASE column turns stored text into display values per row. For example,
                // statusofbill 'Paid(Online-Web-Portal)' with statuscode '1' yields
                // btnviewreceiptvisibility 'true' and btnpaybillvisibility 'false', and
                // statuscolor '#800000'; 'Not Paid' yields '#F30000'. Apostrophes in the account
                // number are doubled, so O'Neil becomes 'O''Neil' inside the literal, and a null
                // account becomes an empty literal.
                string query = "Select onlineaccountno,periodofbill,billperiodid,duedate,billamount,statusofbill,complaintdescription,complaintdate,departmentalresponse, " +
                    "case statusofbill when 'Not Paid' then '#F30000' else '#800000' end statuscolor, " +
                "case  when statusofbill like '%Paid(Online-Web-Portal)%' then 'true' else 'false' end btnviewreceiptvisibility, " +
                    "case  when periodofbill like '%Paid Advance%' then 'false' else 'true' end btnDownloadBillvisibility, " +
                "case when duedate  <> '' then 'true' else 'false' end duedatevisibility, " +
                "case statuscode when '0' then 'true' when '' then 'true' else 'false' end btnpaybillvisibility, " +
                "case ifnull(complaintdescription,'') when ''  then 'false' else 'true' end compdesclabelvisibility, " +
                "'" + App.GetLabelByKey("periodofbill") + "' as periodofbilltext,'" + App.GetLabelByKey("billamount") + "' as billamounttext,'" + App.GetLabelByKey("DueDate") + "' as duedatetext," +
                "'" + App.GetLabelByKey("billstatus") + "' as billstatustext, '" + App.GetLabelByKey("DownloadBill") + "' as DownloadBillText, '" + App.GetLabelByKey("ViewReceipt") + "' as ViewReceiptText " +
                " from billHist WHERE onlineaccountno ='" + (accno ?? "").Replace("'", "''") + "'";
                // The query runs once to test for cached rows and again to produce the list's
                // items.
                if (billHistDatabase.GetBillhist(query).ToList().Any())
                {
                    listView_waterbillhistory.ItemsSource = billHistDatabase.GetBillhist(query).ToList();
                }
                else
                {
                    // With no cached rows, the user is told there is no connection and no record
                    // for the account, and the page then hands off to the home action.
                    DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                    DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcfacc") + accno, App.GetLabelByKey("Close"));
                    // Queued on the main thread, so it runs after the constructor has returned.
                    Device.BeginInvokeOnMainThread(App.sethomeclickonInstantpages);
                }
            }
        }

        /// <summary>
        /// Fetches, decrypts and caches the bill history, then binds the list from the cache. Every
        /// exit path, including each catch, hides the spinner.
        /// </summary>
        private async Task ViewWaterBillsHistory(string accno)
        {
            // The spinner stays visible while the request and the decrypt loop run.
            Loading_activity.IsVisible = true;
            Lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchbills");
            // Connectivity is checked again here because the method runs later than the
            // constructor's own check.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                        client.BaseAddress = new Uri(App.Method_Name + "/showwaterbillshistory");
                        // Each value is encrypted with App.Encrypt and then URL-encoded, so
                        // characters in the encrypted text that have meaning in form data, such as
                        // '+' or '&', reach the server as sent.
                        string postData = "mOnlineaccountNo= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                        HttpContent content = new StringContent(postData, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                        // BaseAddress already holds the full endpoint, so it is also the post
                        // target.
                        HttpResponseMessage result = await client.PostAsync(client.BaseAddress, content);
                    // On a non-success status the alert starts with the status name, for example
                    // "NotFound-" followed by the localized message, and nothing is cached.
                    if (!result.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", result.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                        return;
                    }
                    var res = await result.Content.ReadAsStringAsync();
                    
                    // A body containing "//tempuri" is treated as a no-record reply, and the
                    // method stops before JSON parsing.
                    if (res.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        return;
                    }
                   
                    // A body that is not a JSON object makes JObject.Parse throw, which reaches
                    // the general catch below.
                    var parsed = JObject.Parse(res);
                    if (parsed.HasValues)
                    {
                        foreach (var item in parsed)
                        {
                            // Only the showwaterbillshistory property is handled; any other
                            // top-level properties are ignored.
                            if (item.Key == "showwaterbillshistory")
                            {
                                // If "Column1" appears anywhere in the body, the reply is taken as
                                // a server message. Element 0's Column1 is decrypted and shown,
                                // and the cache and list are left as they were.
                                var rows = item.Value; if (res.Contains("Column1"))
                                {
                                    Loading_activity.IsVisible = false;
                                    await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["showwaterbillshistory"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
                                }
                                else
                                {
                                    // The table is rebuilt by calling DeleteBillhist before any
                                    // insert, so the query below reads what this response stored.
                                    billHistDatabase = new BillHistDatabase();
                                    billHistDatabase.DeleteBillhist();
                                    // One Billhist instance serves every row; each field is
                                    // overwritten before each AddBillhist call.
                                    Billhist billhist = new Billhist();
                                    foreach (var row in rows)
                                    {
                                        // If a row lacks a key, the indexer returns null and
                                        // ToString throws, which lands in the general catch with
                                        // the cache already partly rewritten.
                                        billhist.AccountNo = App.Decrypt(row["AccountNo"].ToString());
                                        billhist.onlineaccountno = App.Decrypt(row["onlineaccountno"].ToString());
                                        billhist.statusofbill = App.Decrypt(row["statusofbill"].ToString());
                                        billhist.duedate = App.Decrypt(row["duedate"].ToString());
                                        billhist.periodofbill = App.Decrypt(row["periodofbill"].ToString());
                                        // Apostrophes are stripped from the decrypted text. For
                                        // example, "'0'" becomes "0", which the
                                        // btnpaybillvisibility CASE then matches as 'true'.
                                        billhist.billperiodid = App.Decrypt(row["billperiodid"].ToString()).Replace("'", "");
                                        billhist.billamount = App.Decrypt(row["billamount"].ToString());
                                        billhist.statuscode = App.Decrypt(row["statuscode"].ToString()).Replace("'", "");
                                        billhist.complaintdescription= App.Decrypt(row["complaintdescription"].ToString());
                                        // The JSON keys complaint_date and departmental_response
                                        // map to properties named without underscores.
                                        billhist.complaintdate= App.Decrypt(row["complaint_date"].ToString());
                                        billhist.departmentalresponse= App.Decrypt(row["departmental_response"].ToString());
                                        billHistDatabase.AddBillhist(billhist);
                                    }
                                    Loading_activity.IsVisible = false;
                                    // Produces the same derived columns as the offline query in
                                    // the constructor, in a different order. A change to one query
                                    // should be mirrored in the other so both paths bind the same
                                    // shape.
                                    string query = "Select onlineaccountno,periodofbill,billperiodid,duedate,billamount,statusofbill, complaintdescription,complaintdate,departmentalresponse," +
                                    "case statusofbill when 'Not Paid' then '#F30000' else '#800000' end statuscolor, " +
                                   "case  when statusofbill like '%Paid(Online-Web-Portal)%' then 'true' else 'false' end btnviewreceiptvisibility, " +
                                    "case  when periodofbill like '%Paid Advance%' then 'false' else 'true' end btnDownloadBillvisibility, " +
                                   "case statuscode when '0' then 'true' when '' then 'true' else 'false' end btnpaybillvisibility " +
                                    ", case ifnull(complaintdescription,'') when ''  then 'false' else 'true' end compdesclabelvisibility " +
                                   ", case when duedate  <> '' then 'true' else 'false' end duedatevisibility, " +
                                    "'" + App.GetLabelByKey("periodofbill") + "' as periodofbilltext,'" + App.GetLabelByKey("billamount") + "' as billamounttext,'" + App.GetLabelByKey("DueDate") + "' as duedatetext," +
                                    "'" + App.GetLabelByKey("billstatus") + "' as billstatustext, '" + App.GetLabelByKey("DownloadBill") + "' as DownloadBillText, '" + App.GetLabelByKey("ViewReceipt") + "' as ViewReceiptText" +
                                    " from billHist where onlineaccountno ='" + (accno ?? "").Replace("'", "''") + "'";
                                    listView_waterbillhistory.ItemsSource = billHistDatabase.GetBillhist(query).ToList();
                                }  
                            }
                        }
                    }
                    // Also reached when the object is empty or lacks the expected key, in which
                    // case the list is left unchanged.
                    Loading_activity.IsVisible = false;
                }
                catch (OperationCanceledException)
                {
                    // HttpClient reports its own timeout, 100 seconds by default, as a
                    // TaskCanceledException, which derives from OperationCanceledException and is
                    // caught here.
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
                catch (Exception e)
                {
                    // Catches anything else, such as a parse error or a missing row field, and
                    // shows the exception message.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                // Offline: no request is made and the list keeps whatever the constructor bound.
                Loading_activity.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }
        /// <summary>
        /// CommandParameter carries the bill period id bound to the tapped row. Online, the receipt
        /// is fetched; offline, the cached receipts are used if any exist for the account.
        /// </summary>
        private async void btn_viewreceipt_Clicked(object sender, EventArgs e)
        {
            string billid = ((Button)sender).CommandParameter.ToString();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await ViewPaymentReceipt(lbl_accountno.Text, billid);
            }
            else
            {
                // The cache is filtered by account number only.
                viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt("Select * from ViewPaymentReceipt where OnlineAccountNumber='" + (lbl_accountno.Text ?? "").Replace("'", "''") + "'").ToList();

                if (viewPaymentReceiptslist.Any())
                {
                    // Replacing MainPage with a new NavigationPage makes the receipt page the
                    // root, so this page is not on its back stack.
                    Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(lbl_accountno.Text))
                    {
                        BarBackgroundColor = Color.FromHex("#2196f3"),
                        BarTextColor = Color.WhiteSmoke
                    };
                }
                // Shown whether or not cached receipts were found. After a switch it appears over
                // the new main page.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }
        private void btn_close_Clicked(object sender, EventArgs e)
        {
            this.popup_paymentdetails.IsVisible = false;
        }
        /// <summary>
        /// Sends the account number and bill id, encrypted and URL-encoded, and on success caches
        /// the receipt rows and opens the receipt page. It does no connectivity check of its own;
        /// btn_viewreceipt_Clicked checks before calling it.
        /// </summary>
        private async Task ViewPaymentReceipt(string accno, string billid)
        {
            Loading_activity.IsVisible = true;
            Lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchpaydtls");
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.Method_Name + "/getWaterBillPaymentReceipt");
                // Four form fields, each encrypted and then URL-encoded, in the same layout as the
                // history request plus mbillperiodid.
                HttpContent content = new StringContent("mOnlineaccountNo= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno)) + "&mbillperiodid= " + System.Web.HttpUtility.UrlEncode(App.Encrypt(billid)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                var result = await client.PostAsync(client.BaseAddress, content);
                if (!result.IsSuccessStatusCode)
                {
                    Loading_activity.IsVisible = false;
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", result.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    return;
                }
                var res = await result.Content.ReadAsStringAsync();
                // Same no-record marker as in the history fetch, checked before parsing.
                if (res.Contains("//tempuri"))
                {
                    Loading_activity.IsVisible = false;
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                    return;
                }
                var parsed = JObject.Parse(res);
                if (parsed.HasValues)
                {
                    foreach (var item in parsed)
                    {
                        if (item.Key == "getWaterBillPaymentReceipt")
                        {
                            var rows = item.Value;
                            // A "Column1" anywhere in the body means a server message. It is
                            // decrypted from element 0 and shown, and the page stays where it is.
                            if (res.Contains("Column1"))
                            {
                                Loading_activity.IsVisible = false;
                                await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["getWaterBillPaymentReceipt"][0]["Column1"].ToString()), "Close");
                            }
                            else
                            {
                                // The receipt table is rebuilt, with DeleteViewPaymentReceipt
                                // called before any insert. A single receipt instance is reused,
                                // and its fields are overwritten for each row.
                                viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
                                   viewPaymentReceiptDatabase.DeleteViewPaymentReceipt();
                                ViewPaymentReceipt receipt = new ViewPaymentReceipt();
                                foreach (var row in rows)
                                {
                                    receipt.OnlineAccountNumber = App.Decrypt(row["OnlineAccountNumber"].ToString());
                                    receipt.ConsumerName = App.Decrypt(row["ConsumerName"].ToString());
                                    receipt.ReceiptNumber = App.Decrypt(row["ReceiptNumber"].ToString());
                                    receipt.totalbillamount = App.Decrypt(row["totalbillamount"].ToString());
                                    receipt.BillPeriod = App.Decrypt(row["BillPeriod"].ToString());
                                    receipt.BankTransaction = App.Decrypt(row["BankTransaction"].ToString());
                                    receipt.DateofPayment = App.Decrypt(row["DateofPayment"].ToString());
                                    receipt.Amountpaid= App.Decrypt(row["Amountpaid"].ToString());
                                    // The bill period id comes from the request argument, not the
                                    // response, so every stored row carries the id the user
                                    // tapped.
                                    receipt.billperiodid = billid;
                                    viewPaymentReceiptDatabase.AddViewPaymentReceipt(receipt);
                                }
                                Loading_activity.IsVisible = false;
                                // Navigation happens only after all rows are stored, since the
                                // receipt page receives just the account number.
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
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
        /// <summary>
        /// Opens the payment web view for the account shown in lbl_accountno as a new root page.
        /// </summary>
        private void btn_pay_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(lbl_accountno.Text,"N",""))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Builds the report address from the tapped row's period id and the account number in
        /// lbl_accountno. Both are appended as they are, and the address is opened in a download
        /// web view that becomes the new root page.
        /// </summary>
        private void btn_downaloadbill_Clicked(object sender, EventArgs e)
        {
            string periodid = ((Button)sender).CommandParameter.ToString();
            string downloadurl = "https://portal.example/Citizen/Reports/rptWaterBillreport.aspx?&PeriodId=" + periodid + "&OnlineAccountNumber=" + lbl_accountno.Text + "&cAccessID=YOUR_ACCESS_ID&cAccessKey=YOUR_ACCESS_KEY";
            Application.Current.MainPage = new NavigationPage(new WebviewDownloadPage(downloadurl))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
    }
}
