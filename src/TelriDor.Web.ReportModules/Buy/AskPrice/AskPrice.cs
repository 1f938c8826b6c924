/*
 * Sets up an ask-price bill query page. The controller defaults the date range to today and places
 * three things in the view context: those dates, a data provider and a comma-separated list of
 * ordering keys with captions. The provider runs the stored procedure Qp_Web_AskPriceBillQuery
 * with the filter fields of its parameter object. SetQueryParams copies an incoming argument's
 * filters onto that object. The parameter class takes the session's operator id when it is
 * constructed.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Buy.AskPrice
{
    public class AskPrice : ParamsPagerController<AskPricePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Both bounds default to today, so the first query the provider runs covers a single
            // day.
            pageParams.StartDate = DateTime.Now.ToString("yyyy-MM-dd");
            pageParams.EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            Context["startDate"] = GetCruDate();
            Context["endDate"] = GetCruDate();
            // The provider is built after the dates above are set, so it starts with today as both
            // bounds.
            Context["DraftBillDataSource"] = new AskPriceDataProvider(pageParams);
            Context["orderListItems"] = GetDropOrderList();
        }

        private string GetCruDate()
        {
            return DateTime.Today.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Returns "key=caption" pairs joined by commas; the branch and total-amount entries are
        /// appended only when their user settings are on, so with both on the string ends in
        /// ",stype=分支机构,totalmoney=合计金额".
        /// </summary>
        private string GetDropOrderList()
        {
            string result = "billdate=单据日期,billcode=单据编号,printcount=打印次数,billtype=单据类型,etype=职员,dtypeid1=部门,dealbtypeid=往来单位,btype=结算单位,totalqty=合计数量,atype=银行账户,totalinmoney=收付款金额,cwcheck=财务审核,checkename=制单人,checktime=制单时间,updateefullname=修改人,lastupdatetime=修改时间,PostTime=过账时间,tallyname=记账人,comment=摘要,explain=说明,ntotalmoney=原币合计金额,ntotalinmoney=原币收付款金额,currencyFullname=币种,redreason=红冲原因";
            if (UserConfigSetting.IfSType)
            {
                result += ",stype=分支机构";
            }
            if (UserConfigSetting.IsForeignCurrency)
            {
                result += ",totalmoney=合计金额";
            }
            return result;
        }
    }

    [Serializable]
    public class AskPriceDataProvider : MemoryDataProviderBase<AskPricePageParam>
    {
        public AskPriceDataProvider(AskPricePageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        /// <summary>
        /// The operator id is taken from the session, not from queryParams.OperatorId. String
        /// filters pass through AsEmptyIfNull, and unset nullable ints fall back to -1 for price
        /// type, 9 for review state and 1 for IsReporting.
        /// </summary>
        protected override DataTable Query()
        {
            var prms = new SqlDbParameters()
            {
                { "@OperatorId",SessionManager.EID},                //登录档案
                { "@startdate", queryParams.StartDate},     //开始日期
                {"@enddate",queryParams.EndDate },          //结束日期
                {"@dealbid",queryParams.DealBid.AsEmptyIfNull()},   //客户
                {"@Pid",queryParams.Pid.AsEmptyIfNull()},   //商品
                { "@Comment",queryParams.Comment.AsEmptyIfNull()},  //摘要
                { "@priceType",queryParams.PriceType??-1},
                {"@Sid",queryParams.Sid.AsEmptyIfNull()},    // 品牌
                {"@Did",queryParams.Did.AsEmptyIfNull()},          //销售部门
                {"@EId",queryParams.Eid.AsEmptyIfNull() },          //销售人员
                { "@pcategoryid",queryParams.Pcategoryid.AsEmptyIfNull()},
{ "@shzt",queryParams.Shzt??9}, //已审核
                { "@IsReporting",queryParams.IsReporting??1}    //强制报价
            };

            DataTable dt;
            // The context is disposed as soon as the table has been read, so the returned
            // DataTable is the only thing that outlives the connection.
            using (var context = DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Qp_Web_AskPriceBillQuery", prms, null, null, CommandType.StoredProcedure);
            }

            return dt;
        }

        /// <summary>
        /// Copies the argument's filters field by field onto the provider's own parameter object,
        /// which Query reads.
        /// </summary>
        public override void SetQueryParams(AskPricePageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.Did = argument.Did;
            queryParams.DealBid = argument.DealBid;
            queryParams.Eid = argument.Eid;
            queryParams.Pid = argument.Pid;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Comment = argument.Comment;
            queryParams.Shzt = argument.Shzt;
            queryParams.PriceType = argument.PriceType;
            queryParams.Pcategoryid = argument.Pcategoryid;
        }
    }

    [Serializable]
    public class AskPricePageParam : PageBaseParams
    {
        public AskPricePageParam()
        {
            // Records the session's operator id at construction, so a new instance always starts
            // with the current user.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string Sid { get; set; }     //  品牌Id
        public string Did { get; set; }     //  销售部门Id
        public string StartDate { get; set; }//开始日期
        public string EndDate { get; set; } //结束日期
        public string Eid { get; set; } //  指定职员
        public string DealBid { get; set; } //  客户id
        public string Comment { get; set; } //  摘要
        public int? Shzt { get; set; }//  审核状态
        public int? IsReporting { get; set; } // 是否强制报价
        public int? PriceType { get; set; }//  报价分类
        public string Pcategoryid { get; set; }

        public string Pid { get; set; }
    }
}
