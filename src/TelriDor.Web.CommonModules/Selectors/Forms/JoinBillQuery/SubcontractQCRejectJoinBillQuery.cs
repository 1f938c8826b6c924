/*
 * Builds the linked-bill view for one bill: it fills the page Context with the bill's parameters,
 * grid sizes and display settings, then looks up the bill's related upper and lower bills through
 * the Web_SelectQueryBill_CheckUpAndDown procedure. Related bill IDs are grouped by bill type into
 * upDic and downDic as comma-separated strings. Those groups drive the visibility flags, the data
 * providers built in GetDataSourceMain, the uplist and downlist JSON text, and the refresh-button
 * flags. VisibleInit must run before GetUpDownBillType so the flags found later replace its false
 * and null defaults. The web methods GetDataSource and GetOneGridData re-run the same queries on
 * demand for a single bill type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System.Text;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery
{
    public class SubcontractQCRejectJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            base.Context["BillNumberID"] = pageParams.BillNumberID;
            base.Context["BillType"] = pageParams.BillType;
            base.Context["billtypeint"] = pageParams.BillType;
            // Default grid size. GetUpDownBillType raises GridHeight to 520 when either the upper
            // or the lower group is empty, so these defaults must be set before it is called.
            base.Context["GridHeight"] = 220;
            base.Context["GridWidth"] = 1100;
            VisibleInit();
            GetUpDownBillType();

            // Empty string when the setting is on, otherwise a four-asterisk mask; the sale price
            // entry works the same way.
            base.Context["passWordText"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            base.Context["ReportSettings_SalePrice"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            base.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            base.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//是否开启双单位
            // Only the exact value "0" turns this off; any other value, including null, yields
            // true.
            base.Context["ShowAllotMoney"] = TelriDor.Web.Config.UserConfigSetting.IfUsePAllotCostPrice == "0" ? false : true;//是否开启采购分摊
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 初始化控件显示情况
        /// </summary>
        private void VisibleInit()
        {
            // The keys follow the "Up" or "Down" plus BillName pattern that GetUpDownBillType
            // writes, so a returned bill name replaces one of these defaults only if the names
            // match exactly.
            base.Context["Up委外加工质检单"] = false;
            base.Context["UpSubcontractQCDataSource"] = null;

            base.Context["Down委外加工任务"] = false;
            base.Context["DownSubcontractTaskDataSource"] = null;
        }

        /// <summary>
        /// Map each related bill type to its bill IDs joined by commas; both are filled only by
        /// GetUpDownBillType.
        /// </summary>
        private Dictionary<int, string> upDic = new Dictionary<int, string>();
        private Dictionary<int, string> downDic = new Dictionary<int, string>();

        public void GetUpDownBillType()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@BillNumberID", pageParams.BillNumberID);
                sqlDbParameters.Add("@BillType", pageParams.BillType);

                var dt = context.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", sqlDbParameters, null, null,
                    CommandType.StoredProcedure);

                // Any UpOrDown value other than 0 is treated as a lower bill.
                foreach (DataRow dr in dt.AsEnumerable())
                {
                    var billtype = dr.Field<int>("BillType");
                    var billnumberid = dr.Field<long>("BillNumberID");
                    var updown = dr.Field<int>("UpOrDown");
                    var billname = dr.Field<string>("BillName");

                    //上级单据
                    if (updown == 0)
                    {
                        base.Context["Up" + billname] = true;
                        if (upDic.ContainsKey(billtype))
                        {
                            // Repeated types accumulate, e.g. rows (828, 5) and (828, 9) leave
                            // upDic[828] as "5,9".
                            upDic[billtype] += ("," + billnumberid);
                        }
                        else
                        {
                            upDic.Add(billtype, billnumberid.ToString());
                        }
                    }
                    //下级单据
                    else
                    {
                        base.Context["Down" + billname] = true;
                        if (downDic.ContainsKey(billtype))
                        {
                            downDic[billtype] += ("," + billnumberid);
                        }
                        else
                        {
                            downDic.Add(billtype, billnumberid.ToString());
                        }
                    }
                }

                if (upDic.Count > 0)
                {
                    base.Context["ShowUpBlock"] = true;
                    // The loop index becomes fristNumber, so only the first up entry gets
                    // firstSkipQuery set to false; the down loop restarts its index at 0 and does
                    // the same.
                    var upArray = upDic.ToArray();
                    for (int i = 0; i < upArray.Length; i++)
                    {
                        var UBillType = upArray[i].Key;
                        var BillNumberIDStr = upArray[i].Value;
                        GetDataSourceMain(BillNumberIDStr, UBillType, i);
                    }
                }
                else
                {
                    base.Context["ShowUpBlock"] = false;
                }

                // Builds JSON text by concatenation, e.g. {828: "5,9"} gives
                // [{"billtype":828,"billnumberid":"5,9"}]; an empty map gives "[]" because TrimEnd
                // leaves the bracket alone.
                var sub = "[";
                foreach (var d in upDic)
                {
                    sub += "{\"billtype\":" + d.Key + ",\"billnumberid\":\"" + d.Value + "\"},";
                }
                base.Context["uplist"] = sub.TrimEnd(',') + "]";

                if (downDic.Count > 0)
                {
                    base.Context["ShowDownBlock"] = true;
                    var downArray = downDic.ToArray();
                    for (int j = 0; j < downArray.Length; j++)
                    {
                        var DBillType = downArray[j].Key;
                        var BillNumberIDStr = downArray[j].Value;
                        GetDataSourceMain(BillNumberIDStr, DBillType, j);
                    }
                }
                else
                {
                    base.Context["ShowDownBlock"] = false;
                }

                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    base.Context["GridHeight"] = 520;
                }

                // ShowDownUpFreshButton is true only when upper bills exist and no lower bills
                // exist; ShowUpFreshButton below is false in exactly that case, so the two flags
                // are always opposites.
                if (upDic.Count == 0 || (upDic.Count > 0 && downDic.Count > 0))
                {
                    base.Context["ShowDownUpFreshButton"] = false;
                }
                else
                {
                    base.Context["ShowDownUpFreshButton"] = true;
                }

                if (upDic.Count > 0 && downDic.Count == 0)
                {
                    base.Context["ShowUpFreshButton"] = false;
                }
                else
                {
                    base.Context["ShowUpFreshButton"] = true;
                }
            }

            // Built after the database context is disposed; it needs only downDic, so this works
            // outside the using block.
            var sub2 = "[";
            foreach (var d in downDic)
            {
                sub2 += "{\"billtype\":" + d.Key + ",\"billnumberid\":\"" + d.Value + "\"},";
            }
            base.Context["downlist"] = sub2.TrimEnd(',') + "]";
        }

        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            // firstSkipQuery stays at its default unless this is the first entry of its group.
            var jop = new JoinBillQueryPageParam();
            jop.BillType = billtype;
            jop.BillNumberID = billnumberid;
            jop.OperatorID = SessionManager.EID;
            jop.ExecSql = "Web_SelectQcRejectJoinQueryBill";
            if (fristNumber == 0)
            {
                jop.firstSkipQuery = false;
            }
            // Only types 828 and 801 get a provider stored in Context; any other type builds the
            // parameter object and then discards it.
            switch (billtype)
            {
                //存在上级单据委外加工质检单
                case 828:
                    base.Context["UpSubcontractQCDataSource"] = new JoinBillQueryDataProvider(jop);
                    break;
                //存在下级单据委外加工任务
                case 801:
                    base.Context["DownSubcontractTaskDataSource"] = new JoinBillQueryDataProvider(jop);
                    break;
            }
        }

        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            // Runs the rejection join query for a comma-separated ID list, with the skip flag off
            // so the query always executes.
            return new JoinBillQueryDataProvider(new JoinBillQueryPageParam() { BillNumberID = BillNumberID, BillType = BillType, firstSkipQuery = false, OperatorID = SessionManager.EID, ExecSql = "Web_SelectQcRejectJoinQueryBill" }).GetQuery(false);
        }

        /// <summary>
        /// 获取关联单据中指定类型的单据数据
        /// </summary>
        /// <param name="parentBillInfo">当前单据信息</param>
        /// <param name="queryBillType">要查询的关联单据类型</param>
        /// <param name="isUpOrDown">true 查询上级单据，false 查询下级单据</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetOneGridData(SelectQueryBillPageParam parentBillInfo, int queryBillType, bool isUpOrDown)
        {
            // Re-runs the up/down lookup and keeps the IDs of rows matching queryBillType whose
            // UpOrDown is 0 when isUpOrDown is true, or 1 when it is false; any other UpOrDown
            // value never matches.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@BillNumberID", parentBillInfo.BillNumberID);
                sqlDbParameters.Add("@BillType", parentBillInfo.BillType);

                var dt = context.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", sqlDbParameters, null, null, CommandType.StoredProcedure);
                StringBuilder sb = new StringBuilder();
                var billtype = 0;
                long billnumberid = 0;
                int updown = 0;
                foreach (DataRow dr in dt.AsEnumerable())
                {
                    billtype = dr.Field<int>("BillType");
                    if (queryBillType == billtype)
                    {
                        billnumberid = dr.Field<long>("BillNumberID");
                        updown = dr.Field<int>("UpOrDown");
                        if ((isUpOrDown && (updown == 0)) || (!isUpOrDown && updown == 1))
                        {
                            sb.Append("," + billnumberid);
                        }
                    }
                }
                // Returns null rather than an empty table when nothing matched. Otherwise IDs 5
                // and 9 build ",5,9", which is trimmed to "5,9" before the query.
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
