/*
 * Supplies the rows for the opening-balance list by calling Web_QueryArapIniData_Tree with the
 * operator, parent id, user code, full name, ifLine and SID from its page parameters. Six total
 * columns are added to the grid's summary row.
 */
using System;
using System.IO;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    #region ReportDataList

    using System.Data;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.FrameWorks;
    using Galbenia.Web.Script;
    using JalviTec.ORM;

    [Serializable]
    public class ArApStartBaseDataProvider : MemoryDataProviderBase<ArApStartBasePageParam>
    {

        public ArApStartBaseDataProvider(ArApStartBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            // Unlike the detail provider, the operator is read from the parameters, where it was
            // set when they were constructed.
            param.Add("@OperatorId", this.queryParams.OperatorId);
            param.Add("@Parid", this.queryParams.Parid.AsEmptyIfNull());
            // The period is always sent as "00", whatever szPeriod holds in the parameters.
            param.Add("@szPeriod", "00");
            param.Add("@UserCode", this.queryParams.UserCode.AsEmptyIfNull());
            param.Add("@FullName", this.queryParams.FullName.AsEmptyIfNull());
            param.Add("@ifLine", this.queryParams.ifLine);
            param.Add("@SID", this.queryParams.SID);
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.QueryDataTable("Web_QueryArapIniData_Tree", param, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// A new query replaces only type, SID and Parid. UserCode, FullName and ifLine keep the
        /// values from when the provider was built.
        /// </summary>
        public override void SetQueryParams(ArApStartBasePageParam argument)
        {
            this.queryParams.type = argument.type;
            this.queryParams.SID = argument.SID.AsEmptyIfNull();
            this.queryParams.Parid = argument.Parid.AsEmptyIfNull();
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("artotal");
            items.Add("aptotal");
            items.Add("ystotal");
            items.Add("yftotal");
            items.Add("paymenttotal");
            items.Add("processingfeetotal");
        }
    }

    #endregion
}
