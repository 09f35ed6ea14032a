/*
 * Lets the user search locally stored searched-bill accounts, tick some of them, and save the
 * ticked ones into the saved account list. The list shows text built by loadlist. Taps edit a
 * shared string of quoted account numbers (acoountnotaped), which loadlist and the save handler
 * both paste into SQL IN clauses. Saving inserts or updates each selected row. When islogin is
 * "Y", it also links each account on the server through AddanewAccountNo and then opens the
 * dashboard or the instant pay page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchedAccountDetailList : ContentPage
	{
        /// <summary>
        /// Flips on every ViewCell_Appearing call, so cells get alternating colours in the order
        /// they appear.
        /// </summary>
        bool isRowEven;
        SearchedBillDetailsDatabase searchedBillDetailsDatabase;
        List<SearchedBillDetails> searchedBillDetailslist;
        List<SearchedBillDetails> itemsource;
        string query;
        string islogin;
        /// <summary>
        /// acoountnotaped holds the tapped account numbers as quoted SQL literals, such as 'A1',
        /// 'B2'. It stays null until the first tap. savedmobno is the mobile number from the first
        /// user master row.
        /// </summary>
        string acoountnotaped, savedmobno;
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;
        SavedAccountListDatabase savedAccountListDatabase;
        List<SavedAccountList> savedAccountLists;

        public SearchedAccountDetailList(string haslogin)
		{
			InitializeComponent ();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            searchbar_accdetails.Placeholder = App.GetLabelByKey("search");
            btn_saveselection.Text = App.GetLabelByKey("savesel");
            searchedBillDetailsDatabase = new SearchedBillDetailsDatabase();
            savedAccountListDatabase = new SavedAccountListDatabase();
            islogin = haslogin;
            userMasterDatabase = new UserMasterDatabase();
            // Whether any user master row exists later decides the searchedfrom flag when saving.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();
            if (userMasterslist.Any())
            {
                savedmobno = userMasterslist.ElementAt(0).MobileNo.ToString();
            }
            // This query's result is only tested for being non-empty, which decides whether the
            // list is shown at all.
            string query = "Select onlineaccountno , ConsumerName,address,  '" + App.GetLabelByKey("onlineaccountno") + "' as onlineaccnotext,'" + App.GetLabelByKey("Name") + "' as nametext,'" + App.GetLabelByKey("address") + "' as addresstext  from SearchedBillDetails";
            searchedBillDetailslist = searchedBillDetailsDatabase.GetSearchedBillDetails(query).ToList();
            if (searchedBillDetailslist.Any())
            {
                searchbar_accdetails.Placeholder = App.GetLabelByKey("search");
                listView_accountdetails.IsVisible = true;
                // With a null search text the LIKE patterns become '%%', so every row is listed at
                // first.
                listView_accountdetails.ItemsSource = loadlist(null, acoountnotaped);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null stays null,
        /// and concatenating null adds nothing.
        /// </summary>
        static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds and runs the search query, sets the record-count label, and returns the rows so
        /// the caller can use them as the list's items.
        /// </summary>
        public List<SearchedBillDetails> loadlist(string searched_text, string acountnoforyesno)
        {
            string safe_text = SqlEscape(searched_text);
            // Each of the three columns is matched by substring. For example, searching 12 gives
            // onlineaccountno like '%12%' or ConsumerName like '%12%' or address like '%12%'.
            string onlineaccnosubquery = "onlineaccountno like '%" + safe_text + "%' or ConsumerName like '%" + safe_text + "%' or address like '%" + safe_text + "%'";
            // The yesno column is 'True' for rows whose account number is in the selected list.
            // acountnoforyesno is inserted as-is, so it must already be a comma-separated list of
            // quoted literals. The localized captions come back as constant columns on every row.
            query = "Select onlineaccountno , ConsumerName,address, (case  when onlineaccountno  in (" + acountnoforyesno + ") then 'True' else  'False' END)yesno,  '" + App.GetLabelByKey("onlineaccountno") + "' as onlineaccnotext,'" + App.GetLabelByKey("Name") + "' as nametext,'" + App.GetLabelByKey("address") + "' as addresstext  from SearchedBillDetails where (" + onlineaccnosubquery + ")";
            itemsource = searchedBillDetailsDatabase.GetSearchedBillDetails(query).ToList();

            // Language 0 puts the consumer name after the "for" label; other languages put it
            // before.
            if (App.Getsavedlanguage() == 0)//english
            {
                lbl_recordcount.Text = App.GetLabelByKey("matchacc") + itemsource.Count().ToString() + " " + App.GetLabelByKey("for") + 
                    " " + App.consumernametoshow + "\n" + App.GetLabelByKey("selrec");
            }
            else
            {
                lbl_recordcount.Text = App.GetLabelByKey("matchacc") + itemsource.Count().ToString() + " " + App.consumernametoshow + App.GetLabelByKey("for")+"\n"+
                    App.GetLabelByKey("selrec");
            }
            return itemsource;
        }
        /// <summary>
        /// Only cells whose background is still the default get a colour, so a cell that already
        /// has one keeps it. The toggle still advances for every cell.
        /// </summary>
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            if (cell.View != null)
            {
                if (cell.View.BackgroundColor == default)
                {
                    if (isRowEven)
                    {
                        cell.View.BackgroundColor = Color.FromHex("#FFFFFF");
                    }
                    else
                    {
                        cell.View.BackgroundColor = Color.FromHex("#FCF2F0");
                    }
                }
            }
            isRowEven = !isRowEven;
        }
        /// <summary>
        /// Persists every row whose account number is in the current selection. Each row is updated
        /// in savedAccountList if it is already there, otherwise added.
        /// </summary>
        async void Button_save_Clicked(object sender, EventArgs e)
        {
            searchedBillDetailsDatabase = new SearchedBillDetailsDatabase();
            string onlineacclist = acoountnotaped;
            // Uses the same quoted list that ItemTapped builds. Entries blanked to '' by a second
            // tap match no account.
            string selectquery = "SELECT * from Searchedbilldetails where onlineaccountno  in (" + onlineacclist + ")";
            List<SearchedBillDetails> mySelectedAccount = searchedBillDetailsDatabase.GetSearchedBillDetails(selectquery).ToList();
            if (mySelectedAccount.Any())
            {
                for (int i = 0; i < mySelectedAccount.Count(); i++)
                {
                    string onlineaccountno = mySelectedAccount.ElementAt(i).onlineaccountno.Trim();
                    SavedAccountList savedAccountList = new SavedAccountList();
                    string fromwhere = "";
                    string ConsumerName = mySelectedAccount.ElementAt(i).ConsumerName.ToString();
                    string address = mySelectedAccount.ElementAt(i).address;
                    string whetherpaymenthistoryavailable = mySelectedAccount.ElementAt(i).whetherpaymenthistoryavailable;
                    string billspresentforpayment = mySelectedAccount.ElementAt(i).billspresentforpayment;
                    string receiptavailable = mySelectedAccount.ElementAt(i).receiptavailable;
                    string periodofbillid = mySelectedAccount.ElementAt(i).periodofbillid;
                    string WhetherLinkedtomobileapp = mySelectedAccount.ElementAt(i).WhetherLinkedtomobileapp;
                    string mobileno = mySelectedAccount.ElementAt(i).mobileno;

                    // searchedfrom becomes "I" only when no user master row existed when the page
                    // was built. Otherwise it stays empty.
                    if (!userMasterslist.Any())
                    {
                        fromwhere = "I";
                    }

                    savedAccountList.onlineaccountno = onlineaccountno;
                    savedAccountList.ConsumerName = ConsumerName;
                    savedAccountList.address = address;
                    savedAccountList.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                    savedAccountList.billspresentforpayment = billspresentforpayment;
                    savedAccountList.receiptavailable = receiptavailable;
                    savedAccountList.periodofbillid = periodofbillid;
                    savedAccountList.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                    savedAccountList.mobileno = mobileno;
                    savedAccountList.searchedfrom = fromwhere;

                    // Looks up an existing saved row by account number to choose between the
                    // update and the insert.
                    savedAccountLists = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where onlineaccountno ='" + SqlEscape(onlineaccountno) + "'").ToList();
                    if (savedAccountLists.Any())
                    {
                        // Every text value is escaped for the quoted SQL literals. fromwhere is
                        // only ever "" or "I", so it is inserted directly.
                        savedAccountListDatabase.updateSavedAccountListCustom("update savedAccountList set onlineaccountno='" + SqlEscape(onlineaccountno) + "',ConsumerName='" + SqlEscape(ConsumerName) + "', address='" + SqlEscape(address) + "', whetherpaymenthistoryavailable='" + SqlEscape(whetherpaymenthistoryavailable) + "' ,billspresentforpayment='" + SqlEscape(billspresentforpayment) + "', " +
                            "receiptavailable='" + SqlEscape(receiptavailable) + "', periodofbillid='" + SqlEscape(periodofbillid) + "',WhetherLinkedtomobileapp='" + SqlEscape(WhetherLinkedtomobileapp) + "',mobileno='" + SqlEscape(mobileno) + "', searchedfrom='" + fromwhere + "' where onlineaccountno ='" + SqlEscape(onlineaccountno) + "'");
                    }
                    else
                    {
                        savedAccountListDatabase.AddSavedAccountList(savedAccountList);
                    }

                    string acclis = mySelectedAccount.ElementAt(i).onlineaccountno.Trim();

                    // Server linking runs only when islogin is exactly "Y". The navigation below
                    // checks only that it contains "Y".
                    if (islogin.Equals("Y"))
                    {
                        // Awaited, so accounts are linked one after another, and each call shows
                        // its own progress or error messages.
                        await AddanewAccountNo(acclis);//link account
                    }
                }
                // The count shown is the number of rows found for the selection, not the number of
                // taps.
                await DisplayAlert(App.GetLabelByKey("appname"), mySelectedAccount.Count().ToString() + App.GetLabelByKey("accadded"),App.GetLabelByKey("close"));

                if (islogin.Contains("Y"))//means user has signed 
                {
                    App.CurrentTabpageIndex = 1;
                    Application.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage()));
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new InstantPayPage());
                }
            }
            else
            {
                // Answering NewSearch (true) leaves the page. Answering SelectAccount keeps the
                // user here to pick accounts.
                bool answer = await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcsel"), App.GetLabelByKey("NewSearch"), App.GetLabelByKey("SelectAccount"));
                if (answer == true)
                {
                    if (islogin.Contains("Y"))//means user has signed 
                    {
                        App.CurrentTabpageIndex = 1;
                        Application.Current.MainPage = new NavigationPage(new UserTabbedPage(new DashBoardPage()));
                    }
                    else
                    {
                        Application.Current.MainPage = new NavigationPage(new InstantPayPage());
                    }
                }
            }
        }

        private void searchbar_accdetails_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs the search on every keystroke. The current selection is passed along so the
            // ticks stay in place.
            listView_accountdetails.ItemsSource = loadlist(searchbar_accdetails.Text, acoountnotaped);
        }
        /// <summary>
        /// Toggles the tapped account in acoountnotaped and reloads the whole list.
        /// </summary>
        private void listView_accountdetails_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            searchedBillDetailsDatabase = new SearchedBillDetailsDatabase();
            string onlineaccno = (e.Item as SearchedBillDetails).onlineaccountno.ToString();
            if (string.IsNullOrEmpty(acoountnotaped))
            {
                // First tap: the list is just this quoted number, for example '123'.
                acoountnotaped = "'" + onlineaccno + "'";
            }
            else if (acoountnotaped.Contains("'" + onlineaccno + "'"))
            {
                // A second tap replaces the entry with an empty literal instead of removing it.
                // For example, '123', '456' becomes '', '456', which keeps the list valid SQL.
                acoountnotaped = acoountnotaped.Replace("'" + onlineaccno + "'", "''");
            }
            else
            {
                // A new pick is appended. After the previous example, tapping 123 again gives '',
                // '456', '123'.
                acoountnotaped = acoountnotaped + ", '" + onlineaccno + "'";
            }
            // Passes null as the search text, so the full list comes back.
            listView_accountdetails.ItemsSource = loadlist(null, acoountnotaped);
        }
        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }
        /// <summary>
        /// Links one account number to the saved mobile number on the server. After a successful
        /// reply it refreshes the local details from the server.
        /// </summary>
        async Task AddanewAccountNo(string accno)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("linkacc");
            var current = Connectivity.NetworkAccess;
            // With no internet, a message is shown and nothing is sent.
            if (current == NetworkAccess.Internet)
            {
                try
                {
                    using var client = new System.Net.Http.HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/AddanewAccountNo");
                    // Each field is encrypted with App.Encrypt and then URL-encoded, because the
                    // encrypted text may hold characters such as + or = that would break form
                    // encoding.
                    var content = new System.Net.Http.StringContent("mOnlineaccountNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno)) +
                            "&mMobileNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(savedmobno)) +
                            "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)),
                            System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                    var response = await client.PostAsync(client.BaseAddress, content);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // A reply containing "//tempuri" is treated as an error. The user is told
                        // the link failed and the page is popped.
                        if (responseContent.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errlnk"), App.GetLabelByKey("close"));
                            await Navigation.PopAsync();
                            return;
                        }

                        // JObject.Parse throws on a reply that is not JSON. The general Exception
                        // handler then shows the parser's message.
                        JObject json = JObject.Parse(responseContent);
                        if (json.HasValues)
                        {
                            foreach (var pair in json)
                            {
                                // Only the AddanewAccountNo key is read. The details are refreshed
                                // once for each token under it, and an empty array means no
                                // refresh.
                                if (pair.Key == "AddanewAccountNo")
                                {
                                    foreach (JToken item in pair.Value)
                                    {
                                        lbl_PleaseWait.Text = App.GetLabelByKey("updccdtls");
                                        await App.GetDetailsByMobileNo(savedmobno);//update from server
                                        Loading_activity.IsVisible = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), string.Format("{0}-", response.StatusCode) + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // The exception handlers show different titles, but each one hides the loading
                    // indicator after its alert is closed.
                    await DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException ex)
                {
                    await DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    await DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    await DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                return;
            }
        }
    }
}
