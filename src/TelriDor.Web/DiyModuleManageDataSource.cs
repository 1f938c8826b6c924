/*
 * Loads every FMD_DiyModule row into a DataTable on the master database, adding an AccountEnable
 * column that is 1 when the current session account has an FMD_DiyModuleManage row for that module
 * and 0 otherwise.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using System;
using System.Data;
using System.Linq;

using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web
{
    [Serializable]
    public class DiyModuleManageDataSource : MemoryDataProviderBase<DiyModuleManageDataParams>
    {

        public DiyModuleManageDataSource(DiyModuleManageDataParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {

        }
        public override void SetQueryParams(DiyModuleManageDataParams argParams)
        {
            // Stores the parameters for the base class and clears its first-query skip flag.
            base.queryParams = argParams; base.IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            SqlDbParameters paramArray = new SqlDbParameters();
            paramArray.Add("@AccountId", SessionManager.AccountId());

            DataTable dataTabl;
            // The parameters add no filter, so all modules come back; @AccountId only feeds the
            // subquery, e.g. module 5 with a manage row for this account yields AccountEnable 1,
            // without one ISNULL turns the empty result into 0.
            string coldSql = "select id,ModuleName,Routing,MainDllName,Enable,ISNULL((select top 1 1 from FMD_DiyModuleManage where ModuleId=FMD_DiyModule.Id and AccountId=@AccountId),0) AccountEnable,LoadOrder,ZipPath from FMD_DiyModule";

            // The context is disposed as soon as the table has been read.
            using (var db = DbContextFactory.CreateFxMaster())
            {
                dataTabl = db.QueryDataTable(coldSql, paramArray, null, null, CommandType.Text);
            }
            return dataTabl;
        }
    }
}
