/*
 * Stores the logged-in user in the UserMaster table. The constructor creates the table if it is
 * missing, and the other methods run caller-supplied queries, add a user row, or clear the table
 * on logout.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class UserMasterDatabase
    {
        SQLiteConnection conn;
        public UserMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<UserMaster>();
        }
        public IEnumerable<UserMaster> GetUserMaster(string Querryhere)
        {
            // The LINQ select passes each row through unchanged; ToList runs the query right away
            // and returns the results as a list.
            return (from t in conn.Query<UserMaster>(Querryhere)
                    select t).ToList();
        }
        public string AddUserMaster(UserMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        
        public string DeleteUserMaster()
        {
            conn.Query<UserMaster>("delete from UserMaster");
            return "success";
        }
    }
}
