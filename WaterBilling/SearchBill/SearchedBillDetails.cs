/*
 * Holds one searched bill's details as plain text properties, which sqlite-net maps to columns of
 * a SearchedBillDetails table. Flags such as whetherpaymenthistoryavailable and receiptavailable,
 * the image visibility settings and the text colours are all stored as strings rather than
 * booleans or colours. No property carries a key attribute, so inserting the same account again
 * adds a second row instead of replacing the first.
 */
namespace WaterBilling
{
    public class SearchedBillDetails
    {
        public string onlineaccountno { get; set; }
        public string ConsumerName { get; set; }
        public string address { get; set; }
        public string billduemessage { get; set; }
        public string BillDueMessageHi { get; set; }
        public string whetherpaymenthistoryavailable { get; set; }
        public string billspresentforpayment { get; set; }
        public string receiptavailable { get; set; }
        public string periodofbillid { get; set; }
        public string WhetherLinkedtomobileapp { get; set; }
        public string mobileno { get; set; }
        public string payimagevisibility { get; set; }
        public string receiptimagevisibility { get; set; }
        public string historyimagevisibility { get; set; }
        public string delinkimagevisibility { get; set; }
        public string payimage { get; set; }
        public string receiptimage { get; set; }
        public string historyimage { get; set; }
        public string paytextcolor { get; set; }
        public string receipttextcolor { get; set; }
        public string historytextcolor { get; set; }
        public string yesno { get; set; }
        public string onlineaccnotext { get; set; }
        public string nametext { get; set; }
        public string addresstext { get; set; }

    }
}
