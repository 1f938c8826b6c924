/*
 * Backs the detail page for one VIP card. Initialize publishes the card code, the opening amount
 * and points formatted for display, a bill-type list for filtering, and export and print
 * permissions. It also binds a VipConsumeMxDataSource that loads rows from the stored procedure
 * Web_QueryNvipCardConsumeMx. GetLoadUrl lets the client ask SelectorUtilsService where to open a
 * chosen bill type.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CommonModules.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using TelriDor.Web.Core;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.Operator;
using Galbenia.Dependency;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.UI.VipConsume
{
    public class VipConsumeMx : ReportBaseController<VipConsumeMxPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["VipConsumeMxDataSource"] = new VipConsumeMxDataSource(pageParams);
            Context["billTypes"] = getBillTypes();
            Context["vipcard"] = pageParams.VipCardCode;
            // The amount is formatted with two decimals and the points with none. Both go into the
            // server Context and the client context, so script sees the same text.
            Context["je"] = pageParams.BeginMoney.FormatNumberZero(2);
            Context["jf"] = pageParams.BeginCent.FormatNumberZeroQty(0);
            AddClientContext("je", pageParams.BeginMoney.FormatNumberZero(2));
            AddClientContext("jf", pageParams.BeginCent.FormatNumberZeroQty(0));

            Context["datetime"] = DateTime.Now.ToString("yyyy-MM-dd");
            Context["proname"] = "会员";
            Context["isExport"] = LimitSetting.LIMIT_VIPCARD_CONSUME_MANAGE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIPCARD_CONSUME_MANAGE_PRINT;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


        public IHashObjectList getBillTypes()
        {
            string sql = "select s.BillType,s.BillName from Sys_BillName s where s.BillType in (215,305,11,45,183,601,602)";
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                var vt = new HashObjectList();
                // A pseudo entry with type 0 is inserted first as the all-bills option, ahead of
                // the fixed set of bill types read from Sys_BillName.
                vt.Add(new[] { "billtype", "billname" }, new object[] { "0", "全部单据" });
                vt.AddRange(ctx.Select(sql));
                return vt;
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = $"会员卡{pageParams.VipCardCode}明细"
            };
        }


    }
    /// <summary>
    /// 数据来源
    /// </summary>
    [Serializable]
    public class VipConsumeMxDataSource : MemoryDataProviderBase<VipConsumeMxPageParams>
    {
        #region Defined

        public VipConsumeMxDataSource(VipConsumeMxPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)//参数设置
        {
            // Clears IsFirstSkipQuery, which VipConsumeDataSource leaves at its base value.
            IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(VipConsumeMxPageParams argument)//PagerQueryParams参数、
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                var queryParams = new SqlDbParameters();
                queryParams.Add("@chvOperatorID", SessionManager.EID);
                queryParams.Add("@VipCardNo", this.queryParams.VipCardCode);
                // A null start or end date falls back to today's short date string, while an empty
                // string is passed through unchanged.
                queryParams.Add("@StartDate", this.queryParams.StartDate == null ? DateTime.Now.ToShortDateString() : this.queryParams.StartDate);
                queryParams.Add("@EndDate", this.queryParams.EndDate == null ? DateTime.Now.ToShortDateString() : this.queryParams.EndDate);
                // A null or empty bill type is sent as an empty string. PTypeId and KTypeId below
                // are passed as they are, including null.
                queryParams.Add("@BillType", this.queryParams.BillType.IsNullOrEmpty() ? "" : this.queryParams.BillType);
                queryParams.Add("@PTypeId", this.queryParams.PTypeId);
                queryParams.Add("@KTypeId", this.queryParams.KTypeId);
                return dbContext.QueryDataTable("Web_QueryNvipCardConsumeMx", queryParams, commandType: CommandType.StoredProcedure);
            }
        }


        #endregion
    }
    [Serializable]
    public class VipConsumeMxPageParams : PageBaseParams
    {
        public string VipCardCode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string BillType { get; set; }
        public string PTypeId { get; set; }

        public string KTypeId { get; set; }

        /// <summary>
        /// Opening balance and points are used only for display formatting in Initialize, and Query
        /// does not send them.
        /// </summary>
        public decimal BeginMoney { get; set; }
        public decimal BeginCent { get; set; }
    }
}
