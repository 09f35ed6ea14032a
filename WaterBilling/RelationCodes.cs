/*
 * Keeps relation codes (id and description pairs) in a local SQLite table over a connection the
 * platform supplies, and callers read rows with their own SQL text.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace WaterBilling
{
    public class RelationCodes
    {
        public string RelationId { get; set; }
        public string RelationDescription { get; set; }
    }

    public class RelationCodesDatabase
    {
        SQLiteConnection conn;

        public RelationCodesDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            // Each instance sets up the table here, before any read, insert or delete.
            conn.CreateTable<RelationCodes>();
        }

        public IEnumerable<RelationCodes> GetRelationCodes(string Querryhere)
        {
            // ToList runs the query now rather than lazily.
            return (from t in conn.Query<RelationCodes>(Querryhere)
                    select t).ToList();
        }

        public string AddRelationCodes(RelationCodes service)
        {
            conn.Insert(service);
            return "success";
        }

        public string DeleteRelationCodes()
        {
            // Clears every row; returns "success" without checking anything.
            conn.Query<RelationCodes>("delete from RelationCodes");
            return "success";
        }
    }
}
