/*
 * Lists the locally stored payment receipts for one online account number and opens a receipt
 * download for a chosen row. The constructor queries the receipt table by account and binds the
 * rows to the list view. Each row's download button passes its account number, which is looked up
 * again to get the bill period id that goes into the report address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    
    /// <summary>
    /// View Payment Receipt Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPaymentReceiptpage : ContentPage
    {
        ViewPaymentReceiptDatabase viewPaymentReceiptDatabase;
        private List<ViewPaymentReceipt> viewPaymentReceiptslist;

        public ViewPaymentReceiptpage(string accno)
        {
            InitializeComponent();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
            // Apostrophes are doubled so the account number stays inside the quoted SQL literal; a
            // null account number gives an empty literal.
            viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt("Select * from ViewPaymentReceipt where OnlineAccountNumber='" + accno?.Replace("'", "''") + "'").ToList();
            this.listView_receiptdetails.ItemsSource = viewPaymentReceiptslist;
            lbl_popuppaymentinfohead.Text = App.GetLabelByKey("paydtls");
            lbl_popuppaymentinfo.Text = accno;
        }


        private void btn_downloadreceipt_Clicked(object sender, EventArgs e)
        {

            // The CommandParameter carries the account number of the row whose button was tapped.
            var accountno = ((Button)sender).CommandParameter;

            viewPaymentReceiptslist = viewPaymentReceiptDatabase.GetViewPaymentReceipt($"Select billperiodid from ViewPaymentReceipt where OnlineAccountNumber='{accountno?.ToString().Replace("'", "''")}'").ToList();

            // At least one matching row is expected; only the first row's period id goes into the
            // query string.
            string billperiodid = viewPaymentReceiptslist.ElementAt(0).billperiodid;
            string url = @"https://billing-portal.example/Citizen/Reports/rptWaterBillReceiptM.aspx?&PeriodId=" + billperiodid + "&OnlineAccountNumber=" + accountno + "&cAccessID=" + "ACCESS_ID_PLACEHOLDER" + "&cAccessKey=" + "ACCESS_KEY_PLACEHOLDER";
            // Assigning MainPage replaces the current page stack, so the download page has no back
            // entry to this page.
            Application.Current.MainPage = new NavigationPage(new WebviewDownloadPage(url))
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke,
            };
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }
    }
}
