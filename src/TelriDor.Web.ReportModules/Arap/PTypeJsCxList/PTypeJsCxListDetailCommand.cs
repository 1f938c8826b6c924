/*
 * Backs the goods settlement detail report. The PTypeJsCxDetail controller puts default dates, a
 * title chosen by QueryType and a PTypeJsCxDetailDataProvider into the view context. The provider
 * holds a PTypeJsCxDetailPageParam: SetQueryParams copies filter fields into it, and Query binds
 * them to the Web_QueryGoodCompleteTotalBill stored procedure on the session connection and
 * returns the result as a DataTable.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.IO;
using System.Web;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
    public class PTypeJsCxDetail : ReportBaseController<PTypeJsCxDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.CruDate;
            Context["PTypeJsCxDetail"] = new PTypeJsCxDetailDataProvider(pageParams);
            // QueryType 1 yields the payment title and any other value the receipt title;
            // GetPageInfo repeats the same choice.
            Context["title"] = pageParams.QueryType == 1 ? "商品付款结算分析(明细表)" : "商品收款结算分析(明细表)";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = pageParams.QueryType == 1 ? "商品付款结算分析(明细表)" : "商品收款结算分析(明细表)" };
        }

    }
    [Serializable]
    public class PTypeJsCxDetailDataProvider : MemoryDataProviderBase<PTypeJsCxDetailPageParam>
    {
        public PTypeJsCxDetailDataProvider(PTypeJsCxDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override System.Data.DataTable Query()
        {
            var paras = new SqlDbParameters();
            // This takes the operator from the current session, not from queryParams.OperatorId,
            // so the OperatorId copied in SetQueryParams does not change the query.
            paras.Add("@OperatorID", SessionManager.EID);
            paras.Add("@StartDate", this.queryParams.StartDate);
            paras.Add("@EndDate", this.queryParams.EndDate);
            paras.Add("@EId", this.queryParams.Eid.AsEmptyIfNull());
            paras.Add("@BId", this.queryParams.BId.AsEmptyIfNull());
            paras.Add("@Kid", this.queryParams.Kid.AsEmptyIfNull());
            paras.Add("@Pid", this.queryParams.Pid.AsEmptyIfNull());
            paras.Add("@Did", this.queryParams.Did.AsEmptyIfNull());
            // Sid is bound under the name @STypeId.
            paras.Add("@STypeId", this.queryParams.Sid.AsEmptyIfNull());
            paras.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            paras.Add("@QueryType", this.queryParams.QueryType);
            paras.Add("@BillTypeId", this.queryParams.BillType.AsEmptyIfNull());
            // A null Cid or IncludeInit is sent as 0, so a request with no Cid sends @CID = 0.
            paras.Add("@CID", this.queryParams.Cid ?? 0);
            paras.Add("@IncludeInit", this.queryParams.IncludeInit ?? 0);
            System.Data.DataTable data = new System.Data.DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                // The empty table created above is replaced by the procedure's result, and the
                // context is disposed before that table is returned.
                data = dbContext.QueryDataTable("Web_QueryGoodCompleteTotalBill", paras, commandType: System.Data.CommandType.StoredProcedure);
            }
            return data;
        }

        /// <summary>
        /// Fields are copied one at a time. FullName, UserCode, GBTypeId, Option, CID and Type are
        /// not copied, so they keep their earlier values.
        /// </summary>
        public override void SetQueryParams(PTypeJsCxDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.BId = argument.BId;
            queryParams.Cid = argument.Cid;
            queryParams.Did = argument.Did;
            queryParams.Kid = argument.Kid;
            queryParams.Pid = argument.Pid;
            queryParams.QueryType = argument.QueryType;
            queryParams.BillType = argument.BillType;
            queryParams.BillCode = argument.BillCode;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.IncludeInit = argument.IncludeInit;
            this.queryParams.Eid = argument.Eid;
        }
    }
}
