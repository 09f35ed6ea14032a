/*
 * A plain user record holding an id and a user name.
 */
namespace Billing.Client.Models
{
    public class User
    {
        public string Id { get; set; }
        public string UserName { get; set; }
    }
}
