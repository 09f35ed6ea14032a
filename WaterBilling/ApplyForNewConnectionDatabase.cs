/*
 * Wraps a platform-supplied SQLite connection that stores ApplyForNewConnection rows. The
 * constructor creates the table if it is absent; callers then insert rows, read them back with raw
 * SQL, run other statements, or clear the whole table.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WaterBilling
{
    public class ApplyForNewConnectionDatabase
    {
        private SQLite.SQLiteConnection conn;
        public ApplyForNewConnectionDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ApplyForNewConnection>();
        }

        public IEnumerable<ApplyForNewConnection> GetApplyForNewConnection(string Querryhere)
        {
            return (from t in conn.Query<ApplyForNewConnection>(Querryhere) select t).ToList();
        }

        public string AddApplyForNewConnection(ApplyForNewConnection service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteApplyForNewConnection()
        {
            // Removes every row at once, but the table stays, so later inserts work without
            // recreating it.
            conn.Query<ApplyForNewConnection>("delete from ApplyForNewConnection");
            return "success";
        }

        public string UpdateCustomquery(string query)
        {
            conn.Query<ApplyForNewConnection>(query);
            return "success";
        }
    }
}
