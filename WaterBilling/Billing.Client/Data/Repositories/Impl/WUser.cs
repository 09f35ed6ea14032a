using Billing.Client.Models;
using SQLite;
using System;
using System.Linq;

namespace Billing.Client.Data.Repositories.Impl
{
    //INHERIT FROM databaserepositories
    public class WUser : DatabaseRepository<User>, IWUser
    {
        private const string tableName = "User";

        private static string Quote(string value)
        {
            return value?.Replace("'", "''");
        }

        public User GetByUserName(string username)
        {
            User _c;
            try
            {
                _c = GetOne($"select * from {tableName} where UserName = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                _c = null;
            }

            return _c;
        }
        public User GetByUserByUserId(string UserId)
        {
            User _c;
            try
            {
                _c = GetOne($"select * from User where Id = '{Quote(UserId)}'");
            }
            catch (Exception ex)
            {
                _c = null;
            }

            return _c;
        }
        public User GetByForgotPasswordUserName(string username)
        {
            User _c;
            try
            {
                _c = GetOne($"select * from {tableName} where UserName = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                _c = null;
            }

            return _c;
        }
        public bool DeleteByUserName(string username)
        {
            bool _c;
            try
            {
                _c = Delete($"DELETE from {tableName} where Username = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                _c = false;
            }

            return _c;
        }
    }
}
