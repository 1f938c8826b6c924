/*
 * Holds the page parameters, controller and web methods for a counterparty detail page whose rows
 * come from DetailQhDataProvider. Initialize places the provider, built on the page parameters,
 * into the context and leaves the caption name and both opening balances empty. The team-number
 * methods forward the client's bill identifiers and Flag to the Web_UpdateBillTeamNo procedure.
 * UpdateDz writes the explanation text into bas_btype for a given bid, and GetLoadUrl returns
 * where a bill of a given type opens. Every write method logs a database error and rethrows it as
 * a generic message.
 */
using System;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common.Dtos;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
    [Serializable]
    public class DetailQhPageParam : PageBaseParams
    {
        public DetailQhPageParam()
        {
            // OperatorId starts as the session's EID at construction.
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        /// <summary>
        /// btype.BId
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 对账方式
        /// </summary>
        public int? Option { get; set; }

        public string Eid { get; set; }

        /// <summary>
        /// 打开查询窗口时所选择的部门销售员
        /// </summary>
        public string Sid { get; set; }
        /// <summary>
        /// 打开查询窗口时所选择的往来单位分类
        /// </summary>
        public string Did { get; set; } = "";

        /// <summary>
        /// 币种
        /// </summary>
        public string Cid { get; set; }
        /// <summary>
        /// 1表示所选单位, 2表示所有往来单位, 3表示所选部门往来单位, 4表示所选分类往来单位, 5表示所选销售员往来单位
        /// </summary>
        public int? Unit { get; set; }

        public int? nType { get; set; }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        ///截止日期
        /// </summary>
        public string EndDate { get; set; }

        public string UserCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否显示全部开支
        /// </summary>
        public bool? IsShowAll { get; set; }

        /// <summary>
        /// 是否包含期初往来单位
        /// </summary>
        public int? Includepre { get; set; }

        /// <summary>
        /// 往来单位分类
        /// </summary>
        public int? NType { get; set; }

        /// <summary>
        /// 往来单位是否可见
        /// </summary>
        public Nullable<int> DtypeIsVisible { get; set; }

        public Nullable<int> ShowRedWord { get; set; }
    }
    public class ArApCx_DetailQh : ParamsPagerController<DetailQhPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["DetailDataSource"] = new DetailQhDataProvider(this.pageParams);
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["btypename"] = "";
            // No balance brought forward is queried on this page, so both totals are empty
            // strings.
            this.Context["pretotal"] = "";
            this.Context["npretotal"] = "";



        }
        /// <summary>
        /// 转向 单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Uses the same procedure and parameter set as AddTeamNo. Which change the procedure makes
        /// depends on the arguments the client passes, such as Flag, not on which of the two
        /// methods is called.
        /// </summary>
        [WebMethod]
        public BillOutput doDelTeamNo(string BillType, string BillnumberID, string ID, string Flag, string TeamNo)
        {
            BillOutput output = new BillOutput();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@Operate", SessionManager.EID);
            dbParams.Add("@BillType", BillType);
            dbParams.Add("@BillnumberID", BillnumberID);
            dbParams.Add("@TeamNo", TeamNo);
            dbParams.Add("@ID", ID);
            dbParams.Add("@Flag", Flag);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The returned table is not read; the caller always gets an empty BillOutput
                    // once the procedure finishes without error.
                    DataTable dt = dbContext.QueryDataTable("Web_UpdateBillTeamNo", dbParams, null, null, System.Data.CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    // The original exception is logged here before the generic message replaces it
                    // for the caller.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行生成算法出错！");
                }
            }
            return output;
        }

        [WebMethod]
        public BillOutput AddTeamNo(string BillType, string BillnumberID, string ID, string Flag, string TeamNo)
        {
            BillOutput output = new BillOutput();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@Operate", SessionManager.EID);
            dbParams.Add("@BillType", BillType);
            dbParams.Add("@BillnumberID", BillnumberID);
            dbParams.Add("@TeamNo", TeamNo);
            dbParams.Add("@ID", ID);
            dbParams.Add("@Flag", Flag);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    DataTable dt = dbContext.QueryDataTable("Web_UpdateBillTeamNo", dbParams, null, null, System.Data.CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行生成算法出错！");
                }
            }
            return output;
        }

        /// <summary>
        /// 修改往来对账说明
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="explain"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput UpdateDz(string bid,string explain)
        {
            BillOutput output = new BillOutput();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@explain", explain);
            dbParams.Add("@bid", bid);

            var sql = "update bas_btype set arapExplain = @explain where bid = @bid";

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    DataTable dt = dbContext.QueryDataTable(sql, dbParams, null, null, System.Data.CommandType.Text);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行生成算法出错！");
                }
            }
            return output;
        }
    }
}
