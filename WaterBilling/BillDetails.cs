/*
 * Holds one account's billing record as plain string properties. BillDetailsDatabase uses it as
 * the row type of a local SQLite table. Each row also carries values named for on-screen texts,
 * images, colours and visibility flags.
 */
namespace WaterBilling
{
    /// <summary>
    /// With no attributes, sqlite-net maps each public property to a column of the same name. With
    /// no primary key, inserting the same object twice stores two rows.
    /// </summary>
    public class BillDetails
    {
        /// <summary>
        /// customDeleteBillDetails matches rows on this column, so every row for one account is
        /// removed together.
        /// </summary>
        public string accountno { get; set; }

        public string ConsumerName { get; set; }
        public string periodofbillid { get; set; }
        public string whetherpaymenthistoryavailable { get; set; }
        public string billspresentforpayment { get; set; }

        public string mobileno { get; set; }
        public string address { get; set; }
        public string subdivname { get; set; }
        public string receiptavailable { get; set; }
        public string WhetherLinkedtomobileapp { get; set; }
        public string billduemessage { get; set; }
        public string BillDueMessageHi { get; set; }
        /// <summary>
        /// Visibility values are stored as text like every other column here, and nothing in this
        /// class checks their format.
        /// </summary>
        public string payimagevisibility { get; set; }
        public string receiptimagevisibility { get; set; }
        public string historyimagevisibility { get; set; }
        public string delinkimagevisibility { get; set; }
        public string downloadimagevisibility { get; set; }
        public string duemessagevisibility { get; set; }
        public string payimage { get; set; }
        public string receiptimage { get; set; }
        public string historyimage { get; set; }
        public string downloadimage { get; set; }
        public string paytextcolor { get; set; }
        public string receipttextcolor { get; set; }
        public string historytextcolor { get; set; }
        public string downloadtextcolor { get; set; }
        /// <summary>
        /// The amount is text, so ordering by it in SQL compares strings rather than numbers, and
        /// "100" sorts before "20".
        /// </summary>
        public string Billamount { get; set; }
        public string paytext { get; set; }
        public string billtext { get; set; }
        public string receipttext { get; set; }
        public string historytext { get; set; }
        public string delinktext { get; set; }
    }
}
