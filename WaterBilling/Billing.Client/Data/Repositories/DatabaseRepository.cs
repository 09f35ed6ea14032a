/*
 * Generic table access over the shared SQLite connection: it creates T's table if missing, returns
 * a query's first row or default, and reports whether a delete changed rows.
 */
using System.Linq;
using SQLite;
using WaterBilling;
using Xamarin.Forms;

namespace Billing.Client.Data.Repositories
{
    public class DatabaseRepository<T> where T : new()
    {
        protected SQLiteConnection conn;

        public DatabaseRepository()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<T>();
        }

        public T GetOne(string sql)
        {
            return conn.Query<T>(sql).FirstOrDefault();
        }

        public bool Delete(string sql)
        {
            return conn.Execute(sql) > 0;
        }
    }
}
