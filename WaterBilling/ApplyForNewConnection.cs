/*
 * Holds one new water-connection application as a flat set of string properties, which sqlite-net
 * maps to the columns of a local table named after the class.
 */
namespace WaterBilling
{
    /// <summary>
    /// Every property becomes a text column when ApplyForNewConnectionDatabase calls CreateTable.
    /// Renaming the class breaks its hard-coded delete statement, and renaming a property breaks
    /// any raw SQL that names that column.
    /// </summary>
    public class ApplyForNewConnection
    {
        public string Maction { get; set; }
        public string Application_code { get; set; }
        public string relation_code { get; set; }
        public string guardianname { get; set; }
        public string applicantname { get; set; }
        public string email { get; set; }
        public string U_R { get; set; }
        public string connectiontype { get; set; }
        public string village_name { get; set; }
        public string ward_name { get; set; }
        public string S_N { get; set; }
        public string po_name { get; set; }
        public string tehsil_name { get; set; }
        public string district_code { get; set; }
        public string mobile_number { get; set; }
        public string HouseName { get; set; }
        public string Locality { get; set; }
        public string ConstYear { get; set; }
        public string OwnerName { get; set; }
        public string KhasraNo { get; set; }
        public string OwnerOrTenant { get; set; }
        public string NewOrOldConst { get; set; }
        public string WhetherApproved { get; set; }
        public string CommPipeSize { get; set; }
        public string FlushingDist { get; set; }
        public string ExistingFitting { get; set; }
        /// <summary>
        /// PinCode, ConstYear and the other numeric-looking values are strings, so queries compare
        /// and sort them as text, for example "9" after "10".
        /// </summary>
        public string PinCode { get; set; }
        public string CorrespondenceAddress { get; set; }
        public string DivisionId { get; set; }
        public string SubDivid { get; set; }
        public string ipaddress { get; set; }
        public string fuDoc1 { get; set; }
        public string fuDoc2 { get; set; }
        public string fuDoc3 { get; set; }
        public string fuDoc4 { get; set; }
        public string cAccessID { get; set; }
        public string cAccessKey { get; set; }
        public string formstatus { get; set; }



    }
}
