/*
 * Serves the operation-log page for one bill or template. The controller builds the page
 * parameters and puts a grid data provider and three display settings into the page context. The
 * provider later runs a stored procedure, keyed by the bill number id and bill type, to fill that
 * grid.
 */
namespace TelriDor.Web.CommonModules.BillHelper
{
    using Galbenia;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.PushMessageSDK;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Models;
    using System;
    using System.Data;
    using System.IO;
    using System.Web;

    /// <summary>
    /// BillOperateLog 的摘要说明
    /// </summary>
    public class BillOperateLog : ParamsPagerController<BillOperateLogParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["grid"] = new BillOperateLogDataProvider(pageParams);
            // One test, Billtype equal to the combination-template type, drives all three values.
            // A template gets ispacketmodel 0 and template wording for the title and code column;
            // any other bill type gets 1 and bill wording.
            base.Context["ispacketmodel"] = pageParams.Billtype == BillType.COMBINATION_TEMPLATE.ToInt() ? 0 : 1;
            base.Context["showtitle"] = pageParams.Billtype == BillType.COMBINATION_TEMPLATE.ToInt() ? "模板操作日志" : "单据操作日志";
            base.Context["showbillcode"] = pageParams.Billtype == BillType.COMBINATION_TEMPLATE.ToInt() ? "模板名称" : "单据编号";
        }

       
    }

    [Serializable]
    public class BillOperateLogParam : PageBaseParams
    {
        public BillOperateLogParam()
        {
            // OperatorId is taken from the session employee id when the object is constructed, but
            // Query does not send it to the database.
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public long Billnumberid { get; set; }

        public int Billtype { get; set; }
    }


    [Serializable]
    public class BillOperateLogDataProvider : MemoryDataProviderBase<BillOperateLogParam>
    {
        public BillOperateLogDataProvider(BillOperateLogParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Left empty, so nothing is adjusted here; Query reads Billnumberid and Billtype straight
        /// from queryParams.
        /// </summary>
        public override void SetQueryParams(BillOperateLogParam argument)
        {

        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@billnumberid", queryParams.Billnumberid);
            param.Add("@billtype", queryParams.Billtype);

            DataTable dataSource = null;
         

            using (IDbContext cxt = DbContextFactory.Create())
            {
                // Rows come from the Web_QueryBillOperaterLog stored procedure with the two bound
                // parameters, and the context is disposed when the using block ends.
                dataSource = cxt.QueryDataTable("Web_QueryBillOperaterLog", param, null, null, CommandType.StoredProcedure);

            }

            return dataSource;

        }
    }
}
