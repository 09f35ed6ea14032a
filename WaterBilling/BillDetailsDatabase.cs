/*
 * Wraps a SQLite connection for the BillDetails table. The constructor gets the platform
 * connection from Xamarin.Forms DependencyService and makes sure the table exists. Callers then
 * read rows with raw SQL, insert one object at a time, and delete either all rows or one account's
 * rows.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace WaterBilling
{
    public class BillDetailsDatabase
    {
        private SQLiteConnection conn;
        public BillDetailsDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<BillDetails>();
        }
        /// <summary>
        /// The SQL text runs exactly as given, with no parameters, and ToList reads every result
        /// before returning.
        /// </summary>
        public IEnumerable<BillDetails> GetBillDetails(string Querryhere)
        {
            return (from service in conn.Query<BillDetails>(Querryhere)
                    select service).ToList();
        }

        public string AddBillDetails(BillDetails service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteBillDetails()
        {
            // Query runs the delete and gets no rows back. The fixed "success" is returned whether
            // or not any row matched.
            conn.Query<BillDetails>("delete from BillDetails");
            return "success";
        }
        public string customDeleteBillDetails(string accno)
        {
            conn.Query<BillDetails>("delete from BillDetails where accountno=?", accno);
            return "success";
        }
    }
}
