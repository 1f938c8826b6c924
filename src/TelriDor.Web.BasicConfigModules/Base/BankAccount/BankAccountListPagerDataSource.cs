/*
 * Feeds the bank account list pager. SetQueryParams copies the filter values sent by the page into
 * protected properties, and DoQuery passes them, with the current operator, to a stored procedure
 * on the session connection.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System;

using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    [Serializable]
    public class BankAccountListPagerDataSource : DbPagerDataSource
    {
        protected string UserCode { get; set; } = string.Empty;

        protected string FullName { get; set; } = string.Empty;

        protected int Id { get; } = -1;

        protected int IsDesctory { get; set; }

        public BankAccountListPagerDataSource()
        { }

        protected override DataTable DoQuery()
        {
            using (var dbHelper = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                dbHelper.AddParameter("@OperatorId", SessionManager.EID);
                dbHelper.AddParameter("@Id", Id);
                dbHelper.AddParameter("@IsDestroy", IsDesctory);
                dbHelper.AddParameter("@UserCode", UserCode);
                dbHelper.AddParameter("@FullName", FullName);

                return dbHelper.ExecuteProcedure("Web_QueryTe_BankAccountList");
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // With no filters the previous values are kept, which on a fresh instance means empty
            // strings and 0.
            if (queryParams == null || queryParams.Count == 0)
            {
                return;
            }
            var strUserCode = queryParams.GetValue<string>("usercode");
            var strFullName = queryParams.GetValue<string>("fullname");
            // The keys are looked up as usercode, fullname and isdestory, so the page must send
            // them under exactly those names.
            var istatus = queryParams.GetValue<int>("isdestory");
            // Null or empty text is stored as an empty string, so the procedure never receives
            // null for these filters.
            UserCode = string.IsNullOrEmpty(strUserCode) ? string.Empty : strUserCode;
            FullName = string.IsNullOrEmpty(strFullName) ? string.Empty : strFullName;
            IsDesctory = istatus;
        }
    }
}
