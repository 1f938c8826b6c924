/*
 * Builds the related-bills view for one bill on the purchase-reject page. Initialize copies the
 * page parameters and the user and limit settings into Context. VisibleInit first sets the panel
 * flags and grid sources to hidden and null, and then GetUpDownBillType reads
 * Web_SelectQueryBill_CheckUpAndDown and groups related bill IDs by type and direction.
 * GetDataSourceMain turns each group into a JoinBillQueryDataProvider over
 * Web_SelectQcRejectJoinQueryBill, with type 108 in the upstream slot and type 301 in the
 * downstream slot. The web methods let the client resolve a tab, reload a grid from an ID list, or
 * redo the lookup for one type and direction.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using System.Linq;
using System.Text;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery
{
    /// <summary>
    /// 采购拒收关联质检
    /// </summary>
    public class BuyQCRejectJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Maps bill type to comma-joined upstream IDs, e.g. type 108 with IDs 3 and 9 gives "3,9".
        /// GetUpDownBillType fills it, and nothing clears it afterwards.
        /// </summary>
        private Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// Holds the same mapping for rows with a non-zero UpOrDown and feeds the downstream panel,
        /// its grid sources and downlist.
        /// </summary>
        private Dictionary<int, string> downDic = new Dictionary<int, string>();
        public override void Initialize()
        {
            base.Initialize();


            Context["BillNumberID"] = pageParams.BillNumberID;
            Context["BillType"] = pageParams.BillType;

            // billtypeint and BillType both hold the raw number from the page parameters.
            Context["billtypeint"] = pageParams.BillType;
            // These are default grid sizes; the height is raised to 520 later if one direction
            // turns out empty.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // The order matters: VisibleInit writes the false and null defaults, and
            // GetUpDownBillType overwrites them for the relations actually found. Swapping the two
            // calls would hide every panel.
            VisibleInit();
            GetUpDownBillType();

            Context["BillSettings_UsedThirdPartyPay"] = Web.Config.UserConfigSetting.UsedThirdPartyPay;
            Context["BillSettings_IsForeignCurrency"] = Web.Config.UserConfigSetting.IsForeignCurrency;
            // An empty string is shown when the cost-price limit is set, and four asterisks
            // otherwise. The sale-price entry follows the same rule.
            Context["passWordText"] = (Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE == true) ? "" : "****";
            Context["ReportSettings_SalePrice"] = (Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE == true) ? "" : "****";
            Context["BackAffectsCompleteStatus"] = Web.Config.UserConfigSetting.BackAffectsCompleteStatus;
            //配置表配置1：双单位  0：单单位
            Context["IfDoubleUnit"] = Web.Config.UserConfigSetting.DoubleUnit;
            //财行参数值：0.按成本比例法 1.指定单据类型已分摊金额 控制W
            Context["ShowAllotMoney"] = (Web.Config.UserConfigSetting.IfUsePAllotCostPrice == "0" ? false : true);

        }
        /// <summary>
        /// 根据单据代码获取TAB
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the shared selector service and uses no state of this page.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 隐藏显示窗体初始化
        /// </summary>
        private void VisibleInit()
        {
            //采购质检单
            Context["Up采购质检单"] = false;
            // Stays null unless GetDataSourceMain is called with bill type 108.
            Context["UpBuyPQDataSource"] = null;

            //采购订单
            Context["Down采购订单"] = false;
            // Stays null unless GetDataSourceMain is called with bill type 301.
            Context["DownBuyOrderDataSource"] = null;
        }

        /// <summary>
        /// Runs one relation query and, from what it returns, sets the panel flags, creates the
        /// grid sources, chooses the grid height and refresh buttons, and writes uplist and
        /// downlist.
        /// </summary>
        public void GetUpDownBillType()
        {

            // The database context lives until every row has been read and every provider created.
            using (var Db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var myparm = new SqlDbParameters();
                myparm.Add("@BillNumberID", pageParams.BillNumberID);
                myparm.Add("@BillType", pageParams.BillType);
                //查询上下游单据，并且界面初始化
                foreach (var dr in Db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", myparm, commandType: CommandType.StoredProcedure).AsEnumerable())
                {
                    // Field<T> throws on DBNull or on a type mismatch, so each row needs all four
                    // columns with matching types.
                    var billType = dr.Field<int>("BillType");
                    var billNumberID = dr.Field<long>("BillNumberID");
                    var upOrDown = dr.Field<int>("UpOrDown");
                    var billName = dr.Field<string>("BillName");
                    // Only 0 is treated as upstream; every other value goes to the downstream
                    // branch.
                    if (upOrDown == 0)//上游
                    {
                        // The key comes from the BillName text and matches a VisibleInit default
                        // only when the name is exactly the same, e.g. 采购质检单 gives Up采购质检单.
                        Context["Up" + billName] = true;
                        if (upDic.ContainsKey(billType))
                        {
                            // A second row of the same type appends its ID, e.g. "3" becomes
                            // "3,9". The same ID returned twice is kept twice.
                            upDic[billType] += "," + billNumberID;
                        }
                        else
                        {
                            upDic.Add(billType, billNumberID.ToString());
                        }
                    }
                    else//下游
                    {
                        // 显示面板
                        Context["Down" + billName] = true;
                        if (downDic.ContainsKey(billType))
                        {
                            downDic[billType] += "," + billNumberID;
                        }
                        else
                        {
                            downDic.Add(billType, billNumberID.ToString());
                        }
                    }
                }
                if (upDic.Count > 0)
                {
                    Context["ShowUpBlock"] = true;
                    var upItems = upDic.ToArray();
                    for (int i = 0; i < upItems.Length; i++)
                    {
                        // Passing i lets GetDataSourceMain single out the first group in the
                        // dictionary's enumeration order. The downstream loop starts again at 0.
                        GetDataSourceMain(upItems[i].Value, upItems[i].Key, i);
                    }
                }
                else
                {
                    Context["ShowUpBlock"] = false;
                }
                if (downDic.Count > 0)
                {
                    Context["ShowDownBlock"] = true;
                    var downItems = downDic.ToArray();
                    for (int i = 0; i < downItems.Length; i++)
                    {
                        GetDataSourceMain(downItems[i].Value, downItems[i].Key, i);
                    }
                }
                else
                {
                    Context["ShowDownBlock"] = false;
                }
                // The height goes from 220 to 520 when at most one panel is shown.
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }
                // ShowDownUpFreshButton is true only when there are upstream bills and no
                // downstream ones, and ShowUpFreshButton below always takes the opposite value.
                if (upDic.Count == 0 || (upDic.Count > 0 && downDic.Count > 0))
                {
                    Context["ShowDownUpFreshButton"] = false;
                }
                else
                {
                    Context["ShowDownUpFreshButton"] = true;
                }

                if (upDic.Count > 0 && downDic.Count == 0)
                {
                    Context["ShowUpFreshButton"] = false;
                }
                else
                {
                    Context["ShowUpFreshButton"] = true;
                }
                // Builds the JSON text by hand, e.g. {108: "3,9"} gives
                // [{"billtype":108,"billnumberid":"3,9"}].
                var billnumber = "[";
                foreach (var dr in upDic)
                {
                    billnumber = billnumber + "{\"billtype\":" + dr.Key + ",\"billnumberid\":\"" + dr.Value + "\"},";

                }
                // Trimming the last comma keeps the array valid; an empty dictionary yields [].
                Context["uplist"] = billnumber.TrimEnd(',') + "]";
                var dowbillnumber = "[";
                foreach (var dr in downDic)
                {
                    dowbillnumber = dowbillnumber + "{\"billtype\":" + dr.Key + ",\"billnumberid\":\"" + dr.Value + "\"},";
                }
                Context["downlist"] = dowbillnumber.TrimEnd(',') + "]";
            }
        }

        /// <summary>
        /// 获取不同单据的结果集
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="fristNumber"></param>
        public void GetDataSourceMain(string billnumberid, int billtype,int fristNumber)
        {

            // A fresh parameter object per group carries the type, the comma-joined IDs, the
            // current operator and the reject-specific procedure name.
            var queryPageParam = new JoinBillQueryPageParam();
            queryPageParam.BillType = billtype;
            queryPageParam.BillNumberID = billnumberid;
            queryPageParam.OperatorID = SessionManager.EID;
            queryPageParam.ExecSql = "Web_SelectQcRejectJoinQueryBill";
            //指定初始化不需要进行查询，其余的都默认进行查询
            if (fristNumber == 0)
            {
                // Only index 0 gets false here; other entries keep the default value of
                // JoinBillQueryPageParam.
                queryPageParam.firstSkipQuery = false;
            }
            // Types other than 108 and 301 build parameters that are never stored.
            switch (billtype)
            {
                case 108://采购质检
                    // Here 108 fills the upstream grid and 301 the downstream grid, the reverse of
                    // the purchase-inspection page.
                    Context["UpBuyPQDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
                    break;
                case 301://采购订单
                    Context["DownBuyOrderDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
                    break;
            
            }
        }

        /// <summary>
        /// 获取数据集
        /// </summary>
        /// <param name="BillNumberID">单据id</param>
        /// <param name="BillType">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            // Used for reloads from the client: it always sets firstSkipQuery to false and returns
            // the provider's query result directly instead of putting a provider in Context.
            var queryPageParam = new JoinBillQueryPageParam();
            queryPageParam.BillType = BillType;
            queryPageParam.BillNumberID = BillNumberID;
            queryPageParam.OperatorID = SessionManager.EID;
            queryPageParam.ExecSql = "Web_SelectQcRejectJoinQueryBill";
            //指定初始化不需要进行查询，其余的都默认进行查询
            queryPageParam.firstSkipQuery = false;
            var dataSource = new JoinBillQueryDataProvider(queryPageParam);
            return dataSource.GetQuery(false);
        }

        /// <summary>
        /// 获取指定单据表的数据集
        /// </summary>
        /// <param name="parentBillInfo"></param>
        /// <param name="queryBillType"></param>
        /// <param name="isUpOrDown"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetOneGridData(SelectQueryBillPageParam parentBillInfo, int queryBillType,bool isUpOrDown)
        {
            // Queries the relations again for the bill in parentBillInfo rather than using upDic
            // or downDic, so the result is built from current data.
            using (var Db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var myparm = new SqlDbParameters();
                myparm.Add("@BillNumberID", parentBillInfo.BillNumberID);
                myparm.Add("@BillType", parentBillInfo.BillType);
                //查询上下游单据，并且界面初始化
                var dtAll = Db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", myparm, commandType: CommandType.StoredProcedure);
                StringBuilder sb = new StringBuilder();
                int billType = 0;
                long billNumberID = 0;
                int upOrDown = 0;
                foreach (var dr in dtAll.AsEnumerable())
                {
                    billType = dr.Field<int>("BillType");
                    // Rows must match the requested type. isUpOrDown true selects UpOrDown 0, and
                    // false selects UpOrDown exactly 1.
                    if (queryBillType == billType)
                    {
                        billNumberID = dr.Field<long>("BillNumberID");
                        upOrDown = dr.Field<int>("UpOrDown");
                        if ((isUpOrDown && upOrDown == 0) || (!isUpOrDown && upOrDown == 1))
                        {
                            // The leading commas are trimmed before the call below, e.g. ",3,9"
                            // becomes "3,9".
                            sb.Append("," + billNumberID);
                        }
                    }
                }

                if (sb.Length == 0)
                {
                    // With no match, this returns null instead of querying with an empty list.
                    return null;
                }
               return GetDataSource(sb.ToString().TrimStart(','), queryBillType); ;

            }
        }
    }
}
