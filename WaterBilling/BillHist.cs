/*
 * Describes one bill history entry as plain string properties. BillHistDatabase stores each entry
 * as a row of a local SQLite table whose columns are named after the properties.
 */
namespace WaterBilling
{
    /// <summary>
    /// The class name Billhist, not the file name, becomes the table name, which is why
    /// BillHistDatabase deletes from Billhist.
    /// </summary>
    public class Billhist
    {
        public string billamount { get; set; }
        public string billperiodid { get; set; }
        public string periodofbill { get; set; }
        public string duedate { get; set; }
        public string statusofbill { get; set; }
        /// <summary>
        /// Nothing here links onlineaccountno to AccountNo. SQLite column names ignore case, so no
        /// other property may differ from either one only by case.
        /// </summary>
        public string onlineaccountno { get; set; }
        public string AccountNo { get; set; }
        /// <summary>
        /// Status colour, button visibility and label texts are stored per row alongside the bill
        /// data, so each entry carries its own display values.
        /// </summary>
        public string statuscolor { get; set; }
        public string statuscode { get; set; }
        public string btnviewreceiptvisibility { get; set; }
        public string btnpaybillvisibility { get; set; }
        public string btnDownloadBillvisibility { get; set; }
        public string duedatevisibility { get; set; }
        public string complaintdescription { get; set; }
        public string complaintdate { get; set; }
        public string departmentalresponse { get; set; }
        public string compdesclabelvisibility { get; set; }
        public string periodofbilltext { get; set; }
        public string billamounttext { get; set; }
        public string duedatetext { get; set; }
        public string billstatustext { get; set; }
        public string DownloadBillText { get; set; }
        public string ViewReceiptText { get; set; }
    }
}
