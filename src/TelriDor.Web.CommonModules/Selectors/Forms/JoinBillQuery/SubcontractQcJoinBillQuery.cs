/*
 * Sets up the linked-bills page for one subcontract bill, splitting linked bills into upstream
 * (UpOrDown 0) and downstream (any other value). Initialize resets the flags and data sources,
 * then groups the rows from Web_SelectQueryBill_CheckUpAndDown into comma-joined IDs per bill
 * type. Each group becomes a JoinBillQueryDataProvider that runs Web_SelectQCJoinQueryBill, stored
 * under one of three type-specific Context keys. For later client requests, GetOneGridData filters
 * the same lookup, and GetDataSource calls Web_SelectQCJoinQueryBill directly.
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
    public class SubcontractQcJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Everything read after base.Initialize comes from pageParams.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["BillNumberID"] = pageParams.BillNumberID;
            // BillType is stored as a string here, while billtypeint keeps the integer. Client
            // code reading BillType gets text.
            Context["BillType"] = pageParams.BillType.ToString();
            Context["billtypeint"] = pageParams.BillType;
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // VisibleInit must come first, because GetUpDownBillType only switches flags on and
            // fills sources. Running it afterwards would erase those results.
            VisibleInit();
            GetUpDownBillType();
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
        /// Three kinds are defaulted: one upstream and two downstream, each hidden with a null
        /// source, so the keys exist before any lookup.
        /// </summary>
        private void VisibleInit()
        {
            Context["Up委外加工送检单"] = false;
            Context["UpSubcontractPQDataSource"] = null;
            Context["Down委外完工验收单"] = false;
            Context["DownSubcontractReceiveDataSource"] = null;
            Context["Down委外加工质检拒收单"] = false;
            Context["DownSubcontractQCRejectDataSource"] = null;
        }
        /// <summary>
        /// These fields hold bill type to comma-joined IDs. They are filled by GetUpDownBillType
        /// and never emptied.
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
                // Rows sharing a bill type accumulate. For example, upstream IDs 4 and 6 of type 3
                // leave upDic[3] as "4,6", and each row also sets the "Up" or "Down" flag named
                // after its BillName.
                foreach (DataRow dr in sql_result.AsEnumerable())
                {
                    var billtype = dr.Field<int>("BillType");
                    var billnumberid = dr.Field<long>("BillNumberID");
                    var UpOrDown = dr.Field<int>("UpOrDown");
                    var billname = dr.Field<string>("BillName");
                    // Only 0 is upstream. Every other value, not just 1, goes downstream.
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

                // Passing the loop index lets GetDataSourceMain treat index 0 specially. The
                // downstream loop restarts at 0, so both sides have a first group.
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
                // Height goes to 520 if either side is empty, including when both are.
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    Context["GridHeight"] = 520;
                }

                // ShowDownUpFreshButton is true only for "upstream yes, downstream no", and
                // ShowUpFreshButton below is false in exactly that case.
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


                // This is JSON built by string concatenation, such as
                // [{"billtype":3,"billnumberid":"4,6"}]. TrimEnd strips the last separator, and no
                // entries gives [].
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
        /// firstSkipQuery is forced to false only for fristNumber 0, and later groups keep the
        /// parameter's default. Three bill types map to Context keys, and any other type is dropped
        /// after the parameters are built.
        /// </summary>
        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            JoinBillQueryPageParam joinbillparam = new JoinBillQueryPageParam();
            joinbillparam.BillType = billtype;
            joinbillparam.BillNumberID = billnumberid;
            joinbillparam.OperatorID = SessionManager.EID;
            joinbillparam.ExecSql = "Web_SelectQCJoinQueryBill";
            if (fristNumber == 0)
            {
                joinbillparam.firstSkipQuery = false;
            }
            switch (billtype)
            {

                case (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE:
                    Context["UpSubcontractPQDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                case (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                    Context["DownSubcontractReceiveDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                case (int)BillType.SUBCONTRACT_REJECTBILL_VCHTYPE:
                    Context["DownSubcontractQCRejectDataSource"] = new JoinBillQueryDataProvider(joinbillparam);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// This queries the procedure directly rather than through a provider. A null or empty
        /// BillNumberID returns an empty table without touching the database, and a comma-joined
        /// list such as "4,6" is passed as one parameter.
        /// </summary>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            DataTable t = new DataTable();
            if (string.IsNullOrEmpty(BillNumberID))
            {
                return t;
            }
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sales_order = new SqlDbParameters();
                sales_order.Add("@OperatorID", SessionManager.EID);
                sales_order.Add("@BillNumberID", BillNumberID);
                sales_order.Add("@BillType", BillType);
                t = ctx.QueryDataTable("Web_SelectQCJoinQueryBill", sales_order, null, null, System.Data.CommandType.StoredProcedure);
            }
            return t;
        }

        /// <summary>
        /// This repeats the link lookup for the parent bill and keeps rows of queryBillType only.
        /// isUpOrDown true keeps UpOrDown 0 and false keeps exactly 1.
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
                            // IDs 4 and 6 build ",4,6", and TrimStart below reduces it to "4,6".
                            sb.Append("," + Billnumberid);
                        }
                    }
                }
                // No match yields null, unlike GetDataSource's empty table for an empty ID string.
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
