/*
 * Serves the production task material shortage report. It holds a filter class, a paged
 * stored-procedure data source, a page controller and an empty SelfmadeStockType page. The
 * controller's Initialize puts display settings, permissions and a SelfmaterialLossDataProvider
 * built from the page parameters into Context. The provider turns each page request into one call
 * to Web_SearchSelfMadeMaterialLoss and keeps the returned totals in sumData, which
 * AddSummaryItems and DoSum read later. GenerateMater runs GP_GenerateMaterial for the chosen task
 * ids after an account check, passing the operator id and a client address that GetIP narrows to
 * one IPv4 address.
 */
using System;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BaseModules;
using System.Data;
using TelriDor.Web.Config;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using System.Linq;
using TelriDor.Web.CommonModules.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfTaskMaterialloss
{
    #region 生产任务缺料列表
    /// <summary>
    /// Each property declared here is read by SelfmaterialLossDataProvider.Query and sent as a
    /// procedure parameter. OrderBy comes from the base class instead.
    /// </summary>
    [System.Serializable()]
    public class SelfmademateriallossParam : PageBaseParams
    {
        /// <summary>
		///  日期开始
		/// </summary>
		public string StartDate
		{
			get;set;
			
		}
		/// <summary>
		///  日期结束
		/// </summary>
		public string EndDate
		{
			get;set;
			
		}
		/// <summary>
		///  单据
		/// </summary>
		public string BillCode
		{
			get;set;
			
		}
		/// <summary>
		///  计划日期开始
		/// </summary>
		public string PlanStartDate
		{
			get;set;
			
		}
		/// <summary>
		///  计划日期结束
		/// </summary>
		public string PlanEndDate
		{
			get;set;
			
		}
		/// <summary>
		///  仓库
		/// </summary>
		public string WID
		{
			get;set;
			
		}
		/// <summary>
		///  操作员
		/// </summary>
		public string EID
		{
			get;set;
			
		}
		/// <summary>
		///  品名
		/// </summary>
		public string PID
		{
			get;set;
			
		}
		/// <summary>
		///  品类
		/// </summary>
		public string PCID
		{
			get;set;
			
		}
		/// <summary>
		///  品牌
		/// </summary>
		public string BrandID
		{
			get;set;
			
		}
		/// <summary>
		///  摘要
		/// </summary>
		public string Explain
		{
			get;set;
			
		}
		/// <summary>
		///  备注
		/// </summary>
		public string Comment
		{
			get;set;
			
		}
		/// <summary>
		///  部门
		/// </summary>
		public string DID
		{
			get;set;
			
		}
		/// <summary>
		///  客户
		/// </summary>
		public string BID
		{
			get;set;
			
		}
		/// <summary>
		///  存储类型
		/// </summary>
		public string StocktypeId
		{
			get;set;
			
		}
		/// <summary>
		///  生产类型
		/// </summary>
		public string SelfMadeType
		{
			get;set;
			
		}
		/// <summary>
		///  工序类型
		/// </summary>
		public string ProcedureType
		{
			get;set;
			
		}
		/// <summary>
		///  单据状态
		/// </summary>
		public int DoneState
		{
			// DoneState is an int, so it is 0 when not supplied. It is sent as @DoneStatus.
			get;set;
			
		}
		/// <summary>
		///  物料
		/// </summary>
		public string MaterialPid
		{
			get;set;
			
		}
		/// <summary>
		///  物料品类
		/// </summary>
		public string materialPCid
		{
			get;set;
			
		}
		/// <summary>
		///  物料品牌
		/// </summary>
		public string materialBrandid
		{
			get;set;
			
		}
		/// <summary>
		///  物料存储类型
		/// </summary>
		public string MaterialStocktypeId
		{
			get;set;
			
		}
		/// <summary>
		///  物料备注
		/// </summary>
		public string Remarks
		{
			get;set;
			
		}
		/// <summary>
		///  生产备注
		/// </summary>
		public string PRemarks
		{
			get;set;
			
		}
		
		/// <summary>
		///  是否显示未发料生产任务
		/// </summary>
		public bool GetAll
		{
			// GetAll is false unless the client sets it. It is sent as @GetAll.
			get;set;
			
		}
		/// <summary>
		///  自定义条件
		/// </summary>
		public string DiyConditon
		{
			get;set;
			
		}
		/// <summary>
		///  显示全部存储类型
		/// </summary>
		public bool AllStock
		{
			// AllStock is false by default and is sent as @AllStock.
			get;set;
			
		}
		 		
    }
	#endregion
}

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfTaskMaterialloss

{
    #region 生产成品存储类型
	/// <summary>
	/// Only runs the base Initialize and puts nothing into Context.
	/// </summary>
	public class SelfmadeStockType : Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
		 
	}
	#endregion
}

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfTaskMaterialloss
{
    #region 生产任务缺料查询页面数据来源
    [System.Serializable()]
    public class SelfmaterialLossDataProvider : ReportSpDataSource<SelfmademateriallossParam>
    {
        /// <summary>
        /// Holds the procedure's result sets after each Query. The two-element array created here
        /// is replaced by whatever ExecuteProcedureEx returns.
        /// </summary>
        DataTable[] table = new DataTable[2];
        public SelfmaterialLossDataProvider(SelfmademateriallossParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }
        /// 设置参数
        public override void SetQueryParams(SelfmademateriallossParam arguemnt)
        {
            this.queryParams = arguemnt;
        }
        /// 查询
        protected override DataTable Query(int first, int count)
        {
            var paramters = new SqlDbParameters();

            // Turns the grid's zero-based first row and page size into a one-based page number.
            // For example, first 40 with count 20 gives ceiling(41/20) = 3, and first 0 gives 1.
            // With count 0 the division is skipped, so page 1 is sent with size 0.
            decimal pageIndex = 1;
            if (count != 0)
            {
                pageIndex = Math.Ceiling(((decimal)first + 1) / count);
            }
            // 构造参数
            paramters.Add("@OperatorId", SessionManager.EID);
            paramters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            paramters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            paramters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // Some filters go through AsEmptyIfNull while others, such as @dids, the material ids
            // and @BIDS, are passed as they are.
            paramters.Add("@dids", queryParams.DID);
            paramters.Add("@materialbrandid", queryParams.materialBrandid);
            paramters.Add("@WIDs", queryParams.WID.AsEmptyIfNull());
            paramters.Add("@EIDs", queryParams.EID.AsEmptyIfNull());
            paramters.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            paramters.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            paramters.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            paramters.Add("@materialpcid", queryParams.materialPCid);
            paramters.Add("@MaterialPid", queryParams.MaterialPid);
            paramters.Add("@MaterialStocktypeId", queryParams.MaterialStocktypeId);
            paramters.Add("@DoneStatus", queryParams.DoneState);
            paramters.Add("@SelfMadeType", queryParams.SelfMadeType);
            paramters.Add("@DiyConditon", queryParams.DiyConditon);			
			paramters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
			paramters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            // OrderBy comes from the inherited page parameters, not from a property declared in
            // SelfmademateriallossParam.
            paramters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            paramters.Add("@PlanStartDate", queryParams.PlanStartDate.AsEmptyIfNull());
            paramters.Add("@PlanEndDate", queryParams.PlanEndDate.AsEmptyIfNull());
            paramters.Add("@ProcedureType", queryParams.ProcedureType);
            paramters.Add("@Remarks", queryParams.Remarks);
            paramters.Add("@PRemarks", queryParams.PRemarks);
            paramters.Add("@GetAll", queryParams.GetAll);
            paramters.Add("@StocktypeId", queryParams.StocktypeId);
            paramters.Add("@BIDS", queryParams.BID);
            paramters.Add("@AllStock", queryParams.AllStock);
            paramters.Add("@PageNo", pageIndex);
            paramters.Add("@PageSize", count);

            // 执行查询
            using (var dbContext = this.DbContextFactory.Create())
            {
                // Query expects the page rows in the first table. It reads the total count and the
                // sums from the first row of the second table.
                table = dbContext.ExecuteProcedureEx("Web_SearchSelfMadeMaterialLoss", paramters, null, null, CommandType.StoredProcedure);
            }
            #region 绑定合计

            // The total row count is set from the second table even when the current page has no
            // rows.
            SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // sumData is cleared before each fill so totals never carry over from an earlier
            // query. When the page is empty it stays empty, and AddSummaryItems then adds nothing.
            sumData.Clear();
            if (table[0].Rows.Count > 0)
            {
                DataRow row = table[1].Rows[0];
                sumData.Add("mtqty", row["mtqty"]);
                sumData.Add("materialqty", row["materialqty"]);				
                sumData.Add("missqty", row["missqty"]);
                sumData.Add("stockqty", row["stockqty"]);
                sumData.Add("moreqty", row["moreqty"]);
                sumData.Add("pmaterialqty", row["pmaterialqty"]);
                // The whole second table goes to SumDataAdd with the IsUseDefineTextSum setting,
                // so the base can add further sums from it.
                SumDataAdd(sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            return table[0];
        }

        /// <summary>
        /// Reads the totals the last Query left in sumData. With an empty sumData no summary items
        /// are added at all, not even the base ones.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("mtqty", sumData["mtqty"]);
                items.Add("materialqty", sumData["materialqty"]);				
                items.Add("missqty", sumData["missqty"]);
                items.Add("stockqty", sumData["stockqty"]);
                items.Add("moreqty", sumData["moreqty"]);
                items.Add("pmaterialqty", sumData["pmaterialqty"]);				
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        /// <summary>
        /// Does not query again. It returns the sumData filled by the latest Query, and the item
        /// count from rowCount's intRowCount entry, or 0 when that entry is missing.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        public override string reportName()
        {
            return "生产任务缺料统计";
        }
        public override int GetType()
        {
            return 5;
        }
    }
    #endregion
}
  
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfTaskMaterialloss
{
    #region 生产任务缺料页面
    public class SelfMaterialreport : ReportBaseController<SelfmademateriallossParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Feature switches from user configuration reach the page under lower-case keys,
            // alongside the export and print permissions.
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["DataSource"] = new SelfmaterialLossDataProvider(this.pageParams); 
            Context["isExport"] = LimitSetting.LIMIT_SELFMADETASK_STARVING_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADETASK_STARVING_PRINT;
            // Passes the user configuration's allowprocessfunction switch to the page.
            Context["isallowprocessfunction"] = UserConfigSetting.allowprocessfunction;//开启工艺路线
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADETASK_STARVING_SEARCH",
                PageTitle = "生产任务缺料统计"
            };
        }
        //任务单生成物料需求
        [WebMethod]
        public ResultOutput GenerateMater(string ids,int type)
        {
            var retValue = new ResultOutput();
            // Generation is refused when the account is not validated, before any database context
            // is created.
            if (!SysDataSetting.IfValidateAccount)
            {
                retValue.Code = "ERROR";
                retValue.Msg = "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！";
                return retValue;
            }
            // The context is disposed when the method returns, whether it succeeded or failed.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    var paramters = new SqlDbParameters();
                    paramters.Add("@ids", ids);
                    paramters.Add("@type", type);
                    // BillType is always the task bill type, so the procedure receives the ids as
                    // task bills.
                    paramters.Add("@BillType", (int)BillType.SELFMADE_TASKBILL_VCHTYPE);
                    paramters.Add("@OperatorID", SessionManager.EID);
                    // GetIP supplies either the checked client address or one of its fallbacks as
                    // @ip.
                    paramters.Add("@ip", GetIP());
                    // Each row the procedure returns is read as a string, and the list is returned
                    // unchanged as ResultData. Code and Msg keep their defaults on success.
                    var outIds = dbContext.Query<string>("GP_GenerateMaterial", paramters, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    
                    retValue.ResultData = outIds;
                    return retValue;
                }
                catch (Exception ex)
                {
                    // The exception is logged with its details and reported back as Code ERROR
                    // with its message.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    retValue.Code = "ERROR";
                    retValue.Msg = ex.Message;
                    return retValue;
                }
            }           
        }

        /// <summary>
        /// Returns an empty string when there is no current request. Otherwise it takes the first
        /// non-empty value of X-Forwarded-For, REMOTE_ADDR and UserHostAddress. That value is kept
        /// only if it is a single dotted IPv4 address; anything else becomes 127.0.0.1.
        /// </summary>
        private string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }

            var request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            string lcReq = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (String.IsNullOrEmpty(lcReq))
            {
                lcReq = request.ServerVariables["REMOTE_ADDR"];
            }

            if (String.IsNullOrEmpty(lcReq))
            {
                lcReq = request.UserHostAddress;
            }
            // 来自ip的恶意访问会导致IP地址中含有特殊字符导致多服务器共享session 重大安全隐患
            const string patternString = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!String.IsNullOrEmpty(lcReq) && System.Text.RegularExpressions.Regex.IsMatch(lcReq, patternString))
            {
                return lcReq;
            }
            return "127.0.0.1";

        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes the bill type straight to SelectorUtilsService and returns its result.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


    }
    #endregion
}
