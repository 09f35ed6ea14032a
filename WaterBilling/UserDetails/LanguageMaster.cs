/*
 * Persists the chosen language as one string column in local SQLite; the constructor creates the
 * table if missing, and callers read with raw SQL, insert a row or clear the table.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class LanguageMaster
    {
        public string Language { get; set; }
    }

    public class LanguageMasterDatabase
    {
        SQLiteConnection conn;

        public LanguageMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<LanguageMaster>();
        }

        public IEnumerable<LanguageMaster> GetLanguageMaster(string Querryhere)
        {
            return conn.Query<LanguageMaster>(Querryhere).ToList();
        }

        public string AddLanguageMaster(LanguageMaster service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteLanguageMaster()
        {
            // The delete runs through Query and yields no rows; "success" comes back either way.
            conn.Query<LanguageMaster>("delete from LanguageMaster");
            return "success";
        }
    }
}
