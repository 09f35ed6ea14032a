/*
 * Holds the stored user's mobile number and a login flag, both as text.
 */
namespace WaterBilling
{
    public class UserMaster
    {
        public string MobileNo { get; set; }
        public string islogin { get; set; }
    }
}
