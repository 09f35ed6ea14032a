/*
 * Defines the shape of one account and billing record, kept in a local SQLite table by
 * AccountNoDetailsDatabase, which creates the table from this class and fills instances from query
 * results by matching column names to property names.
 */
namespace WaterBilling
{
    /// <summary>
    /// Every property is a string, so amounts, dates, ids and status codes are all stored and read
    /// as text, and callers must parse them before any arithmetic or comparison.
    /// </summary>
    public class AccountNoDetails
    {
        public string officename { get; set; }
        public string waterbilldepositlocationname { get; set; }
        public string officenameSubDiv { get; set; }
        public string SubdivisionId { get; set; }
        public string SectionId { get; set; }
        public string AccountNo { get; set; }
        public string ConsumerName { get; set; }
        public string CAddress { get; set; }
        public string periodid { get; set; }
        public string billfrom { get; set; }
        public string billto { get; set; }
        public string BillDepositLocationId { get; set; }
        /// <summary>
        /// The total, the surcharge and the amount due after the due date are separate text fields;
        /// this class holds no logic linking them.
        /// </summary>
        public string totalbillamount { get; set; }
        public string surcharge { get; set; }
        public string billamountobepaidafterduedate { get; set; }
        public string Amountpaid { get; set; }
        public string DueDate { get; set; }
        public string PhoneNumber { get; set; }
        public string statuscode { get; set; }
        public string Head1 { get; set; }
        public string DDO { get; set; }
        public string u_r { get; set; }
        public string onlineaccountno { get; set; }
        public string ReceiptNumber { get; set; }
        public string transactionno { get; set; }
        public string GuardianName { get; set; }
    }
}
