/*
 * Serves the overdue-payables list and the list of bills without a payment term. The controller
 * fills Context with default dates, permission flags and labels. It also hands its page parameters
 * to OverduePayableDataProvider, which runs the stored procedure Web_OutDate_Pay with the filter
 * values and adds totalmoney and lefttotalmoney summaries. SetQueryParams copies incoming filters
 * onto the provider's queryParams, which Query then reads. Two web methods call
 * Gp_OutDate_GatheringBillDeal with identical parameters and treat an output value of 0 as
 * success.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web;
using TelriDor.Web.BaseModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.Arap.OverduePayable
{
    /// <summary>
    /// 超期应付款列表页面控制器
    /// </summary>
    public class OverduePayable : ReportBaseController<OverduePayablePageParam>
    {
        public override void Initialize()
        {
   
            // pageParams is read further down, after the base initialization has run.
            base.Initialize();
            //默认日期
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            // Default range runs from the configured first day of the month to the current date
            // from ApplicationUtil.
            Context["endDate"] = ApplicationUtil.GetCruDate();
            // The data source receives this controller's pageParams instance as its query
            // parameters.
            Context["OverduePayDataSource"] = new OverduePayableDataProvider(pageParams);

            //权限列表
            Context["SEARCH"] = LimitSetting.LIMIT_OUTDATE_PAY_SEARCH;
            // Each permission setting is exposed to the view under its own key, such as "isPrint",
            // "isExport", "paycan" and "gb".
            Context["isPrint"] = LimitSetting.LIMIT_OUTDATE_PAY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_OUTDATE_PAY_EXPORT;
            Context["paycan"] = LimitSetting.LIMIT_OUTDATE_PAYCANCEL;
            Context["gb"] = LimitSetting.LIMIT_OUTDATE_PAYSTOP;
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify;
            Context["checkcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE;
            // The "brains" label is "结算" when third-party payment is enabled and "往来" otherwise.
            if (UserConfigSetting.UsedThirdPartyPay) {
                Context["brains"] = "结算";
             }
            else
            {
                Context["brains"] = "往来";
              }

            // Only QueryType 3 selects the no-term title. Null or any other value gets the
            // overdue-payables title.
            if (pageParams.QueryType != 3)
                Context["tit"] = "超期应付款";
            else
                Context["tit"] = "无收款期限单据列表";
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_OUTDATE_PAYHERING",
                PageTitle = "超期应付款列表"
            };
        }
        /// <summary>
        /// 停止单据应付
        /// </summary>
        /// <param name="nbillid"></param>
        /// <param name="dtype"></param>
        /// <param name="billtype"></param>
        /// <param name="detailId"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput StopGatheringBill(string nbillid, int dtype, string billtype, int detailId)
        {
           BillOutput messageResult = new BillOutput();
            var parameters = new SqlDbParameters();
            parameters.Add("@Bid", nbillid);
            parameters.Add("@dType", dtype);
            parameters.Add("@billtype", billtype);
            parameters.Add("@detailId", detailId);
            // Declared as an Int32 output parameter. After execution it is read back by name
            // without the "@" prefix.
            parameters.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
            // The database context is disposed when the using block ends, whether the call
            // succeeds or throws.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try
                {
                    // The returned table is discarded; only the output parameter decides the
                    // result.
                    db.QueryDataTable("Gp_OutDate_GatheringBillDeal",parameters, commandType: CommandType.StoredProcedure);
                    // Zero means success; any other value produces a failure message with Result
                    // false.
                    if (parameters.Get<int>("returnValue")==0) {
                        messageResult.Result = true;
                        messageResult.Message = "停止单据应付成功 ！";
                    }
                    else
                    {  
                        messageResult.Result = false;
                        messageResult.Message = "停止单据应付失败！";
                    }
                }
                catch (Exception ex)
                {
                    // The original exception is only logged. The caller receives a new exception
                    // with a fixed message and no inner exception.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行删除操作出错！");
                }
            }
             
            return messageResult;
        }
        /// <summary>
        /// 取款单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates entirely to SelectorUtilsService for the given bill type number.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 取消单据付款期限
        /// </summary>
        /// <param name="nbillid"></param>
        /// <param name="dtype"></param>
        /// <param name="billtype"></param>
        /// <param name="detailId"></param>
        /// <returns></returns>  
        [WebMethod]
        public BillOutput doQxGatheringBill(string nbillid, int dtype, string billtype, int detailId)
        {
            // Sends the same procedure name and parameter set as StopGatheringBill, so the
            // argument values decide what the procedure does. Only the success and failure
            // messages differ.
            BillOutput messageResult = new BillOutput();
            var parameters = new SqlDbParameters();
            parameters.Add("@Bid", nbillid);
            parameters.Add("@dType", dtype);
            parameters.Add("@billtype", billtype);
            parameters.Add("@detailId", detailId);
            parameters.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try
                {
                    db.QueryDataTable("Gp_OutDate_GatheringBillDeal", parameters, commandType: CommandType.StoredProcedure);
                    if (parameters.Get<int>("returnValue") == 0)
                    {
                        messageResult.Result = true;
                        messageResult.Message = "取消单据付款期限成功！";
                    } else
                    {
                        messageResult.Result = false;
                        messageResult.Message = "取消单据付款期限失败！";
                    }
              } catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行删除操作出错！");
                }
            }
            return messageResult;
        } 
    }

    [Serializable]
    public class OverduePayableDataProvider : ReportMemoryDataSource<OverduePayablePageParam>
    {
        /// <summary>
        /// Passes the session connection string getter, the page parameters and a true flag to the
        /// base memory data source.
        /// </summary>
        public OverduePayableDataProvider(OverduePayablePageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters sp = new SqlDbParameters();
            // Each optional string filter passes through AsEmptyIfNull before it is bound.
            sp.Add("@LDDate1", queryParams.LDDate1.AsEmptyIfNull());
            sp.Add("@LDDate2", queryParams.LDDate2.AsEmptyIfNull());
            sp.Add("@XQDate1", queryParams.XQDate1.AsEmptyIfNull());
            sp.Add("@XQDate2", queryParams.XQDate2.AsEmptyIfNull());
            // BId is bound as @BTypeID. Likewise KID, EID and SID map to @KTypeID, @ETypeID and
            // @STypeID.
            sp.Add("@BTypeID", queryParams.BId.AsEmptyIfNull());

            // The operator is read from the session at query time, not from
            // queryParams.OperatorId.
            sp.Add("@OperatorID", SessionManager.EID);
            sp.Add("@KTypeID", queryParams.KID.AsEmptyIfNull());
            sp.Add("@ETypeID", queryParams.EID.AsEmptyIfNull());
            sp.Add("@STypeID", queryParams.SID.AsEmptyIfNull());
            sp.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sp.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sp.Add("@Note", queryParams.Note.AsEmptyIfNull());
            sp.Add("@Tqyj", queryParams.Tqyj.AsEmptyIfNull());
            sp.Add("@Billtype", queryParams.Billtype.AsEmptyIfNull());
            // A null IncludeQc is sent as 0.
            sp.Add("@IncludeQc", queryParams.IncludeQc == null ? 0 : queryParams.IncludeQc);
            sp.Add("@IsLoginHit", queryParams.IsLoginHit.AsEmptyIfNull());  
            // QueryType is bound as is, including when it is null.
            sp.Add("@QueryType", queryParams.QueryType);//查询类型,查询类型为 “3” 是为无收款期限单据查询

            var result = new DataTable();
            using (var dbContext = DbContextFactory.Create()) {
                // The empty table created above is replaced by the procedure's result.
                result = dbContext.QueryDataTable("Web_OutDate_Pay", sp, commandType: CommandType.StoredProcedure);
            }
            return result;
        }

        public override void SetQueryParams(OverduePayablePageParam argument)
        {
            // StartDate and EndDate are copied but are not bound in Query.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.LDDate1 = argument.LDDate1;
            queryParams.LDDate2 = argument.LDDate2;
            queryParams.XQDate1 = argument.XQDate1;
            queryParams.XQDate2 = argument.XQDate2;
            queryParams.BId = argument.BId;
            queryParams.KID = argument.KID;
            queryParams.EID = argument.EID;
            queryParams.SID = argument.SID;
            queryParams.Explain = argument.Explain;
            queryParams.BillCode = argument.BillCode;
            queryParams.Note = argument.Note;
            queryParams.Tqyj = argument.Tqyj;
            queryParams.Billtype = argument.Billtype;
            queryParams.IsLoginHit = argument.IsLoginHit;
            queryParams.IncludeQc = argument.IncludeQc;
            // OperatorId, Option, Sid, Did, Cid, Unit, UserCode, FullName, IsShowAll, Includepre,
            // DtypeIsVisible and Pageno are not copied and keep their existing values.
            queryParams.QueryType = argument.QueryType;

        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Registers totalmoney and lefttotalmoney as summary columns before the base call
            // applies the two flags and the custom-sum setting.
            items.Add("totalmoney");
            items.Add("lefttotalmoney");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "超期应付款查询";
        }
    }

    // 超期应付款列表查询参数类
    [Serializable]
    public class OverduePayablePageParam : PageBaseParams
    {
        public OverduePayablePageParam()
        {
            // Captures the session EID when the object is created. Query still reads the session
            // value directly.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        /// <summary>
        /// Separate from SID, which the query uses. Sid is neither copied nor bound.
        /// </summary>
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 截至日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 操作人账号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 是否显示暂存单据
        /// </summary>
        public bool? IsShowAll { get; set; }
        /// <summary>
        /// 是否显示年初数据
        /// </summary>
        public int? Includepre { get; set; }

        /// <summary>
        /// 是否显示商品单位
        /// </summary>
        public int? DtypeIsVisible { get; set; }

        public string LDDate1 { get; set; }
        public string LDDate2 { get; set; }
        public string XQDate1 { get; set; }
        public string XQDate2 { get; set; }

        public string KID { get; set; }
        public string EID { get; set; }
        public string SID { get; set; }
        /// <summary>
        /// BillCode, Explain and Note bind to the parameters with matching names.
        /// </summary>
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// 查询类型
        /// </summary>
        public int? QueryType { get; set; }
        /// <summary>
        /// 是否包含期初数据
        /// </summary>
        public int? IncludeQc { get; set; }
        /// <summary>
        /// Not copied by SetQueryParams and not sent to the procedure.
        /// </summary>
        public int? Pageno { get; set; }

        public string Tqyj { get; set; }
        /// <summary>
        /// 这个是：单据类型
        /// </summary>
        public string Billtype { get; set; }
        public string IsLoginHit { get; set; }
    }

}
