/*
 * The assembly attribute registers LocalDatabase with DependencyService; each GetConnection call
 * creates the WaterBilling folder under local app data if needed and opens a new connection to
 * WaterBilling.db3.
 */
using System;
using System.IO;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(WaterBilling.LocalDatabase))]
namespace WaterBilling
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }

    public class LocalDatabase : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WaterBilling");
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, "WaterBilling.db3"));
        }
    }
}
