/*
 * Mirrors BillDetailsDatabase for Billhist rows. The constructor gets the connection through
 * DependencyService and creates the table if it is missing. Callers then query with raw SQL,
 * insert single entries, or clear the whole table.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace WaterBilling
{
    public class BillHistDatabase
    {
        private SQLiteConnection conn;
        public BillHistDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<Billhist>();
        }
        public IEnumerable<Billhist> GetBillhist(string Querryhere)
        {
            return (from service in conn.Query<Billhist>(Querryhere)
                    select service).ToList();
        }

        public string AddBillhist(Billhist service)
        {
            conn.Insert(service);
            return "success";
        }
        /// <summary>
        /// There is no per-account delete here, so replacing one account's history means clearing
        /// every row.
        /// </summary>
        public string DeleteBillhist()
        {
            conn.Query<Billhist>("delete from Billhist");
            return "success";
        }
    }
}
