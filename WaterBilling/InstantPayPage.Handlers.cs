/*
 * Event handlers and helpers for the instant-pay page, which works against locally saved consumer
 * accounts and the remote billing service. Tapping pay on a saved account stores its number in
 * onlineaccnoforpayment and opens one of two popups. The raise-concern, complaint and
 * advance-payment handlers all read that stored number, so Pay_Tapped must run before any of them.
 * Receipts are fetched from the server when online, cached in the local receipt table, and read
 * back from that cache when offline. The division picker is a popup list whose selection fills the
 * division editor and loads sub-divisions.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
namespace WaterBilling
{
	public partial class InstantPayPage : ContentPage
	{
		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; null is passed through unchanged.
		/// </summary>
		static string EscapeSql(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// Checks the search inputs for whichever radio button is checked and shows a localized
		/// alert on the first rule that fails. Returns true only if every check for that mode
		/// passes, or if no radio button is checked.
		/// </summary>
		async Task<bool> checkvalidation()
		{
			try
			{

				// Account-number mode clears the sub-division id and the mobile entry before
				// validating, so stale values from another mode are not carried into the search.
				if (rb_onlineaccountno.IsChecked == true)
				{
					subdivisonid = null;
					entry_conmobnumber.Text = null;

					if (string.IsNullOrEmpty(entry_onlineaccountno.Text))
					{
						await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("12digitacc"), App.GetLabelByKey("Close"));
						return false;
					}

					// Fewer than 12 characters is rejected; longer input is not rejected here.
					if (entry_onlineaccountno.Text.Length < 12)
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
					// In mobile mode the name and account inputs are cleared, and an empty mobile
					// number gets the same alert as a short one.
					if (!string.IsNullOrEmpty(entry_conmobnumber.Text))
					{
						if (entry_conmobnumber.Text.Length < 10)
						{
							await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("10digitmob"), App.GetLabelByKey("Close"));
							return false;
						}
						// Numbers below 6000000000 are rejected: "5999999999" fails and
						// "9876543210" passes. long.Parse throws on non-digit input, and the outer
						// catch then shows that exception's message and returns false.
						if (long.Parse(entry_conmobnumber.Text) < 6000000000)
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
							// ElementAtOrDefault returns null when nothing is selected (index -1),
							// so subdivisonid becomes null in that case instead of throwing.
							subdivisonid = iPHSubDivisonsList?.ElementAtOrDefault(picker_subdivison.SelectedIndex)?.officeid;
							return false;
						}
					}
					else
					{
						await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("minname"), App.GetLabelByKey("Close"));

						return false;
					}
					// After the name checks, consumer-name mode also needs a chosen division and a
					// selected sub-division.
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
		/// Looks up whether the tapped saved account has bills pending and chooses the next popup
		/// from that. A "Y" anywhere in the flag opens the raise-concern popup; otherwise the
		/// advance-payment popup opens.
		/// </summary>
		void Pay_Tapped(object sender, EventArgs e)
		{
			try
			{
				// The cast succeeds only when the tap came from an ImageButton. For any other
				// sender it throws, and the catch block repeats the same steps with the sender
				// cast to Button.
				string Accountno = ((ImageButton)sender).CommandParameter.ToString();
				string Savedquery = "Select billspresentforpayment from savedAccountList where onlineaccountno='" + EscapeSql(Accountno) + "'";
				savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
				// ElementAt(0) throws when no saved row matches the account number.
				var billspresent = savedAccountLst.ElementAt(0).billspresentforpayment;
				// Later popup handlers use this field to know which account is being paid.
				onlineaccnoforpayment = Accountno;
				if (billspresent.Contains("Y"))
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
				string Accountno = ((Button)sender).CommandParameter.ToString();
				string Savedquery = "Select billspresentforpayment from savedAccountList where onlineaccountno='" + EscapeSql(Accountno) + "'";
				savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
				var billspresent = savedAccountLst.ElementAt(0).billspresentforpayment;
				onlineaccnoforpayment = Accountno;
				if (billspresent.Contains("Y"))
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
		/// Gets the account's bill-period id from the saved list. When online it fetches the
		/// receipt from the server; otherwise it falls back to the receipt table cached by
		/// ViewPaymentReceipt.
		/// </summary>
		async void ViewReceipt_Tapped(object sender, EventArgs e)
		{
			string accountno = ((ImageButton)sender).CommandParameter.ToString();
			string Savedquery = "Select periodofbillid from savedAccountList where onlineaccountno='" + EscapeSql(accountno) + "'";
			savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
			string billid = savedAccountLst.ElementAt(0).periodofbillid;

			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				await ViewPaymentReceipt(accountno, billid);
			}
			else
			{
				string query = "Select * from ViewPaymentReceipt where OnlineAccountNumber='" + EscapeSql(accountno) + "'";
				viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt(query).ToList();
				if (viewPaymentReceiptslist.Any())
				{
					// With cached receipts the receipt page becomes the new root page. The
					// no-internet alert below still shows in either case.
					Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(accountno)) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
				}
				await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
				// A second alert, with the account number appended, appears only when nothing is
				// cached.
				if (!viewPaymentReceiptslist.Any())
					await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcfacc") + accountno, App.GetLabelByKey("Close"));
			}

		}


		/// <summary>
		/// Posts the account number and bill period to the receipt endpoint and handles the JSON
		/// reply. Each form value is encrypted with App.Encrypt and then URL-encoded. On success it
		/// replaces the cached receipt rows and switches the root page to the receipt view.
		/// </summary>
		async Task ViewPaymentReceipt(string accno, string billid)
		{
			// The loading overlay stays visible until a branch below hides it.
			Loading_activity.IsVisible = true;
			lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchpaydtls");
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				try
				{
					using HttpClient httpClient = new HttpClient();
					// The full endpoint URL is stored as BaseAddress and then passed back to
					// PostAsync as the request URI.
					httpClient.BaseAddress = new Uri(App.Method_Name + "/getWaterBillPaymentReceipt");
					var contentvalue = "mOnlineaccountNo=" + HttpUtility.UrlEncode(App.Encrypt(accno)) +
					"&mbillperiodid=" + HttpUtility.UrlEncode(App.Encrypt(billid)) +
					"&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid)) +
					"&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));

					HttpContent c = new StringContent(contentvalue, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
					var response = await httpClient.PostAsync(httpClient.BaseAddress, c);

					if (response.IsSuccessStatusCode)
					{
						var result = await response.Content.ReadAsStringAsync();
						// JObject.Parse throws if the body is not a JSON object; the general catch
						// then shows that message.
						var parsed = JObject.Parse(result);
						if (parsed.HasValues)
						{
							viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
							foreach (var item in parsed)
							{
								if (item.Key == "getWaterBillPaymentReceipt")
								{
									var wraper = item.Value;
									// Any occurrence of "Column1" in the raw body is treated as a
									// server message. The first array element's Column1 is
									// decrypted and shown instead of a receipt.
									if (result.Contains("Column1"))
									{
										Loading_activity.IsVisible = false;
										await DisplayAlert(App.GetLabelByKey("appname"), App.Decrypt(parsed["getWaterBillPaymentReceipt"][0]["Column1"].ToString()), App.GetLabelByKey("Close"));
									}
									else
									{
										// Existing cached receipts are deleted before the new rows
										// are added, so the table holds only this response's rows.
										viewPaymentReceiptDatabase.DeleteViewPaymentReceipt();
										// One ViewPaymentReceipt instance is created before the
										// loop and refilled on each pass.
										ViewPaymentReceipt quoteitem = new ViewPaymentReceipt();
										foreach (JToken quote in wraper)
										{
											quoteitem.OnlineAccountNumber = App.Decrypt(quote["OnlineAccountNumber"].ToString());
											quoteitem.ConsumerName = App.Decrypt(quote["ConsumerName"].ToString());
											quoteitem.ReceiptNumber = App.Decrypt(quote["ReceiptNumber"].ToString());
											// After decryption, apostrophes are removed from the
											// amount strings.
											quoteitem.totalbillamount = App.Decrypt(quote["totalbillamount"].ToString()).Replace("'", "");
											quoteitem.BillPeriod = App.Decrypt(quote["BillPeriod"].ToString());
											quoteitem.BankTransaction = App.Decrypt(quote["BankTransaction"].ToString());
											quoteitem.DateofPayment = App.Decrypt(quote["DateofPayment"].ToString());
											quoteitem.Amountpaid = App.Decrypt(quote["Amountpaid"].ToString()).Replace("'", "");
											// The bill-period id comes from the caller's argument,
											// not from the response, so cached rows can be matched
											// to the period that was requested.
											quoteitem.billperiodid = billid;
											viewPaymentReceiptDatabase.AddViewPaymentReceipt(quoteitem);
											Loading_activity.IsVisible = false;
											// The root page is replaced inside the loop, once for
											// each receipt row.
											Application.Current.MainPage = new NavigationPage(new ViewPaymentReceiptpage(accno)) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
										}
									}
								}

							}
						}

					}
					else
					{
						Loading_activity.IsVisible = false;
						// A non-success status shows the numeric status code followed by localized
						// connection and retry text.
						await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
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
		/// Opens the history page for the tapped account as the new root page, passing "N" as its
		/// second argument.
		/// </summary>
		void History_Tapped(object sender, EventArgs e)
		{
			string accno = ((ImageButton)sender).CommandParameter.ToString();
			Application.Current.MainPage = new NavigationPage(new WaterBillHistoryPage(accno, "N")) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
		}

		/// <summary>
		/// After the user confirms, removes the tapped account from the saved list and rebuilds the
		/// list shown on screen from what remains.
		/// </summary>
		async void Delete_Tapped(object sender, EventArgs e)
		{
			string accountno = ((ImageButton)sender).CommandParameter.ToString();

			// DisplayAlert with accept and cancel labels returns true only when the "yes" button
			// is chosen.
			if (await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("delacc") + accountno + App.GetLabelByKey("frmdev"), App.GetLabelByKey("yes"), App.GetLabelByKey("no")))
			{
				savedAccountListDatabase.DeleteSavedAccountListCustom(accountno);
				savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();
				if (savedAccountLst.Any())
				{
					// Builds display-ready rows in SQL: localized button captions as literal
					// columns, plus 'true'/'false' strings, image file names and hex colours taken
					// from each status flag. When App.Language formats to 0, billduemessage is
					// used; any other value uses billduemessagehi.
					string query1 = "Select distinct onlineaccountno,ConsumerName,address," +
					string.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,", App.Language) +
					"'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext" +
					",'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext" +
					",case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility" +
					", case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility " +
					", case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility " +
					", case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility" +
					", case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage " +
					", case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage " +
					", case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage" +
					", case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor" +
					", case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor " +
					", case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor" +
					", case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility " +
					", case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage " +
					", case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
					listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(query1).ToList();
					stack_saved.IsVisible = true;
				}
				else
				{
					// The saved-accounts section is hidden once the last account is deleted.
					stack_saved.IsVisible = false;
				}
			}
		}
		/// <summary>
		/// Handles a pick from the division popup. It reloads the division list, stores the chosen
		/// name and office id, closes the popup, and loads that division's sub-divisions when
		/// online.
		/// </summary>
		async void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
			// The as-cast yields null if the tapped item is not an IPHDivison, and the next line
			// would then throw.
			var selectedItem = e.Item as IPHDivison;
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
		/// <summary>
		/// Acts as a picker trigger instead of a text field. Focus is dropped at once and the
		/// division popup opens with the cached list.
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
				// Any existing choice is cleared, so reopening the picker requires a fresh
				// selection.
				editor_divname.Text = null;
				popupdivison.IsVisible = true;
				DetailedList.ItemsSource = iPHDivisonslist;
			}
		}
		private void popuprecordCancelbutton_Clicked(object sender, EventArgs e)
		{
			popupcurrentrecord.IsVisible = false;
		}

		private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty(SearchBar_divison.Text))
			{
				// The search text is bound through the ? placeholder and wrapped in % for a
				// substring match, e.g. "ham" matches any office name containing "ham". These
				// results are not sorted.
				DetailedList.ItemsSource = DivisonDatabase.GetIPHDivisonCustom("Select * from IPHDivison where  officename !='' and  officename like ?", new string[] { "%" + SearchBar_divison.Text + "%" });
			}
			else
			{
				// Empty search text refreshes the cached list and restores the full list sorted by
				// office name.
				iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
				DetailedList.ItemsSource = iPHDivisonslist;
			}
		}
		private void PopupNoBtn_Clicked(object sender, EventArgs e)
		{
			popupadvancepayment.IsVisible = false;
		}

		/// <summary>
		/// Accepting advance payment swaps to the advance form and fills it with the saved name and
		/// mobile number of the account chosen in Pay_Tapped. This needs network access.
		/// </summary>
		private async void PopupYesBtn_Clicked(object sender, EventArgs e)
		{
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				popupadvancepayment.IsVisible = false;
				popupadvancepaymentyes.IsVisible = true;
				string Savedquery = "Select onlineaccountno,ConsumerName,address,mobileno from savedAccountList where onlineaccountno='" + EscapeSql(onlineaccnoforpayment) + "' ";
				savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
				lbl_namead.Text = savedAccountLst.ElementAt(0).ConsumerName;
				lbl_mobilead.Text = savedAccountLst.ElementAt(0).mobileno;
				lbl_accountnumberad.Text = onlineaccnoforpayment;

			}
			else
			{
				await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
				Loading_activity.IsVisible = false;
			}

		}

		/// <summary>
		/// Moves on only if checkvalidationadvancepay passes and the device is online. It then
		/// opens the payment web view in "A" mode with the entered amount.
		/// </summary>
		private async void PopupPayBtn_Clicked(object sender, EventArgs e)
		{
			if (await checkvalidationadvancepay() == true)
			{
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					popupadvancepaymentyes.IsVisible = false;
					Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "A", entry_advanceamount.Text)) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
				}
				else
				{
					await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
					Loading_activity.IsVisible = false;
				}
			}

		}

		/// <summary>
		/// Declining to raise a concern goes straight to the payment web view in "N" mode with an
		/// empty amount. Offline, the concern popup stays closed and an alert is shown instead.
		/// </summary>
		private async void PopupconcernNoBtn_Clicked(object sender, EventArgs e)
		{
			popupraiseconcern.IsVisible = false;
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				popupadvancepayment.IsVisible = false;
				Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", "")) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
			}
			else
			{
				await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
				Loading_activity.IsVisible = false;
			}

		}
		/// <summary>
		/// Accepting the concern opens the complaint form, filled from the saved account row.
		/// </summary>
		private void PopupconcernYesBtn_Clicked(object sender, EventArgs e)
		{
			popupraiseconcern.IsVisible = false;
			popupcomplaint.IsVisible = true;
			string Savedquery = "Select onlineaccountno,ConsumerName,address,mobileno from savedAccountList where onlineaccountno='" + EscapeSql(onlineaccnoforpayment) + "' ";
			savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
			lbl_name.Text = savedAccountLst.ElementAt(0).ConsumerName;
			lbl_mobile.Text = savedAccountLst.ElementAt(0).mobileno;
			lbl_accountnumber.Text = onlineaccnoforpayment;
		}

		/// <summary>
		/// The bill-period id is read from the saved row before the network check, so a missing row
		/// throws even when offline.
		/// </summary>
		private async void PopupBtn_raisecomplaint_Clicked(object sender, EventArgs e)
		{
			string Savedquery = "Select periodofbillid from savedAccountList where onlineaccountno='" + EscapeSql(onlineaccnoforpayment) + "' ";
			savedAccountLst = savedAccountListDatabase.GetSavedAccountList(Savedquery).ToList();
			var periodofbillid = savedAccountLst.ElementAt(0).periodofbillid;
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				if (await checkvalidationcomplaint())
				{
					// The complaint is saved first; the popup closes and the payment web view
					// opens only after SaveComplaint completes.
					await SaveComplaint(periodofbillid);
					popupcomplaint.IsVisible = false;
					Application.Current.MainPage = new NavigationPage(new PaymentWebviewPage(onlineaccnoforpayment, "N", "")) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
				}
			}
			else
			{
				await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
				Loading_activity.IsVisible = false;
			}

		}
	}
}
