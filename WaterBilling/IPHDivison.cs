/*
 * Keeps office id–name rows in local SQLite; the constructor creates the table if it is missing,
 * and callers read with raw or parameterized SQL, insert single rows, or clear the table.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class IPHDivison
    {
        public string officeid { get; set; }
        public string officename { get; set; }
    }

    public class IPHDivisonDatabase
    {
        SQLiteConnection conn;

        public IPHDivisonDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<IPHDivison>();
        }

        public IEnumerable<IPHDivison> GetIPHDivison(string Querryhere)
        {
            return (from t in conn.Query<IPHDivison>(Querryhere)
                    select t).ToList();
        }

        public IEnumerable<IPHDivison> GetIPHDivisonCustom(string Querryhere, string[] args)
        {
            // args bind to the ? placeholders in order, so their values never become part of the
            // SQL text.
            return conn.Query<IPHDivison>(Querryhere, args).ToList();
        }

        public string AddIPHDivison(IPHDivison service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteIPHDivison()
        {
            // "success" is returned regardless of how many rows the delete removed.
            conn.Query<IPHDivison>("delete from IPHDivison");
            return "success";
        }
    }
}
