/*
 * Builds the related-bills view around a purchase inspection bill. Initialize stores the page
 * parameters and the user and limit settings in Context. VisibleInit hides three panels, and then
 * GetUpDownBillType reads Web_SelectQueryBill_CheckUpAndDown and groups related bill IDs by type
 * into upstream and downstream sets. GetDataSourceMain turns each group into a
 * JoinBillQueryDataProvider over Web_SelectQCJoinQueryBill, with type 107 upstream and types 34
 * and 109 downstream. Unlike GetDataSourceMain, the GetDataSource web method calls the stored
 * procedure directly, and GetOneGridData redoes the relation lookup for one type and direction
 * before calling it.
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
    /// 采购质检关联上下游单据
    /// </summary>
    public class BuyQcJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Maps bill type to comma-joined upstream IDs, e.g. type 107 with IDs 4 and 6 gives "4,6".
        /// GetUpDownBillType fills it, and nothing clears it.
        /// </summary>
        private Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// Holds the downstream counterpart; on this page it can hold types 34 and 109 side by
        /// side, each with its own ID list.
        /// </summary>
        private Dictionary<int, string> downDic = new Dictionary<int, string>();
        public override void Initialize()
        {
            base.Initialize();


            Context["BillNumberID"] = pageParams.BillNumberID;
            // BillType is stored as a string here, while billtypeint keeps the number.
            Context["BillType"] = pageParams.BillType.ToString();

            Context["billtypeint"] = pageParams.BillType;
            // These are default sizes; the height becomes 520 when only one side, or neither side,
            // has related bills.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // VisibleInit must come first: it writes the hidden and null defaults, which the
            // relation query then overrides. In the reverse order the defaults would wipe out the
            // query's results.
            VisibleInit();
            GetUpDownBillType();

            Context["BillSettings_UsedThirdPartyPay"] = Web.Config.UserConfigSetting.UsedThirdPartyPay;
            Context["BillSettings_IsForeignCurrency"] = Web.Config.UserConfigSetting.IsForeignCurrency;
            // The page gets an empty string when the cost-price limit is set, and four asterisks
            // otherwise. The sale-price line uses the same rule.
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
            // Filled only when GetDataSourceMain sees bill type 107.
            Context["UpBuyPQDataSource"] = null;

            //采购入库单
            Context["Down采购入库单"] = false;
            // Filled only for bill type 34.
            Context["DownBuyDataSource"] = null;

            //采购拒收单
            Context["Down采购拒收单"] = false;
            // Filled only for bill type 109.
            Context["DownBuyQCRejectDataSource"] = null;
        }

        /// <summary>
        /// Runs the relation query once and, from the two dictionaries it fills, sets the panel
        /// flags, grid sources, grid height, refresh buttons and the uplist and downlist JSON.
        /// </summary>
        public void GetUpDownBillType()
        {

            using (var Db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var myparm = new SqlDbParameters();
                myparm.Add("@BillNumberID", pageParams.BillNumberID);
                myparm.Add("@BillType", pageParams.BillType);
                //查询上下游单据，并且界面初始化
                foreach (var dr in Db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", myparm, commandType: CommandType.StoredProcedure).AsEnumerable())
                {
                    // Field<T> throws on DBNull or on a mismatched type, so each returned row
                    // needs all four columns filled.
                    var billType = dr.Field<int>("BillType");
                    var billNumberID = dr.Field<long>("BillNumberID");
                    var upOrDown = dr.Field<int>("UpOrDown");
                    var billName = dr.Field<string>("BillName");
                    // Only 0 means upstream; every other value goes to the downstream branch.
                    if (upOrDown == 0)//上游
                    {
                        // The key comes from BillName and replaces a VisibleInit default only on
                        // an exact match, e.g. 采购入库单 gives Down采购入库单 in the other branch.
                        Context["Up" + billName] = true;
                        if (upDic.ContainsKey(billType))
                        {
                            // Rows of an already-seen type extend its list, e.g. "4" becomes
                            // "4,6". A repeated ID is appended again.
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
                        // i is 0 for the first pair in the dictionary's enumeration order. The
                        // downstream loop restarts at 0, so with types 34 and 109 only the first
                        // of them is marked.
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
                // The height goes from 220 to 520 when at most one of the two blocks is visible.
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }
                // ShowDownUpFreshButton is true only with upstream bills and no downstream ones,
                // and ShowUpFreshButton is always set to the opposite.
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
                // Hand-built JSON, e.g. {34: "10", 109: "11,12"} gives
                // [{"billtype":34,"billnumberid":"10"},{"billtype":109,"billnumberid":"11,12"}].
                var billnumber = "[";
                foreach (var dr in upDic)
                {
                    billnumber = billnumber + "{\"billtype\":" + dr.Key + ",\"billnumberid\":\"" + dr.Value + "\"},";

                }
                // TrimEnd removes the comma after the last object; with no entries the text is [].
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

            // Each group gets its own parameters: type, comma-joined IDs, current operator and
            // Web_SelectQCJoinQueryBill.
            var queryPageParam = new JoinBillQueryPageParam();
            queryPageParam.BillType = billtype;
            queryPageParam.BillNumberID = billnumberid;
            queryPageParam.OperatorID = SessionManager.EID;
            queryPageParam.ExecSql = "Web_SelectQCJoinQueryBill";
            //指定初始化不需要进行查询，其余的都默认进行查询
            if (fristNumber == 0)
            {
                // Only the entry with index 0 has firstSkipQuery forced to false; others keep the
                // value JoinBillQueryPageParam starts with.
                queryPageParam.firstSkipQuery = false;
            }
            // Only types 107, 34 and 109 are stored; any other type is built and discarded.
            switch (billtype)
            {
                case 107:
                    Context["UpBuyPQDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
                    break;
                case 34://采购入库单
                    Context["DownBuyDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
                    break;
                case 109://采购拒收
                    Context["DownBuyQCRejectDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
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
            // An empty ID list short-circuits to a new DataTable with no columns, without opening
            // a database context.
            DataTable dt = new DataTable();
            if (string.IsNullOrEmpty(BillNumberID))
            {
                return dt;
            }
            using (var Db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var myparm = new SqlDbParameters();
                // Unlike GetDataSourceMain, this passes the operator, IDs and type straight to
                // Web_SelectQCJoinQueryBill, with no JoinBillQueryDataProvider or firstSkipQuery
                // involved.
                myparm.Add("@OperatorID", SessionManager.EID);
                myparm.Add("@BillNumberID", BillNumberID);
                myparm.Add("@BillType", BillType);
                dt = Db.QueryDataTable("Web_SelectQCJoinQueryBill", myparm, commandType: CommandType.StoredProcedure);
                return dt;
            }
            
            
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
            // Looks the relations up again for parentBillInfo instead of reading upDic or downDic,
            // so the answer follows the database at call time.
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
                    // Only rows of the requested type are kept. isUpOrDown true keeps UpOrDown 0,
                    // and false keeps UpOrDown exactly 1.
                    if (queryBillType == billType)
                    {
                        billNumberID = dr.Field<long>("BillNumberID");
                        upOrDown = dr.Field<int>("UpOrDown");
                        if ((isUpOrDown && upOrDown == 0) || (!isUpOrDown && upOrDown == 1))
                        {
                            // IDs gather with leading commas, e.g. ",11,12", which TrimStart turns
                            // into "11,12" below.
                            sb.Append("," + billNumberID);
                        }
                    }
                }

                if (sb.Length == 0)
                {
                    // No match returns null, so the empty-table path in GetDataSource is never
                    // reached from here.
                    return null;
                }
               return GetDataSource(sb.ToString().TrimStart(','), queryBillType); ;

            }
        }
    }
}
