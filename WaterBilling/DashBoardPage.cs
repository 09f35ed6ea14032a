/*
 * Shows the signed-in mobile number's water-billing accounts as a list read from the local
 * billDetails table, and handles the per-row actions. The constructor localizes every label, reads
 * the stored mobile number, fills the list at once from local data and, when online, queues a
 * server refresh that later rebinds the list. Row buttons pass their account number through
 * CommandParameter. Delete posts an encrypted delink request and rebuilds the page on success; Pay
 * opens one of two popups; Receipt opens receipts online or from the local cache.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoardPage : ContentPage
    {
        /// <summary>
        /// Rows from the UserMaster table; the constructor reads the mobile number from its first
        /// entry.
        /// </summary>
        List<UserMaster> userMastersList = new List<UserMaster>();
        /// <summary>
        /// Shared by the constructor and every row handler, each of which overwrites it with its
        /// own query result, so it holds only whatever was loaded last.
        /// </summary>
        List<BillDetails> billDetailslist;
        List<ViewPaymentReceipt> viewPaymentReceiptslist;
        List<SavedAccountList> savedAccountLst;
        private UserMasterDatabase userMasterDatabase = new UserMasterDatabase();
        private BillDetailsDatabase billDetailsDatabase = new BillDetailsDatabase();
        private ViewPaymentReceiptDatabase viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
        private SavedAccountListDatabase savedAccountListDatabase = new SavedAccountListDatabase();
        /// <summary>
        /// Set by Pay_Tapped to the tapped account so the payment and concern popups know which
        /// account they act on.
        /// </summary>
        string onlineaccnoforpayment;
        /// <summary>
        /// Toggled on every ViewCell_Appearing call to alternate row shading.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// Mobile number of the first UserMaster row; used in labels and in server requests.
        /// </summary>
        string savedmobno;

        public DashBoardPage()
        {
            InitializeComponent();
            title_dashboard.Title = App.GetLabelByKey("dashboard");
            lbl_existingaccount.Text = App.GetLabelByKey("existingacc");
            btn_apply.Text = App.GetLabelByKey("applynewconn");
            btn_status.Text = App.GetLabelByKey("vwconnstatus");
            btn_ratings.Text = App.GetLabelByKey("Feedback");
            btn_reportleakage.Text = App.GetLabelByKey("rptleakage");
            btn_viewcompstatus.Text = App.GetLabelByKey("compstsleakage");
            lbl_billgenerated.Text = App.GetLabelByKey("billgenerated");
            PopupYesBtn.Text = App.GetLabelByKey("yes");
            PopupNoBtn.Text = App.GetLabelByKey("no");

            lbl_advpay.Text = App.GetLabelByKey("advpay");
            lbl_nameadkey.Text = App.GetLabelByKey("Name");
            lbl_mobileadkey.Text = App.GetLabelByKey("mobile");
            lbl_accountnumberadkey.Text = App.GetLabelByKey("onlineaccountno");
            lbl_advanceamountkey.Text = App.GetLabelByKey("EnterAmount");
            entry_advanceamount.Placeholder= App.GetLabelByKey("EnterAmount");
            entry_advanceamount.Focus();
            PopupPaycancelBtn.Text = App.GetLabelByKey("cancel");
            PopupPayBtn.Text = App.GetLabelByKey("pay");

            PopupconcernNoBtn.Text = App.GetLabelByKey("no");
            PopupconcernYesBtn.Text = App.GetLabelByKey("yes");
            lbl_raiseconcern.Text = App.GetLabelByKey("raiseconcern");
            lbl_raiseconcern1.Text = App.GetLabelByKey("raiseconcern1");

            lbl_complant.Text = App.GetLabelByKey("comp");
            lbl_namekey.Text = App.GetLabelByKey("Name");
            lbl_mobilekey.Text = App.GetLabelByKey("mobile");
            lbl_accountnumberkey.Text = App.GetLabelByKey("onlineaccountno");
            lbl_entercompkey.Text = App.GetLabelByKey("comp250");
            editor_complaint.Placeholder= App.GetLabelByKey("comp250");
            editor_complaint.Focus();
            PopupBtn_cancelcomplaint.Text = App.GetLabelByKey("cancel");
            PopupBtn_raisecomplaint.Text = App.GetLabelByKey("pay");

            // ElementAt(0) on the next line throws ArgumentOutOfRangeException if this table is
            // empty, so the page needs at least one stored user.
            userMastersList = userMasterDatabase.GetUserMaster("Select * from UserMaster").ToList();
            savedAccountListDatabase = new SavedAccountListDatabase();
            savedmobno = userMastersList.ElementAt(0).MobileNo.ToString();

            var current = Connectivity.NetworkAccess;
            // Besides the account columns, the SQL computes display values so each row can bind
            // directly: visibility flags, image file names and colors. For example,
            // receiptavailable 'Y' gives ic_receiptgreen.png with #008000, and any other value
            // gives ic_receiptgrey.png with #a9a9a9. Localized labels are embedded as SQL string
            // literals, with each single quote doubled so a label such as O'Neil becomes
            // 'O''Neil'. App.Language is inserted unquoted, and 0 selects billduemessage over
            // billduemessagehi.
            string query = "Select distinct accountno,ConsumerName,address, subdivname,mobileno,Billamount, (case when "+ App.Language + "=0 then billduemessage else billduemessagehi end)billduemessage, '"+App.GetLabelByKey("pay")?.Replace("'", "''")+"' as paytext,'" + App.GetLabelByKey("bill")?.Replace("'", "''") + "' as billtext,'" + App.GetLabelByKey("receipt")?.Replace("'", "''") + "' as receipttext,'" + App.GetLabelByKey("History")?.Replace("'", "''") + "' as historytext,'"+App.GetLabelByKey("Clear")?.Replace("'", "''")+"' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case WhetherLinkedtomobileapp when 'N' then 'false' else 'true' end delinkimagevisibility,  case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from billDetails order by accountno ASC";
            if (current == NetworkAccess.Internet)
            {
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait");

                // The lambda is only queued here, so the constructor goes on to bind the local
                // rows below first. The lambda rebinds the list after its network calls finish.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Only saved accounts marked searchedfrom='I' are sent again, one at a time,
                    // each awaited before the next, with the loading overlay shown around each
                    // call.
                    savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where searchedfrom='I'").ToList();
                    if (savedAccountLst.Any())
                    {
                        for (int i = 0; i < savedAccountLst.Count(); i++)
                        {
                            string onlineno = savedAccountLst.ElementAt(i).onlineaccountno;
                            Loading_activity.IsVisible = true;
                            await AddanewAccountNo(onlineno);
                            Loading_activity.IsVisible = false;

                        }
                    }
                    Loading_activity.IsVisible = true;
                    // Refreshes data for the mobile number. The same query is then run again so
                    // the list shows the refreshed table.
                    await App.GetDetailsByMobileNo(savedmobno);
                    Loading_activity.IsVisible = false;
                    billDetailslist = billDetailsDatabase.GetBillDetails(query).ToList();
                    if (billDetailslist.Any())
                    {
                        listView_accountdetails.ItemsSource = billDetailslist;
                        // The header shows the label with the mobile number appended, or the
                        // "noacc" label when no rows exist.
                        lbl_existingaccount.Text = App.GetLabelByKey("existingacc") + savedmobno;
                    }
                    else
                    {
                        lbl_existingaccount.Text = App.GetLabelByKey("noacc") + savedmobno;
                    }
                });


                // Runs before the queued refresh, so the list first shows whatever was cached
                // locally.
                billDetailslist = billDetailsDatabase.GetBillDetails(query).ToList();
                if (billDetailslist.Any())
                {
                    listView_accountdetails.ItemsSource = billDetailslist;
                    lbl_existingaccount.Text = App.GetLabelByKey("existingacc") + savedmobno;
                }
                else
                {
                    lbl_existingaccount.Text = App.GetLabelByKey("noacc") + savedmobno;
                }
            }
            else
            {
                // Offline path: only cached local rows are shown.
                billDetailslist = billDetailsDatabase.GetBillDetails(query).ToList();
                if (billDetailslist.Any())
                {
                    listView_accountdetails.ItemsSource = billDetailslist;
                    lbl_existingaccount.Text = App.GetLabelByKey("existingacc") + savedmobno;
                }
                else
                {
                    lbl_existingaccount.Text = App.GetLabelByKey("noacc") + savedmobno;
                }

            }           
                App.update();
            
        }

        /// <summary>
        /// Alternates row backgrounds between #FCF2F0 and #FFFFFF. A cell is painted only while its
        /// background is still the default, so a reused cell keeps its first color. The flag still
        /// flips when a cell is skipped, so shading follows the order cells appear in, not item
        /// position. For example, the first call sees false and paints #FCF2F0, and the second sees
        /// true and paints #FFFFFF.
        /// </summary>
        private void ViewCell_Appearing(object sender, System.EventArgs e)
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

        void listView_accountdetails_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            string onlineaccountnumber = (e.Item as BillDetails).accountno.ToString();
        }

        private async void Delete_Tapped(object sender, EventArgs e)
        {
            // The row's account number comes from the button's CommandParameter. Deletion runs
            // only if the user answers yes.
            string accountno = ((ImageButton)sender).CommandParameter.ToString();
            if (await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("delacc") + " " + accountno + App.GetLabelByKey("frmdev"), App.GetLabelByKey("yes"), App.GetLabelByKey("no")))
            {
                await Deleteaccountno(accountno);
            }
        }

        /// <summary>
        /// Delinks an account from the mobile number on the server. Every outcome, whether success,
        /// server message, HTTP error, exception or no network, ends by hiding the loading overlay.
        /// </summary>
        private async Task Deleteaccountno(string accno)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("DelinkingAccount");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/deleteanOnlineaccountNo");
                    // Each value is encrypted with App.Encrypt and then URL-encoded, because
                    // encrypted text can contain characters such as '+' or '=' that form encoding
                    // would otherwise change.
                    string postData = "mOnlineaccountNo= " + HttpUtility.UrlEncode(App.Encrypt(accno)) + "&mMobileNo= " + HttpUtility.UrlEncode(App.Encrypt(savedmobno)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                    HttpContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await client.PostAsync(client.BaseAddress, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string messageout = "";
                        // The reply is expected to be a JSON object whose
                        // "deleteanOnlineaccountNo" property is an array of objects. Each item's
                        // encrypted Column1 holds a status message.
                        JObject json = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if (json.HasValues)
                        {
                            foreach (var pair in json)
                            {
                                if (pair.Key == "deleteanOnlineaccountNo")
                                {
                                    foreach (var k in pair.Value)
                                    {
                                        messageout = App.Decrypt(k["Column1"].ToString());
                                        // Success is detected by substring match on the decrypted
                                        // message. Any other text is shown to the user as-is.
                                        if (messageout.Contains("Deleted Successfully"))
                                        {
                                            Loading_activity.IsVisible = false;
                                            // The local row is removed only if it exists, so an
                                            // account already absent locally still counts as
                                            // delinked.
                                            billDetailslist = billDetailsDatabase.GetBillDetails("Select accountno from billDetails where accountno='" + accno?.Replace("'", "''") + "'").ToList();
                                            if (billDetailslist.Any())
                                                billDetailsDatabase.customDeleteBillDetails(accno);
                                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("deletesuccess"), App.GetLabelByKey("Close"));
                                            Loading_activity.IsVisible = true;
                                            lbl_PleaseWait.Text = App.GetLabelByKey("updccdtls");
                                            // After the refresh, MainPage is replaced by a new
                                            // navigation stack with a fresh DashBoardPage, whose
                                            // constructor reloads the list from the updated table.
                                            await App.GetDetailsByMobileNo(savedmobno);
                                            Loading_activity.IsVisible = false;
                                            Application.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage())) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
                                        }
                                        else
                                        {
                                            Loading_activity.IsVisible = false;
                                            await DisplayAlert(App.GetLabelByKey("appname"), messageout, App.GetLabelByKey("Close"));
                                        }

                                    }
                                }
                            }
                        }

                        Loading_activity.IsVisible = false;
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // Non-success HTTP replies show the status code, for example "NotFound-"
                        // followed by the "unconnect" and "tryagain" labels.
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }


                }
                catch (OperationCanceledException ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (SocketException ex)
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
        /// Chooses the popup for the tapped account. If billspresentforpayment contains "Y", the
        /// raise-concern popup opens; otherwise the advance-payment popup opens. Either way the
        /// account number is kept in onlineaccnoforpayment.
        /// </summary>
        private void Pay_Tapped(object sender, EventArgs e)
        {
            try
            {
                string accnumber = ((ImageButton)sender).CommandParameter.ToString();
                string query = "Select billspresentforpayment from billDetails where accountno='" + accnumber?.Replace("'", "''") + "'";
                billDetailslist = billDetailsDatabase.GetBillDetails(query).ToList();
                // ElementAt(0) throws if the account has no local row.
                string recbills = billDetailslist.ElementAt(0).billspresentforpayment;
                onlineaccnoforpayment = accnumber;
                if (recbills.Contains("Y"))
                {
                    popupraiseconcern.IsVisible = true;
                }
                else
                {
                    popupadvancepayment.IsVisible = true;
                }
            }
            catch
            {
                // Reached when the try block throws, for example when the sender is not an
                // ImageButton; the same lookup is repeated with the sender cast to Button.
                string accnumber = ((Button)sender).CommandParameter.ToString();
                string query = "Select billspresentforpayment from billDetails where accountno='" + accnumber?.Replace("'", "''") + "'";
                billDetailslist = billDetailsDatabase.GetBillDetails(query).ToList();
                string recbills = billDetailslist.ElementAt(0).billspresentforpayment;
                onlineaccnoforpayment = accnumber;
                // Contains rather than equality, so any value holding a "Y" picks the concern
                // popup.
                if (recbills.Contains("Y"))
                {
                    popupraiseconcern.IsVisible = true;
                }
                else
                {
                    popupadvancepayment.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Opens receipts for the tapped account. The bill period id is read from the local table
        /// before the network check, and ElementAt(0) throws if the account has no row.
        /// </summary>
        private async void ViewReceipt_Tapped(object sender, EventArgs e)
        {
            string accountno = ((ImageButton)sender).CommandParameter.ToString();
            billDetailslist = billDetailsDatabase.GetBillDetails("Select periodofbillid from BillDetails where accountno='" + accountno?.Replace("'", "''") + "'").ToList();
            string periodofbillid = billDetailslist.ElementAt(0).periodofbillid;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Online, the account and its period id go to ViewPaymentReceipt.
                await this.ViewPaymentReceipt(accountno, periodofbillid);
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                // Offline, after the no-internet alert, falls back to receipts cached locally for
                // this account.
                viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt("Select * from ViewPaymentReceipt where OnlineAccountNumber='" + accountno?.Replace("'", "''") + "'").ToList();
                if (viewPaymentReceiptslist.Any())
                {
                    // Replaces the whole navigation stack with the receipt page for this account.
                    Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(accountno)) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
                }
                else
                {
                    // Without cached receipts, the "norcfacc" label is shown with the account
                    // number appended.
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcfacc") + accountno, App.GetLabelByKey("Close"));
                }
            }
        }
        
    }
}
