/*
 * Stores saved account rows in local SQLite: the constructor creates the table, reads take raw
 * SQL, inserts take one row, updates run any statement text, and deletes go by account number.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class SavedAccountListDatabase
    {
        SQLiteConnection conn;
        public SavedAccountListDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<SavedAccountList>();
        }
        public IEnumerable<SavedAccountList> GetSavedAccountList(string Querryhere)
        {
            return conn.Query<SavedAccountList>(Querryhere).ToList();
        }
        public string AddSavedAccountList(SavedAccountList service)
        {
            conn.Insert(service);
            return "success";
        }

        public string updateSavedAccountListCustom(string Querryhere)
        {
            // Whatever statement is passed runs as is; "success" is returned even when no row
            // matches.
            conn.Execute(Querryhere);
            return "success";
        }

        public string DeleteSavedAccountListCustom(string acountno)
        {
            // The account number is bound as a parameter; every row with that number is removed,
            // and no match is not an error.
            conn.Query<SavedAccountList>("delete from SavedAccountList where onlineaccountno=?", acountno);
            return "success";
        }
    }
}
