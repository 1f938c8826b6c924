/*
 * Builds the linked-bills page for one bill. Initialize fills Context and then calls the
 * Web_SelectQueryBill_CheckUpAndDown procedure, which lists upstream rows (UpOrDown 0) and
 * downstream rows (any other value). Those rows are grouped per bill type into comma-joined ID
 * strings in upDic and downDic. Each group becomes a JoinBillQueryDataProvider stored under a
 * Context key picked by bill type. Later client calls to GetOneGridData repeat the lookup for one
 * type and direction, and GetDataSource then queries Web_SelectQcRejectJoinQueryBill.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
namespace TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery
{
    public class SelfMadeQCRejectJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Every value read after base.Initialize comes from pageParams, so that call must come
        /// first.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["BillNumberID"] = pageParams.BillNumberID;
            Context["BillType"] = pageParams.BillType;
            Context["billtypeint"] = pageParams.BillType;
            // 220 suits a page that shows both the upper and the lower block. GetUpDownBillType
            // raises it to 520 when one side is empty, and also when both are.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // VisibleInit must run before GetUpDownBillType. It sets the flags to false and the
            // sources to null, and the lookup then switches on only what it finds. Swapping the
            // two calls would wipe the lookup's results.
            VisibleInit();
            GetUpDownBillType();
            // When the limit setting is true this gives an empty string, otherwise the mask ****.
            // The sale-price line below follows the same rule.
            Context["passWordText"] = Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReportSettings_SalePrice"] = Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            Context["BackAffectsCompleteStatus"] = Config.UserConfigSetting.BackAffectsCompleteStatus;
            Context["IfDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            Context["ShowAllotMoney"] = Config.UserConfigSetting.IfUsePAllotCostPrice != "0";
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// Default every known key to hidden with no data source, so the keys exist even when the
        /// lookup finds nothing of that kind.
        /// </summary>
        private void VisibleInit()
        {
            Context["Up生产质检单"] = false;
            Context["UpSelfMadePQDataSource"] = null;
            Context["Down生产任务"] = false;
            Context["DownSelfMadeTaskDataSource"] = null;
        }
        /// <summary>
        /// Map bill type to comma-joined IDs. Nothing clears these maps, so a second lookup on the
        /// same instance appends the IDs again.
        /// </summary>
        Dictionary<int, string> upDic = new Dictionary<int, string>();
        Dictionary<int, string> downDic = new Dictionary<int, string>();
        public void GetUpDownBillType()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters sales_param = new SqlDbParameters();
                sales_param.Add("@BillNumberID", pageParams.BillNumberID);
                sales_param.Add("@BillType", pageParams.BillType);
                DataTable sql_result = ctx.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", sales_param, null, null, System.Data.CommandType.StoredProcedure);
                // Rows of one type merge into one entry. For example, upstream rows (type 7, ID
                // 10) and (type 7, ID 12) leave upDic[7] as "10,12". The flag key is "Up" or
                // "Down" plus BillName, so it matches a key from VisibleInit only when the names
                // are identical.
                foreach (DataRow dr in sql_result.AsEnumerable())
                {
                    var billtype = dr.Field<int>("BillType");
                    var billnumberid = dr.Field<long>("BillNumberID");
                    var UpOrDown = dr.Field<int>("UpOrDown");
                    var billname = dr.Field<string>("BillName");
                    if (UpOrDown == 0)
                    {
                        Context["Up" + billname] = true;
                        if (upDic.ContainsKey(billtype))
                        {
                            upDic[billtype] = upDic[billtype] + "," + billnumberid;
                        }
                        else
                        {
                            upDic.Add(billtype, billnumberid.ToString());
                        }
                    }
                    else
                    {
                        Context["Down" + billname] = true;
                        if (downDic.ContainsKey(billtype))
                        {
                            downDic[billtype] = downDic[billtype] + "," + billnumberid;
                        }
                        else
                        {
                            downDic.Add(billtype, billnumberid.ToString());
                        }
                    }
                }

                // The index marks the first group. It restarts at 0 for the downstream loop, so
                // the first group on each side is treated alike.
                if (upDic.Count > 0)
                {
                    Context["ShowUpBlock"] = true;
                    KeyValuePair<int, string>[] upArray = upDic.ToArray();
                    for (int index = 0; index < upArray.Length; index++)
                    {
                        GetDataSourceMain(upArray[index].Value, upArray[index].Key, index);
                    }
                }
                else
                {
                    Context["ShowUpBlock"] = false;
                }
                if (downDic.Count > 0)
                {
                    Context["ShowDownBlock"] = true;
                    KeyValuePair<int, string>[] downArray = downDic.ToArray();
                    for (int index = 0; index < downArray.Length; index++)
                    {
                        GetDataSourceMain(downArray[index].Value, downArray[index].Key, index);
                    }
                }
                else
                {
                    Context["ShowDownBlock"] = false;
                }
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }

                // ShowDownUpFreshButton ends up true only when upstream bills exist and downstream
                // ones do not. ShowUpFreshButton below is always its opposite.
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


                // Build the JSON for client script by hand, for example
                // [{"billtype":7,"billnumberid":"10,12"}]. TrimEnd drops the comma after the last
                // object, and an empty map yields [].
                string upjsonlist = "[";
                foreach (KeyValuePair<int, string> kv in upDic)
                {
                    upjsonlist += $"{{\"billtype\":{kv.Key},\"billnumberid\":\"{kv.Value}\"}},";
                }
                Context["uplist"] = upjsonlist.TrimEnd(',') + "]";

                string downjsonlist = "[";
                foreach (KeyValuePair<int, string> kv in downDic)
                {
                    downjsonlist += $"{{\"billtype\":{kv.Key},\"billnumberid\":\"{kv.Value}\"}},";
                }
                Context["downlist"] = downjsonlist.TrimEnd(',') + "]";
            }
        }
        /// <summary>
        /// Set firstSkipQuery to false only when fristNumber is 0; otherwise it keeps the parameter
        /// class's default. Only the two bill types in the switch reach Context, and a provider is
        /// never built for any other type.
        /// </summary>
        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            JoinBillQueryPageParam joinbillparam = new JoinBillQueryPageParam();
            joinbillparam.BillType = billtype;
            joinbillparam.BillNumberID = billnumberid;
            joinbillparam.OperatorID = SessionManager.EID;
            joinbillparam.ExecSql = "Web_SelectQcRejectJoinQueryBill";
            if (fristNumber == 0)
            {
                joinbillparam.firstSkipQuery = false;
            }
            switch (billtype)
            {
                case (int)BillType.SELFMADE_TASKBILL_VCHTYPE:
                    Context["DownSelfMadeTaskDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                case (int)BillType.SELFMADE_QCBILL_VCHTYPE:
                    Context["UpSelfMadePQDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike GetDataSourceMain, this always clears firstSkipQuery and runs the query at once
        /// through GetQuery(false). BillNumberID may hold several comma-joined IDs.
        /// </summary>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            JoinBillQueryPageParam joinbillparam = new JoinBillQueryPageParam();
            joinbillparam.BillType = BillType;
            joinbillparam.BillNumberID = BillNumberID;
            joinbillparam.firstSkipQuery = false;
            joinbillparam.OperatorID = SessionManager.EID;
            joinbillparam.ExecSql = "Web_SelectQcRejectJoinQueryBill";

            DbPagerDataSourceBase dataProvider = new JoinBillQueryDataProvider(joinbillparam);
            return dataProvider.GetQuery(false);

        }

        /// <summary>
        /// isUpOrDown true selects rows with UpOrDown 0, and false selects rows with UpOrDown
        /// exactly 1. GetUpDownBillType, by contrast, counts any nonzero value as downstream.
        /// </summary>
        [WebMethod]
        public DataTable GetOneGridData(SelectQueryBillPageParam parentBillInfo, int queryBillType, bool isUpOrDown)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sales_param = new SqlDbParameters();
                sales_param.Add("@BillNumberID", parentBillInfo.BillNumberID);
                sales_param.Add("@BillType", parentBillInfo.BillType);
                DataTable sql_result = ctx.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", sales_param, null, null, System.Data.CommandType.StoredProcedure);
                StringBuilder sb = new StringBuilder();

                int Billtype = 0;
                long Billnumberid = 0;
                int UpOrDown = 0;
                foreach (DataRow dr in sql_result.AsEnumerable())
                {
                    Billtype = dr.Field<int>("BillType");
                    if (queryBillType == Billtype)
                    {
                        Billnumberid = dr.Field<long>("BillNumberID");
                        UpOrDown = dr.Field<int>("UpOrDown");
                        if ((isUpOrDown && UpOrDown == 0)
                            || (!isUpOrDown && UpOrDown == 1))
                        {
                            // Rows 10 and 12 give ",10,12", which TrimStart below turns into
                            // "10,12".
                            sb.Append("," + Billnumberid);
                        }
                    }
                }
                // When no row matches, the method returns null rather than an empty table.
                if (sb.Length == 0)
                {
                    return null;
                }
                else
                {
                    return GetDataSource(sb.ToString().TrimStart(','), queryBillType);
                }
            }
        }
    }
}
