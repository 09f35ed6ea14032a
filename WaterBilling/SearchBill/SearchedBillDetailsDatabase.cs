/*
 * Wraps the shared SQLite connection for the SearchedBillDetails table. The constructor creates
 * the table if it is missing, and the other methods read it with caller-supplied SQL, add rows one
 * at a time, or clear it. Each write method returns "success" once the call completes; a failing
 * call throws.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class SearchedBillDetailsDatabase
    {
        SQLiteConnection conn;
        public SearchedBillDetailsDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<SearchedBillDetails>();
        }
        public IEnumerable<SearchedBillDetails> GetSearchedBillDetails(string Querryhere)
        {
            return conn.Query<SearchedBillDetails>(Querryhere).ToList();
        }
        public string AddSearchedBillDetails(SearchedBillDetails service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteSearchedBillDetails()
        {
            // A delete statement run through Query yields no rows, so the returned list is
            // discarded; every row in the table is removed.
            conn.Query<SearchedBillDetails>("delete from SearchedBillDetails");
            return "success";
        }
    }
}
