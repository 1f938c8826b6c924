/*
 * Builds the related-bills view around one bill. Initialize copies the page parameters and the
 * user and limit settings into Context. VisibleInit presets the panel flags and grid sources to
 * hidden and null, and GetUpDownBillType then runs Web_SelectQueryBill_CheckUpAndDown to group
 * related bill IDs by type into upstream and downstream sets. For each group, GetDataSourceMain
 * stores a JoinBillQueryDataProvider that runs Web_SelectPcJoinQueryBill, putting type 301 in the
 * upstream slot and type 108 in the downstream slot. The web methods let the client resolve a tab,
 * reload a grid from an ID list, or redo the lookup for one type and direction.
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
    /// 采购质检关联采购订单
    /// </summary>
    public class BuyPQJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Upstream bill IDs grouped by bill type: each key holds the IDs of every row of that type
        /// joined by commas, e.g. type 301 with IDs 5 and 7 gives "5,7". GetUpDownBillType fills it
        /// and nothing clears it, so a second call on the same instance appends to the existing
        /// strings.
        /// </summary>
        private Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// Same shape as upDic, for rows whose UpOrDown is not 0; it drives the downstream panel,
        /// the downstream grid sources and downlist.
        /// </summary>
        private Dictionary<int, string> downDic = new Dictionary<int, string>();
        public override void Initialize()
        {
            base.Initialize();


            Context["BillNumberID"] = pageParams.BillNumberID;
            Context["BillType"] = pageParams.BillType;

            // billtypeint and BillType both hold the raw number from the page parameters here.
            Context["billtypeint"] = pageParams.BillType;
            // These are default grid sizes; GetUpDownBillType raises the height to 520 when either
            // direction has no related bills.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // VisibleInit must run before GetUpDownBillType: it writes the false and null
            // defaults, and running it afterwards would overwrite the flags and data sources the
            // query has just set.
            VisibleInit();
            GetUpDownBillType();

            Context["BillSettings_UsedThirdPartyPay"] = Web.Config.UserConfigSetting.UsedThirdPartyPay;
            Context["BillSettings_IsForeignCurrency"] = Web.Config.UserConfigSetting.IsForeignCurrency;
            // Without the cost-price limit the page gets a four-asterisk mask; with it, an empty
            // string. The sale-price entry on the next line follows the same rule.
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
            //采购订单
            Context["Up采购订单"] = false;
            // Stays null unless GetDataSourceMain is called with bill type 301.
            Context["UpBuyOrderDataSource"] = null;

            //采购质检单
            Context["Down采购质检单"] = false;
            // Stays null unless GetDataSourceMain is called with bill type 108.
            Context["DownBuyPQDataSource"] = null;
        }

        /// <summary>
        /// Reads the bill relations once, fills upDic and downDic, and from their counts derives
        /// every panel flag, refresh-button flag and JSON list the page uses.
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
                    // Field<T> throws when a column is DBNull or holds another type, so every
                    // returned row must have all four columns filled.
                    var billType = dr.Field<int>("BillType");
                    var billNumberID = dr.Field<long>("BillNumberID");
                    var upOrDown = dr.Field<int>("UpOrDown");
                    var billName = dr.Field<string>("BillName");
                    // Any value other than 0 counts as downstream here, whereas GetOneGridData
                    // accepts only exactly 1 for the downstream direction.
                    if (upOrDown == 0)//上游
                    {
                        // The key is built from the BillName text, so it replaces a VisibleInit
                        // default only when the name matches exactly, e.g. 采购订单 gives Up采购订单.
                        Context["Up" + billName] = true;
                        if (upDic.ContainsKey(billType))
                        {
                            // A repeated bill type extends its list. Repeated IDs are appended
                            // again rather than merged, so the same ID can appear twice.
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
                        // i is 0 only for the first pair in the dictionary's enumeration order.
                        // The downstream loop below restarts at 0, so the first entry on each side
                        // is flagged.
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
                // The height grows from 220 to 520 whenever at most one of the two panels is
                // shown.
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }
                // ShowDownUpFreshButton is true only when upstream bills exist and no downstream
                // ones do; ShowUpFreshButton below is always set to the opposite value.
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
                // Hand-built JSON array, e.g. {301: "5,7"} gives
                // [{"billtype":301,"billnumberid":"5,7"}]. The IDs stay one quoted string.
                var billnumber = "[";
                foreach (var dr in upDic)
                {
                    billnumber = billnumber + "{\"billtype\":" + dr.Key + ",\"billnumberid\":\"" + dr.Value + "\"},";

                }
                // TrimEnd drops the comma after the last object; with no entries the result is [].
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

            // Each call builds fresh parameters for one bill type and its comma-separated IDs, to
            // run Web_SelectPcJoinQueryBill for the current operator.
            var queryPageParam = new JoinBillQueryPageParam();
            queryPageParam.BillType = billtype;
            queryPageParam.BillNumberID = billnumberid;
            queryPageParam.OperatorID = SessionManager.EID;
            queryPageParam.ExecSql = "Web_SelectPcJoinQueryBill";
            //指定初始化不需要进行查询，其余的都默认进行查询
            if (fristNumber == 0)
            {
                // Only the entry with index 0 gets firstSkipQuery set to false; later entries keep
                // whatever value JoinBillQueryPageParam starts with.
                queryPageParam.firstSkipQuery = false;
            }
            // Only types 108 and 301 reach Context. Any other type builds its parameters, and they
            // are then dropped.
            switch (billtype)
            {
                case 108://采购质检
                    Context["DownBuyPQDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
                    break;
                case 301://采购订单
                    Context["UpBuyOrderDataSource"] = new JoinBillQueryDataProvider(queryPageParam);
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
            // Unlike GetDataSourceMain, this always sets firstSkipQuery to false and returns the
            // provider's table directly instead of storing the provider in Context.
            var queryPageParam = new JoinBillQueryPageParam();
            queryPageParam.BillType = BillType;
            queryPageParam.BillNumberID = BillNumberID;
            queryPageParam.OperatorID = SessionManager.EID;
            queryPageParam.ExecSql = "Web_SelectPcJoinQueryBill";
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
            // Repeats the relation lookup for parentBillInfo instead of reading upDic or downDic,
            // so the result reflects the database at call time.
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
                    // Only rows of the requested type count. isUpOrDown true keeps upstream rows
                    // (UpOrDown 0), and false keeps rows whose UpOrDown is exactly 1.
                    if (queryBillType == billType)
                    {
                        billNumberID = dr.Field<long>("BillNumberID");
                        upOrDown = dr.Field<int>("UpOrDown");
                        if ((isUpOrDown && upOrDown == 0) || (!isUpOrDown && upOrDown == 1))
                        {
                            // Each ID gets a leading comma, e.g. IDs 10 and 12 give ",10,12",
                            // which TrimStart turns into "10,12" before the query.
                            sb.Append("," + billNumberID);
                        }
                    }
                }

                if (sb.Length == 0)
                {
                    // When no row matches, the result is null rather than an empty table, so
                    // callers must handle null.
                    return null;
                }
               return GetDataSource(sb.ToString().TrimStart(','), queryBillType); ;

            }
        }
    }
}
