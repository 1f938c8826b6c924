/*
 * Prepares the linked-bills page for one subcontract bill. Initialize puts the bill identity, grid
 * size and a few settings into Context, then asks Web_SelectQueryBill_CheckUpAndDown for the bills
 * linked upstream (UpOrDown 0) or downstream (any other value). IDs are gathered per bill type in
 * upDic and downDic, and each group becomes a JoinBillQueryDataProvider under a type-specific
 * Context key. Later client requests use GetOneGridData, which filters the same lookup and passes
 * the result to GetDataSource, querying Web_SelectPcJoinQueryBill.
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
    public class SubcontractPQjoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// pageParams is read only after base.Initialize, and its bill type is written both as
        /// BillType and as billtypeint.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["BillNumberID"] = pageParams.BillNumberID;
            Context["BillType"] = pageParams.BillType;
            Context["billtypeint"] = pageParams.BillType;
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // This order matters. VisibleInit clears the flags and sources, and GetUpDownBillType
            // then sets the ones it finds. The other way round would hide every block.
            VisibleInit();
            GetUpDownBillType();
            // This gives an empty string when the sale-price limit setting is true, otherwise
            // ****.
            Context["ReportSettings_SalePrice"] = Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            Context["BackAffectsCompleteStatus"] = Config.UserConfigSetting.BackAffectsCompleteStatus;
            Context["IfDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            // This is true for any setting value other than the string "0".
            Context["ShowAllotMoney"] = Config.UserConfigSetting.IfUsePAllotCostPrice != "0";
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// Give each expected bill kind a false flag and a null source up front, so these Context
        /// keys are present even with no linked bills.
        /// </summary>
        private void VisibleInit()
        {
            Context["Up委外加工任务"] = false;
            Context["UpSubContractTaskDataSource"] = null;
            Context["Down委外加工质检单"] = false;
            Context["DownSubContractPQDataSource"] = null;
        }
        /// <summary>
        /// These fields hold bill type to comma-joined IDs. They are only ever added to, never
        /// reset.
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
                // A later row of a type already seen extends its string. For example, downstream
                // IDs 30 then 31 of type 9 give downDic[9] = "30,31". The flag key is "Up" or
                // "Down" joined to the row's BillName.
                foreach (DataRow dr in sql_result.AsEnumerable())
                {
                    var billtype = dr.Field<int>("BillType");
                    var billnumberid = dr.Field<long>("BillNumberID");
                    var UpOrDown = dr.Field<int>("UpOrDown");
                    var billname = dr.Field<string>("BillName");
                    // 0 means upstream. Any other value, not just 1, counts as downstream.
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

                if (upDic.Count > 0)
                {
                    Context["ShowUpBlock"] = true;
                    KeyValuePair<int, string>[] upArray = upDic.ToArray();
                    // index 0 is how GetDataSourceMain spots the first group. The downstream loop
                    // restarts at 0 too.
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
                // The grid grows to 520 when at least one side has nothing to show.
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }

                // With up > 0 and down = 0, ShowDownUpFreshButton is true and ShowUpFreshButton is
                // false. Every other case flips both.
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


                // With upDic {9:"30,31"} this gives [{"billtype":9,"billnumberid":"30,31"}]. The
                // trimmed trailing comma keeps the JSON valid, and an empty map gives [].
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
        /// Only the group with fristNumber 0 gets firstSkipQuery forced to false, and the others
        /// keep the default. Bill types outside the switch get no provider in Context, even though
        /// their flag may already be true.
        /// </summary>
        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            JoinBillQueryPageParam joinbillparam = new JoinBillQueryPageParam();
            joinbillparam.BillType = billtype;
            joinbillparam.BillNumberID = billnumberid;
            joinbillparam.OperatorID = SessionManager.EID;
            joinbillparam.ExecSql = "Web_SelectPcJoinQueryBill";
            if (fristNumber == 0)
            {
                joinbillparam.firstSkipQuery = false;
            }
            switch (billtype)
            {
                case (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE:
                    Context["UpSubContractTaskDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                case (int)BillType.SUBCONTRACT_QCBILL_VCHTYPE:
                    Context["DownSubContractPQDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This builds the same parameters as GetDataSourceMain but always with firstSkipQuery
        /// false, and returns the rows from GetQuery(false) instead of storing a provider.
        /// </summary>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            JoinBillQueryPageParam joinbillparam = new JoinBillQueryPageParam();
            joinbillparam.BillType = BillType;
            joinbillparam.BillNumberID = BillNumberID;
            joinbillparam.firstSkipQuery = false;
            joinbillparam.OperatorID = SessionManager.EID;
            joinbillparam.ExecSql = "Web_SelectPcJoinQueryBill";

            DbPagerDataSourceBase dataProvider = new JoinBillQueryDataProvider(joinbillparam);
            return dataProvider.GetQuery(false);

        }

        /// <summary>
        /// The parent bill's links are looked up again, and only rows of queryBillType are kept.
        /// isUpOrDown true keeps UpOrDown 0 and false keeps UpOrDown 1, so other nonzero values
        /// match neither.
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
                            // The leading commas are stripped by TrimStart below. For example, IDs
                            // 30 and 31 end as "30,31".
                            sb.Append("," + Billnumberid);
                        }
                    }
                }
                // null means no bill of that type lies in the requested direction.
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
