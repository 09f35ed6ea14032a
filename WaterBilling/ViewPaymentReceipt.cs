/*
 * Keeps payment receipts in a local SQLite table. The constructor gets a connection from a
 * platform service and creates the table if needed, so it must run before any query, insert or
 * delete. Rows are added one at a time, read back with caller-written SQL, and cleared all
 * together.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class ViewPaymentReceipt
    {
        public string OnlineAccountNumber { get; set; }
        public string ReceiptNumber { get; set; }
        public string ConsumerName { get; set; }
        public string totalbillamount { get; set; }
        public string BillPeriod { get; set; }
        public string BankTransaction { get; set; }
        public string DateofPayment { get; set; }
        public string Amountpaid { get; set; }
        public string billperiodid { get; set; }
    }

    public class ViewPaymentReceiptDatabase
    {
        private SQLiteConnection conn;

        public ViewPaymentReceiptDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewPaymentReceipt>();
        }

        public IEnumerable<ViewPaymentReceipt> GetViewPaymentReceipt(string Querryhere)
        {
            // The SQL runs as given, so the column names it selects decide which receipt
            // properties get filled.
            return (conn.Query<ViewPaymentReceipt>(Querryhere)).ToList();
        }

        public string AddViewPaymentReceipt(ViewPaymentReceipt service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteViewPaymentReceipt()
        {
            // Deletes every row; the delete goes through Query, and its empty result is dropped.
            conn.Query<ViewPaymentReceipt>("delete from ViewPaymentReceipt");

            return "success";
        }
    }
}
