/*
 * User lookups by name, by id or for password recovery, plus deletion by user name.
 */
using Billing.Client.Models;

namespace Billing.Client.Data.Repositories
{
    public interface IWUser
    {
        User GetByUserName(string username);
        User GetByUserByUserId(string UserId);
        User GetByForgotPasswordUserName(string username);
        bool DeleteByUserName(string username);
    }
}
