/*
 * Holds two grid providers and their parameter types for stock alarm screens.
 * StockAlermSetDataProvider lists products with their alarm data through Web_QueryStockAlarmData,
 * filtered by stop flag, code, name, type, category and brand. StockAlermAutoCaoGaoDataProvider
 * feeds the upper/lower limit draft bill grid through Web_QueryStockAlermUpOrDownData. Each
 * provider reads its filters from its page parameter object, which SetQueryParams updates, and
 * both add the current session user as operator. Each Query keeps its result in the provider's
 * table field before returning it.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;


namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    /// <summary>
    /// 库存商品报警设置
    /// </summary>

    [Serializable]
    public class StockAlermSetDataProvider : MemoryDataProviderBase<StockAlermSetPageParam>
    {
        /// <summary>
        /// Holds the last result of Query; the constructor resets it to an empty table, and each
        /// query overwrites it.
        /// </summary>
        DataTable table = new DataTable();
        public StockAlermSetDataProvider(StockAlermSetPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams,true)
        {
            table = new DataTable();
        }

        #region 查询

        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query() {
           
            // Code, name, type id, category and brand are sent as empty strings when null.
            // displaystop is passed as it is, so it may be null.
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@displaystop", queryParams.displaystop);
                p.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
                p.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
                p.Add("@ptypeid", queryParams.ptypeid.AsEmptyIfNull());
                p.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
                p.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
                p.Add("@OperatorId", SessionManager.EID);
                // The result is stored in table as well as returned.
                table = c.QueryDataTable("Web_QueryStockAlarmData", p, null, null, CommandType.StoredProcedure, true);
                return table;
            }
        }

        /// <summary>
        /// Looks up the non-deleted products with the given typeId and returns PID, UserCode and
        /// FullName ordered by ShowOrder. It uses DbHelper rather than the IDbContextFactory that
        /// Query uses.
        /// </summary>
        private DataTable GetPtypeInfo(string Ptypeid)
        {
            using (var c = DbHelper.GetContextDbHelper())
            {
                c.AddParameter("@PTypeID", Ptypeid);

                return c.ExecuteSQL(@"select PID,UserCode,FullName from bas_ptype where typeId = @PTypeID and Deleted = 0 order by ShowOrder");
            }
        }

        #endregion

        #region 构建SummaryItem

        private void SetSummary(DataTable dt)
        {
        }
        /// <summary>
        /// Registers the stock total, upper limit, lower limit and order quantity columns as
        /// summary items.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sumqty");
            items.Add("uplimitqty");
            items.Add("downlimitqty");
            items.Add("orderqty");

        }
        #endregion

        #region 接收查询参数的方法
        /// <summary>
        /// Copies the filters field by field into the existing parameter object, so OperatorId and
        /// DbName keep their earlier values. UserCode and FullName are stored as empty strings when
        /// null. KID, PID and querytype are copied, but Query does not send them.
        /// </summary>
        public override void SetQueryParams(StockAlermSetPageParam argument)
        {
            queryParams.KID = argument.KID;
            queryParams.PID = argument.PID;
            queryParams.ptypeid = argument.ptypeid;
            queryParams.PCID = argument.PCID;
            queryParams.BrandID = argument.BrandID;
            queryParams.UserCode = argument.UserCode.AsEmptyIfNull();
            queryParams.FullName = argument.FullName.AsEmptyIfNull();
            queryParams.displaystop = argument.displaystop;
            queryParams.querytype = argument.querytype;
        }
        #endregion

    }

    /// <summary>
    /// Provider for the draft bill grid of the upper/lower limit alarm page; Query sends the full
    /// parameter set to Web_QueryStockAlermUpOrDownData.
    /// </summary>
    [Serializable]
    public class StockAlermAutoCaoGaoDataProvider : MemoryDataProviderBase<StockAlermAutoCaoGaoPageParam>
    {
        DataTable table = new DataTable();
        public StockAlermAutoCaoGaoDataProvider(StockAlermAutoCaoGaoPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        #region 查询

        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            // Starting from a fresh table means a query that throws leaves table empty rather than
            // holding the previous result.
            table = new DataTable();
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorId", SessionManager.EID);
                // A null or empty KID or PID is replaced by the string "00000". For example, KID
                // "" is sent as "00000", while KID "00001" passes unchanged.
                p.Add("@KTypeID", string.IsNullOrEmpty(queryParams.KID) ? "00000" : queryParams.KID);
                p.Add("@PTypeID", string.IsNullOrEmpty(queryParams.PID) ? "00000" : queryParams.PID);
                p.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
                p.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
                p.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
                p.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
                // ntype goes to the procedure as @Flag and rtype as @rType; numValue and
                // isLoginHit are sent as they are.
                p.Add("@Flag", queryParams.ntype);
                p.Add("@rType", queryParams.rtype);
                p.Add("@numValue", queryParams.numValue);
                // The bool is sent as the text "True" or "False", not as a bit.
                p.Add("@virtualstock", queryParams.virtualstock.ToString());
                p.Add("@isLoginHit", queryParams.isLoginHit);
                // A null virtualqtysql is sent as an empty string.
                p.Add("@virtualqtysql", queryParams.virtualqtysql.AsEmptyIfNull());
                table = c.QueryDataTable("Web_QueryStockAlermUpOrDownData", p, null,
                    null, CommandType.StoredProcedure, true);
                return table;
            }
        }

        #endregion

        #region 构建SummaryItem

        private void SetSummary(DataTable dt)
        {
        }
        /// <summary>
        /// Registers the summary columns for the grid. These are shared quantity and total columns,
        /// then an upper-limit group and a lower-limit group, each with plain, order and zd
        /// variants, plus salecanqty and salezdtotal.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("stockqty");
            items.Add("total");

            items.Add("upqty");
            items.Add("stockupqty");
            items.Add("ccqty");
            items.Add("stockccqty");
            items.Add("up_zdqty");
            items.Add("stockup_zdqty");
            items.Add("cczdqty");
            items.Add("stockcczdqty");
            items.Add("cczdtotal");
            items.Add("up_orderqty");
            items.Add("stockup_orderqty");
            items.Add("ccorderqty");
            items.Add("stockccorderqty");
            items.Add("ccordertotal");

            items.Add("downqty");
            items.Add("stockdownqty");
            items.Add("syqty");
            items.Add("stocksyqty");
            items.Add("sytotal");
            items.Add("down_orderqty");
            items.Add("stockdown_orderqty");
            items.Add("syorderqty");
            items.Add("stocksyorderqty");
            items.Add("syordertotal");
            items.Add("down_zdqty");
            items.Add("stockdown_zdqty");
            items.Add("syzdqty");
            items.Add("stocksyzdqty");
            items.Add("syzdtotal");
            items.Add("salecanqty");
            items.Add("salezdtotal");
        }
        #endregion

        #region 接收查询参数的方法
        /// <summary>
        /// Replaces the whole parameter object, unlike StockAlermSetDataProvider, which copies
        /// fields into its existing one.
        /// </summary>
        public override void SetQueryParams(StockAlermAutoCaoGaoPageParam argument)
        {
            this.queryParams = argument;
        }
        #endregion

    }

    #region 查询请求参数
    /// <summary>
    /// 库存上下限报警设置
    /// </summary>
    [Serializable]
    public class StockAlermSetPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {

        /// <summary>
        /// The constructor stamps OperatorId with the session user, although Query reads the
        /// session user directly.
        /// </summary>
        public StockAlermSetPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        ///<summary>
        /// 授权人员id
        ///</summary>		
        public int OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a string and sent without a default.
        /// </summary>
        public string displaystop { get; set; }

        public string KID { get; set; }

        public string PID { get; set; }

        public string ptypeid { get; set; }

        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int? querytype { get; set; }

        /// <summary>
        /// Can only be set within this assembly, and SetQueryParams leaves it untouched.
        /// </summary>
        public object DbName { get; internal set; }
    }

    /// <summary>
    /// 库存上下限补货草稿单
    /// </summary>
    [Serializable]
    public class StockAlermAutoCaoGaoPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {

        /// <summary>
        /// OperatorId is stamped from the session when the object is created.
        /// </summary>
        public StockAlermAutoCaoGaoPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        ///<summary>
        /// 授权人员id
        ///</summary>		
        public int OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// Not sent by Query.
        /// </summary>
        public string kname { get; set; }

        /// <summary>
        /// KID and PID hold ids as strings; the provider swaps null or empty values for "00000".
        /// </summary>
        public string KID { get; set; }

        public string PID { get; set; }

        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public decimal numValue { get; set; }

        public bool virtualstock { get; set; }

        public int ntype { get; set; }

        public int rtype { get; set; }

        public string virtualqtysql { get; set; }
        public int isLoginHit { get; set; }


    }
    #endregion
}
