/*
 * Keeps sub-division office id–name rows in local SQLite; the constructor creates the table if it
 * is missing, and callers query with raw SQL, insert single rows, or clear the table.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class IPHSubDivison
    {
        public string officeid { get; set; }
        public string officename { get; set; }
    }

    public class IPHSubDivisonDatabase
    {
        SQLiteConnection conn;

        public IPHSubDivisonDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<IPHSubDivison>();
        }

        public IEnumerable<IPHSubDivison> GetIPHSubDivison(string Querryhere)
        {
            return (from t in conn.Query<IPHSubDivison>(Querryhere)
                    select t).ToList();
        }

        public string AddIPHSubDivison(IPHSubDivison service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteIPHSubDivison()
        {
            // The delete runs through Query and yields nothing; the returned "success" says
            // nothing about the row count.
            conn.Query<IPHSubDivison>("delete from IPHSubDivison");
            return "success";
        }
    }
}
