/*
 * Loads barcode rows for the multi-barcode selection grid by calling the
 * GP_MultiBarcidePrintSelect stored procedure with filters from a BarcodeMangementEnitiy. The page
 * creates it with its page parameters. SetQueryParams later overwrites the stored filters from a
 * new argument, and Query turns them into procedure arguments, putting defaults in place of nulls.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia.Web.UI.Collection;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement.MultiBarcodePrint
{
    /// <summary>
    /// 多条码打印选择条码（分类） 数据源。
    /// </summary>
    [Serializable]
    public class MultiBarcidePrintSelectDataSource : MemoryDataProviderBase<BarcodeMangementEnitiy>
    {
        public MultiBarcidePrintSelectDataSource(BarcodeMangementEnitiy queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            
        }

        protected override DataTable Query()
        {
            using (var context = this.DbContextFactory.Create())
            {
                var args = new SqlDbParameters();
                // A null text filter becomes an empty string, so the procedure always gets a
                // value. A value that is already empty is passed through unchanged.
                args.Add("@UserCode", queryParams.UserCode == null ? "" : queryParams.UserCode);
                args.Add("@FullName", queryParams.FullName == null ? "" : queryParams.FullName);
                args.Add("@EntyCode", queryParams.EntyCode == null ? "" : queryParams.EntyCode);
                args.Add("@ParId", queryParams.ParId == null ? "00000" : queryParams.ParId);//没有parid时 传递00000来查1级
                // HoldEntyCode is a string here, so null becomes the text "0". The page's
                // Getsontree method passes it as an int instead.
                args.Add("@HoldEntyCode", queryParams.HoldEntyCode == null ? "0" : queryParams.HoldEntyCode);
                // The operator is taken from the session, so queryParams.OperatorID is not read
                // here.
                args.Add("@OperatorID", SessionManager.EID);  //加盟
                // IsAccurate is an int, so it is never null and is 0 when it was never set.
                args.Add("@IsAccurate", queryParams.IsAccurate);//IsAccurate =true只查询和上级
                return context.QueryDataTable("GP_MultiBarcidePrintSelect", args, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// Copies five filters field by field. IsAccurate and OperatorID are not copied, so they
        /// keep whatever values queryParams already held.
        /// </summary>
        public override void SetQueryParams(BarcodeMangementEnitiy argument)
        {
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.EntyCode = argument.EntyCode;
            queryParams.ParId = argument.ParId;
            queryParams.HoldEntyCode = argument.HoldEntyCode;
        }
    }
}
