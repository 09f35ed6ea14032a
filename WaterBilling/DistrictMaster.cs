/*
 * Keeps district code–name pairs in local SQLite; each DistrictMasterDatabase creates the table if
 * it is missing, then callers read with raw SQL, insert single rows or clear the table.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class DistrictMaster
    {
        public string DistrictCode { get; set; }
        public string DistrictName { get; set; }
    }

    public class DistrictMasterDatabase
    {
        SQLiteConnection conn;

        public DistrictMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<DistrictMaster>();
        }

        public IEnumerable<DistrictMaster> GetDistrictMaster(string Querryhere)
        {
            return (from t in conn.Query<DistrictMaster>(Querryhere)
                    select t).ToList();
        }

        public string AddDistrictMaster(DistrictMaster service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteDistrictMaster()
        {
            // The delete runs through Query and yields no rows; "success" is returned whether or
            // not any row was removed.
            conn.Query<DistrictMaster>("delete from DistrictMaster");
            return "success";
        }
    }
}
