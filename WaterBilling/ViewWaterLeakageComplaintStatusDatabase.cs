/*
 * Keeps leakage complaint status rows in a local SQLite table via sqlite-net, with one string
 * column per property of the row class. The database class gets its connection from the
 * Xamarin.Forms DependencyService and makes sure the table exists before any call. Reads run
 * caller-supplied SQL text.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace WaterBilling
{
    public class ViewWaterLeakageComplaintStatus
    {
        public string complaintid { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string complaintdate { get; set; }
        public string remarks { get; set; }
        public string complaintidtext { get; set; }
        public string descriptiontext { get; set; }
        public string locationtext { get; set; }
        public string complaintdatetext { get; set; }
        public string remarkstext { get; set; }
    }

    public class ViewWaterLeakageComplaintStatusDatabase
    {
        SQLiteConnection conn;
        public ViewWaterLeakageComplaintStatusDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            // An existing table is kept, so stored rows survive constructing this class again.
            conn.CreateTable<ViewWaterLeakageComplaintStatus>();
        }
        public IEnumerable<ViewWaterLeakageComplaintStatus> GetViewWaterLeakageComplaintStatus(string Querryhere)
        {
            // Selected columns map to properties by name; properties with no matching column stay
            // null.
            return (conn.Query<ViewWaterLeakageComplaintStatus>(Querryhere)).ToList();
        }
        public string AddViewWaterLeakageComplaintStatus(ViewWaterLeakageComplaintStatus service)
        {
            conn.Insert(service);
            // "success" comes back whenever Insert returns; a failing insert throws instead.
            return "success";
        }
        public string DeleteViewWaterLeakageComplaintStatus()
        {
            // Empties the whole table; the query's empty result is discarded.
            conn.Query<ViewWaterLeakageComplaintStatus>("delete from ViewWaterLeakageComplaintStatus");
            return "success";
        }
    }
}
