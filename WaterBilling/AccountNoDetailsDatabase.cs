/*
 * Stores and reads AccountNoDetails rows through one SQLite connection that the constructor gets
 * from the ISQLite implementation registered with Xamarin.Forms DependencyService, creating the
 * table before any other call uses it.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;

namespace WaterBilling
{
    public class AccountNoDetailsDatabase
    {
        SQLiteConnection conn;

        public AccountNoDetailsDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<AccountNoDetails>();
        }

        /// <summary>
        /// The SQL text is run exactly as given, and the result is turned into a list.
        /// </summary>
        public IEnumerable<AccountNoDetails> GetAccountNoDetails(string Querryhere)
        {
            return conn.Query<AccountNoDetails>(Querryhere).ToList();
        }
       
        public string AddAccountNoDetails(AccountNoDetails service)
        {
            conn.Insert(service);
            // The same fixed string is returned after every insert.
            return "success";
        }
        public string DeleteAccountNoDetails()
        {
            // Clears every row from the table, and the query result is discarded.
            conn.Query<AccountNoDetails>("delete from AccountNoDetails");
            return "success";
        }
    }
}
