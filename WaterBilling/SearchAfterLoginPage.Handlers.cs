/*
 * Handles the search page's input validation and the actions on each saved account: paying,
 * viewing a receipt, opening history, unlinking, downloading a bill, and choosing a division. Most
 * handlers take the account number from the tapped control's CommandParameter and look up that row
 * in the local savedAccountList table. They then either show a popup or replace
 * Application.Current.MainPage with a new NavigationPage. The receipt and link-account paths post
 * encrypted form fields to a service under App.Method_Name, decrypt the JSON reply, and show
 * Loading_activity while they wait. Page fields such as onlineaccnoforpayment, savedAccountLst and
 * divisonid carry state between handlers, so Pay_Tapped has to run before the advance-payment
 * popup buttons.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// Returns true only when the input for the checked search-mode radio button passes its
        /// checks. A failed check shows a localized alert and returns false. If no radio button is
        /// checked, nothing is tested and the method returns true. The account and mobile modes
        /// clear the fields of the other modes before checking. The name mode clears them only on
        /// its short-name error.
        /// </summary>
        async Task<bool> checkvalidation()
        {
            try
            {
                if (rb_onlineaccountno.IsChecked == true)
                {
                    subdivisonid = null;
                    entry_conmobnumber.Text = null;

                    // Only the length is tested, not the characters. Any text of 12 or more
                    // characters passes, e.g. "123456789012".
                    if (string.IsNullOrEmpty(entry_onlineaccountno.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("12digitacc"), App.GetLabelByKey("Close"));
                        return false;
                    }

                    else if (entry_onlineaccountno.Text.Length < 12)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("12digitacc"), App.GetLabelByKey("Close"));
                        return false;
                    }
                }
                else if (rb_mobile.IsChecked == true)
                {
                    subdivisonid = null;
                    entry_conname.Text = null;
                    entry_onlineaccountno.Text = null;

                    if (!string.IsNullOrEmpty(entry_conmobnumber.Text))
                    {
                        if (entry_conmobnumber.Text.Length < 10)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                            return false;
                        }
                        else if (long.Parse(entry_conmobnumber.Text) < 6000000000)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("invalidmob"), App.GetLabelByKey("Close"));
                            return false;
                        }
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
                        return false;
                    }
                }
                else if (rb_consumername.IsChecked == true)
                {
                    if (!string.IsNullOrEmpty(entry_conname.Text))
                    {
                        if (entry_conname.Text.Length < 3)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("minname"), App.GetLabelByKey("Close"));
                            entry_onlineaccountno.Text = null;
                            entry_conmobnumber.Text = null;
                            // Even on this error the subdivision's officeid is recorded from
                            // iPHSubDivisonsList at the picker index. With no selection the index
                            // is -1, ElementAtOrDefault yields null, and subdivisonid becomes
                            // null.
                            subdivisonid = iPHSubDivisonsList?.ElementAtOrDefault(picker_subdivison.SelectedIndex)?.officeid;

                            return false;
                        }
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("minname"), App.GetLabelByKey("Close"));
                        return false;
                    }

                    // A name search also needs a division chosen through the popup and a
                    // subdivision picked. These checks run in order, so only the first missing
                    // item is reported.
                    if (string.IsNullOrEmpty(editor_divname.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectjsvdiv"), App.GetLabelByKey("Close"));
                        return false;
                    }


                    if (picker_subdivison.SelectedIndex == -1)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectjsvsubdiv"), App.GetLabelByKey("Close"));
                        return false;
                    }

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
        /// Chooses the payment popup from the saved billspresentforpayment flag. A value containing
        /// "Y" opens popupraiseconcern, and anything else opens popupadvancepayment. The account is
        /// kept in onlineaccnoforpayment for the popup buttons that follow.
        /// </summary>
        void Pay_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The cast assumes an ImageButton. If it throws, or any later step in this block
                // throws, the catch repeats the same steps with the sender cast to Button.
                var accountno = ((ImageButton)sender).CommandParameter.ToString();
                // Single quotes in the account number are doubled so the value stays inside the
                // quoted SQL literal.
                string sc = "Select billspresentforpayment from savedAccountList where onlineaccountno='" + accountno.Replace("'", "''") + "'";
                savedAccountLst = savedAccountListDatabase.GetSavedAccountList(sc).ToList();
                // ElementAt(0) throws when no saved row matches the account.
                var billspayment = savedAccountLst.ElementAt(0).billspresentforpayment;
                onlineaccnoforpayment = accountno;
                if (billspayment.Contains("Y"))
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
                var accountno = ((Button)sender).CommandParameter.ToString();
                string sc = "Select billspresentforpayment from savedAccountList where onlineaccountno='" + accountno.Replace("'", "''") + "'";
                savedAccountLst = savedAccountListDatabase.GetSavedAccountList(sc).ToList();
                var billspayment = savedAccountLst.ElementAt(0).billspresentforpayment;
                onlineaccnoforpayment = accountno;
                if (billspayment.Contains("Y"))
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
        /// Moves from the advance-payment question to the amount form. The consumer name comes from
        /// the saved row for onlineaccnoforpayment. The mobile number comes from savedmobno, not
        /// from the row's mobileno column.
        /// </summary>
        private void PopupYesBtn_Clicked(object sender, EventArgs e)
        {
            popupadvancepayment.IsVisible = false;
            popupadvancepaymentyes.IsVisible = true;
            string sc = "Select onlineaccountno,ConsumerName,address,mobileno from savedAccountList where onlineaccountno='" + onlineaccnoforpayment?.Replace("'", "''") + "' ";
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList(sc).ToList();
            lbl_namead.Text = savedAccountLst.ElementAt(0).ConsumerName;
            lbl_mobilead.Text = savedmobno;
            lbl_accountnumberad.Text = onlineaccnoforpayment;
        }
        /// <summary>
        /// Declining only hides the question. onlineaccnoforpayment keeps its value until the next
        /// Pay_Tapped.
        /// </summary>
        private void PopupNoBtn_Clicked(object sender, EventArgs e)
        {
            popupadvancepayment.IsVisible = false;
        }

        /// <summary>
        /// Once the amount passes validation, the whole main page is replaced by
        /// PaymentWebviewPage. It receives the account, the mode "A" and the typed amount text as
        /// entered.
        /// </summary>
        private async void PopupPayBtn_Clicked(object sender, EventArgs e)
        {
            if (await checkvalidationadvancepay())
            {
                popupadvancepaymentyes.IsVisible = false;
                Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment,"A",entry_advanceamount.Text))
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }

        }
        /// <summary>
        /// Rejects an empty amount and any text that App.isNumeric does not accept. An exception
        /// raised during the checks is shown and also counts as a failure.
        /// </summary>
        async Task<bool> checkvalidationadvancepay()
        {
            try
            {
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
        /// Reads the saved bill period id for the account. When online, it fetches the receipt from
        /// the server through ViewPaymentReceipt. When offline, it falls back on rows already
        /// cached in the ViewPaymentReceipt table.
        /// </summary>
        async void ViewReceipt_Tapped(object sender, EventArgs e)
        {
            var accountno = ((ImageButton)sender).CommandParameter.ToString();
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select periodofbillid from savedAccountList where onlineaccountno='" + accountno.Replace("'", "''") + "'").ToList();
            var periodid = savedAccountLst.ElementAt(0).periodofbillid;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await ViewPaymentReceipt(accountno, periodid);
            }
            else
            {
                viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt("Select * from ViewPaymentReceipt where OnlineAccountNumber='" + accountno.Replace("'", "''") + "'").ToList();
                // With cached rows, the main page switches to the receipt page. The no-internet
                // alert below is shown in both cases. The second alert, which names the account,
                // appears only when nothing is cached.
                if (viewPaymentReceiptslist.Any())
                {

                    Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(accountno))
                    {
                        BarBackgroundColor = Color.FromHex("#2196f3"),
                        BarTextColor = Color.WhiteSmoke
                    };
                }

                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                if (!viewPaymentReceiptslist.Any())
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcfacc")+ accountno, App.GetLabelByKey("close"));
            }

        }

        /// <summary>
        /// Posts the account number, the bill period id, and the app's access id and key as form
        /// fields. Each value is passed through App.Encrypt and then URL-encoded, so any '+', '/'
        /// or '=' in the encrypted text is escaped. The reply is either a message row or a list of
        /// receipts.
        /// </summary>
        async Task ViewPaymentReceipt(string accno, string billid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchpaydtls");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var httpClient = new System.Net.Http.HttpClient();
                    // BaseAddress holds the full endpoint and is also passed as the target of
                    // PostAsync.
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getWaterBillPaymentReceipt");
                    var postData = "mOnlineaccountNo=" + HttpUtility.UrlEncode(App.Encrypt (accno)) + "&mbillperiodid=" + HttpUtility.UrlEncode(App.Encrypt(billid)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));

                    var stringcontent = new System.Net.Http.StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                    System.Net.Http.HttpResponseMessage httpresponse = await httpClient.PostAsync(httpClient.BaseAddress, stringcontent);
                    if (httpresponse.IsSuccessStatusCode)
                    {
                        var responseContent = await httpresponse.Content.ReadAsStringAsync();
                        JObject json = JObject.Parse(responseContent);

                        if (json.HasValues)
                        {
                            foreach (var pair in json)
                            {
                                if (pair.Key == "getWaterBillPaymentReceipt")
                                {
                                    var jarr = pair.Value;
                                    // A reply that contains "Column1" anywhere is treated as a
                                    // message. The first element's Column1 is decrypted and shown
                                    // instead of receipts.
                                    if (responseContent.Contains("Column1"))
                                    {
                                        Loading_activity.IsVisible = false;
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(json["getWaterBillPaymentReceipt"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
                                    }
                                    else
                                    {
                                        // The cached receipts are deleted before the new ones are
                                        // added, so the table holds only the rows from this fetch.
                                        viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
                                        viewPaymentReceiptDatabase.DeleteViewPaymentReceipt();
                                        // One object is filled afresh for every array element and
                                        // passed to AddViewPaymentReceipt. Each field is decrypted
                                        // from the reply, except billperiodid, which comes from
                                        // the argument.
                                        var viewreceipt = new ViewPaymentReceipt();
                                        foreach (var val in jarr)
                                        {
                                            viewreceipt.OnlineAccountNumber = App.Decrypt(val["OnlineAccountNumber"].ToString());
                                            viewreceipt.ConsumerName = App.Decrypt(val["ConsumerName"].ToString());
                                            viewreceipt.ReceiptNumber = App.Decrypt(val["ReceiptNumber"].ToString());
                                            viewreceipt.totalbillamount = App.Decrypt(val["totalbillamount"].ToString());
                                            viewreceipt.BillPeriod = App.Decrypt(val["BillPeriod"].ToString());
                                            viewreceipt.BankTransaction = App.Decrypt(val["BankTransaction"].ToString());
                                            viewreceipt.DateofPayment = App.Decrypt(val["DateofPayment"].ToString());
                                            viewreceipt.Amountpaid = App.Decrypt(val["Amountpaid"].ToString());
                                            viewreceipt.billperiodid = billid;
                                            viewPaymentReceiptDatabase.AddViewPaymentReceipt(viewreceipt);


                                            // Hiding the loader and navigating both happen inside
                                            // the loop, so they run once per receipt element. With
                                            // an empty array, neither happens.
                                            Loading_activity.IsVisible = false;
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
                    }
                    else if (!httpresponse.IsSuccessStatusCode)
                    {
                        // The status code's name is put in front of the localized message, e.g.
                        // "NotFound-" followed by the unreachable and try-again texts.
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{httpresponse.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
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
                catch (SocketException)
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
        /// Opens the bill history page for the tapped account, passing the flag "N".
        /// </summary>
        void History_Tapped(object sender, EventArgs e)
        {
            var accountno = ((ImageButton)sender).CommandParameter.ToString();

            Application.Current.MainPage = new NavigationPage(new WaterBillHistoryPage(accountno,"N"))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }


        /// <summary>
        /// Asks for confirmation with the account number placed inside the localized text. On yes,
        /// it deletes the saved account and rebuilds the list from the remaining rows.
        /// </summary>
        async void Delete_Tapped(object sender, EventArgs e)
        {
            var accountno = ((ImageButton)sender).CommandParameter.ToString();

            if (await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("delacc") + accountno + App.GetLabelByKey("frmdev"), App.GetLabelByKey("yes"), App.GetLabelByKey("no")))
            {
                savedAccountListDatabase.DeleteSavedAccountListCustom(accountno);
                savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();

                if (savedAccountLst.Any())
                {
                    // The query builds every display value in SQL. When App.Language is 0 it picks
                    // billduemessage, otherwise billduemessagehi. Localized captions are spliced
                    // in as quoted literals. Each 'Y' flag becomes a 'true'/'false' string, a
                    // green or grey image name, and a colour. For example, billspresentforpayment
                    // 'Y' gives payimagevisibility 'true', ic_rupeelargegreen.png and #008000. Any
                    // other value gives 'false', the grey image and #a9a9a9.
                    string sc = "Select distinct onlineaccountno,ConsumerName,address, periodofbillid,"
                        + String.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,",App.Language)
                        + "'"+ App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,"
                        + "case ifnull(billduemessage,'') when '' "
                        + " then 'false' else 'true' end duemessagevisibility, "
                        + "case billspresentforpayment when 'Y' then 'true' else 'false' end payimagevisibility , "
                        + "case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , "
                        + "case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, "
                        + "case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegrey.png' end payimage , "
                        + "case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , "
                        + "case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, "
                        + "case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end paytextcolor, "
                        + "case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , "
                        + "case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, "
                        + "case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , "
                        + "case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , "
                        + "case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor"
                        + " from savedAccountList order by onlineaccountno asc";

                    // The list is filled only from this computed query; the full-row query above
                    // is used just to decide whether any account remains.
                    listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(sc).ToList();
                    stack_saved.IsVisible = true;
                }
                else
                {
                    // With no saved accounts left, the whole saved-accounts section is hidden.
                    stack_saved.IsVisible = false;
                }
            }

        }

        /// <summary>
        /// Asks the server to link accno to savedmobno, sending both encrypted and URL-encoded
        /// along with the access id and key. On success it refreshes the consumer details through
        /// App.GetDetailsByMobileNo.
        /// </summary>
        async Task AddanewAccountNo(string accno)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text =App.GetLabelByKey("lnkacc");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using var httpClient = new System.Net.Http.HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/AddanewAccountNo");
                    var postData = "mOnlineaccountNo=" + HttpUtility.UrlEncode(App.Encrypt(accno)) + "&mMobileNo=" + HttpUtility.UrlEncode(App.Encrypt(savedmobno)) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                    var stringcontent = new System.Net.Http.StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                    System.Net.Http.HttpResponseMessage httpresponse = await httpClient.PostAsync(httpClient.BaseAddress, stringcontent);
                    if (httpresponse.IsSuccessStatusCode)
                    {
                        var responseContent = await httpresponse.Content.ReadAsStringAsync();

                        // A reply containing "//tempuri" is reported as a link error and is not
                        // parsed as JSON.
                        if (responseContent.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errlnk"), App.GetLabelByKey("Close"));

                        }
                        else
                        {
                            JObject json = JObject.Parse(responseContent);

                            if (json.HasValues)
                            {
                                foreach (var pair in json)
                                {
                                    if (pair.Key == "AddanewAccountNo")
                                    {
                                        foreach (var item in pair.Value)
                                        {
                                            // Each element's decrypted Column1 must equal
                                            // "Successfully Added" exactly. Any other text is
                                            // shown to the user as an alert.
                                            if (App.Decrypt(item["Column1"].ToString()).Equals("Successfully Added"))
                                            {
                                                Loading_activity.IsVisible = false;
                                                Loading_activity.IsVisible = true;
                                                lbl_PleaseWait.Text = App.GetLabelByKey("updccdtls");
                                                // The refresh runs with the wait label set to the
                                                // localized update text. Loading_activity is shown
                                                // only while the refresh is awaited.
                                                await App.GetDetailsByMobileNo(savedmobno);
                                                Loading_activity.IsVisible = false;
                                            }
                                            else
                                            {
                                                Loading_activity.IsVisible = false;
                                                await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(item["Column1"].ToString()), App.GetLabelByKey("Close"));
                                            }
                                        }



                                    }

                                }
                            }

                        }



                    }
                    else if (!httpresponse.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{httpresponse.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }

                }
                catch (TimeoutException)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));

                    Loading_activity.IsVisible = false;
                }
                catch (SocketException)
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
        /// Handles a division picked from the popup. It reloads the sorted division list, stores
        /// the tapped division's name in editor_divname and its officeid in divisonid, and closes
        /// the popup. When online it then loads that division's subdivisions; offline it only shows
        /// an alert.
        /// </summary>
        private async void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
            var division = e.Item as IPHDivison;

            editor_divname.Text = division.officename;
            divisonid = division.officeid;
            popupdivison.IsVisible = false;
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await GetIPHSubDivisons(divisonid);
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }

        }
        /// <summary>
        /// The editor works as a trigger rather than a text field. Focus is dropped at once, so no
        /// keyboard stays open, and the division popup opens with iPHDivisonslist. A previous
        /// selection is cleared first, so checkvalidation rejects a name search until another
        /// division is tapped.
        /// </summary>
        private void editor_divname_Focused(object sender, FocusEventArgs e)
        {
            editor_divname.Unfocus();
            if (string.IsNullOrEmpty(editor_divname.Text))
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
        /// Closes the current-record popup and rebuilds the main page as the tabbed dashboard, with
        /// App.CurrentTabpageIndex set to 1 beforehand.
        /// </summary>
        void popuprecordCancelbutton_Clicked(object sender, EventArgs e)
        {
            popupcurrentrecord.IsVisible = false;
            App.CurrentTabpageIndex = 1;
            Application.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage()))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
            return;
        }

        /// <summary>
        /// Non-empty search text filters divisions through a parameterized LIKE with the text
        /// wrapped in '%'. For example, "ham" matches any officename containing "ham". Empty text
        /// reloads the full list sorted by name into iPHDivisonslist.
        /// </summary>
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            {
                if (!string.IsNullOrEmpty(SearchBar_divison.Text))
                {

                    DetailedList.ItemsSource = DivisonDatabase.GetIPHDivisonCustom("Select * from IPHDivison where  officename !='' and  officename like ?", new string[] { ("%" + SearchBar_divison.Text + "%") });
                }
                else
                {
                    iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
                    DetailedList.ItemsSource = iPHDivisonslist;
                }
            }
        }

        /// <summary>
        /// Reads the account's saved periodofbillid and builds a report address from the period id
        /// and the account number. It then opens that address in WebviewDownloadPage. As in the
        /// other handlers, ElementAt(0) throws when the account has no saved row.
        /// </summary>
        void img_download_Clicked(object sender, EventArgs e)
        {
            string accountnumber = ((ImageButton)sender).CommandParameter.ToString();
            string sc = "Select onlineaccountno,periodofbillid from savedAccountList where onlineaccountno='" + accountnumber.Replace("'", "''") + "' ";
            savedAccountLst = savedAccountListDatabase.GetSavedAccountList(sc).ToList();
            var periodid = savedAccountLst.ElementAt(0).periodofbillid;
            string url = "https://waterbills.example/Citizen/Reports/rptWaterBillreport.aspx?&PeriodId=" + periodid + "&OnlineAccountNumber=" + accountnumber + "&cAccessID=YOUR_ACCESS_ID&cAccessKey=YOUR_ACCESS_KEY";
            Application.Current.MainPage = new NavigationPage(new WebviewDownloadPage(url))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
    }
}
