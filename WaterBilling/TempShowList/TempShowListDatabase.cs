/*
 * Reads and writes the TempShowList table through the shared SQLite connection. It works like the
 * SearchedBillDetails store, with one addition: rows can be deleted for a single account.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    /// <summary>
    /// Has no access modifier, so it is internal and only usable inside this assembly.
    /// </summary>
    class TempShowListDatabase
    {
        SQLiteConnection conn;
        public TempShowListDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<TempShowList>();
        }
        public IEnumerable<TempShowList> GetTempShowList(string Querryhere)
        {
            return conn.Query<TempShowList>(Querryhere).ToList();
        }
        public string AddTempShowList(TempShowList service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteTempShowList()
        {
            conn.Query<TempShowList>("delete from TempShowList");
            return "success";
        }

        public string DeleteTempShowListCustom(string acountno)
        {
            // Passes the account number as a bound parameter. Every row with that onlineaccountno
            // is removed, and nothing is removed if no row matches.
            conn.Query<TempShowList>("delete from TempShowList where onlineaccountno=?", acountno);
            return "success";
        }
    }
}
