/*
 * Looks up and deletes local SQLite user rows by user name or id, building each query from the
 * base repository's GetOne or Delete. Every method quotes its argument with Quote before placing
 * it in the SQL text. Any exception from the query becomes a null user or false, so callers cannot
 * tell a failed query from a null result.
 */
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

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null argument stays null, and interpolation turns it into an empty
        /// literal ''.
        /// </summary>
        private static string Quote(string value)
        {
            return value?.Replace("'", "''");
        }

        public User GetByUserName(string username)
        {
            User user;
            try
            {
                user = GetOne($"select * from {tableName} where UserName = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                user = null;
            }

            return user;
        }
        public User GetByUserByUserId(string UserId)
        {
            User user;
            try
            {
                // Names the table directly; the name is the same as tableName.
                user = GetOne($"select * from User where Id = '{Quote(UserId)}'");
            }
            catch (Exception ex)
            {
                user = null;
            }

            return user;
        }
        public User GetByForgotPasswordUserName(string username)
        {
            User user;
            try
            {
                user = GetOne($"select * from {tableName} where UserName = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                user = null;
            }

            return user;
        }
        public bool DeleteByUserName(string username)
        {
            bool deleted;
            try
            {
                // SQLite matches column names case-insensitively, so Username hits the same column
                // that UserName matches in the lookups above.
                deleted = Delete($"DELETE from {tableName} where Username = '{Quote(username)}'");
            }
            catch (Exception ex)
            {
                deleted = false;
            }

            return deleted;
        }
    }
}
