/*
 * A TempShowList row with an added searchedfrom column.
 */
namespace WaterBilling
{
    public class SavedAccountList : TempShowList
    {
        public string searchedfrom { get; set; }
    }
}
