/*
 * Defines two in-memory data sources for the self-made order selector. The master source lists
 * orders through Web_LoadOrderIndexFromSelfMadeBill, and the detail source lists one order's lines
 * through Web_LoadOrderDetailFromSelfMadeBill. Both add the session operator and the two bill
 * types, and both build @ifCompute by the same rule. The controller creates the master first and
 * passes the detail source an order id taken from the master's first row. Both report names depend
 * only on OrderBillType. GetType tells the two apart, with 1 for the master and 2 for the detail.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelfMadeSelectOrder
{
    /// <summary>
    /// 自制品累计加工开单选单着指令单数据加载
    /// </summary>
    [Serializable]
    public class SelfMadeSelectOrderBillDataProvider : ReportMemoryDataSource<SelfMadeSelectOrderBillQueryParams>
    {
        public SelfMadeSelectOrderBillDataProvider(SelfMadeSelectOrderBillQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }

        protected override DataTable Query()
        {
            // Most strings pass through AsEmptyIfNull. SID, OrderState, IsIni and the two bill
            // types go in as they are.
            var paras = new SqlDbParameters();
            paras.Add("@OperatorId", SessionManager.EID);
            paras.Add("@orderBillType", queryParams.OrderBillType);
            paras.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            paras.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            paras.Add("@ReachDate", queryParams.ReachDate.AsEmptyIfNull());
            paras.Add("@SID", queryParams.SID);
            paras.Add("@KID", queryParams.KID.AsEmptyIfNull());
            paras.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            paras.Add("@BID", queryParams.BID.AsEmptyIfNull());
            paras.Add("@EID", queryParams.EID.AsEmptyIfNull());
            paras.Add("@did", queryParams.DID.AsEmptyIfNull());
            paras.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            paras.Add("@PID", queryParams.PID.AsEmptyIfNull());
            paras.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            paras.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            paras.Add("@OrderState", queryParams.OrderState);
            paras.Add("@IsIni", queryParams.IsIni);
            paras.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull());
            // The selector's own BillType is sent as @SourceBillType, while the referenced order's
            // type is sent as @orderBillType.
            paras.Add("@SourceBillType", queryParams.BillType);
            paras.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            paras.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // "0,1" is sent unless FromMRP is true and IfCompute has a value. With FromMRP true
            // and IfCompute null or "", "0,1" is still sent. With FromMRP true and IfCompute "1",
            // "1" is sent. From the controller, which leaves the "0" default, FromMRP true sends
            // "0".
            if (queryParams.FromMRP==false)
            {
                paras.Add("@ifCompute", "0,1");
            }
            else
            {
                if (queryParams.IfCompute.AsEmptyIfNull() == string.Empty)
                {
                    paras.Add("@ifCompute", "0,1");
                }
                else
                {
                    paras.Add("@ifCompute", queryParams.IfCompute);
                }
            }
            DataTable dt = null;
            using (var connection = DbContextFactory.Create())
            {
                // The table is filled inside the using block and returned after the connection is
                // disposed.
                dt = connection.QueryDataTable("Web_LoadOrderIndexFromSelfMadeBill",
                    paras, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }

        public override void SetQueryParams(SelfMadeSelectOrderBillQueryParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            // Every OrderBillType other than SUBCONTRACT_TASKBILL_VCHTYPE maps to "301".
            if (queryParams.OrderBillType != BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
                return "301";
            return "300";
        }


        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            // 1 marks the master list; the detail provider below returns 2.
            return 1;
        }
    }

    #region 单据明细

    /// <summary>
    /// 自制品累计加工开单选单着指令单数据加载
    /// </summary>
    [Serializable]
    public class SelfMadeSelectOrderBillDetailDataProvider : ReportMemoryDataSource<SelfMadeSelectOrderBillDetailQueryParams>
    {
        public SelfMadeSelectOrderBillDetailDataProvider(SelfMadeSelectOrderBillDetailQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }

        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            // With no order id, the result is a new DataTable with no columns and no rows, and no
            // database call is made.
            if (queryParams.BillNumberId.IsNullOrEmpty())
            {
                return dt;
            }
            var paras = new SqlDbParameters();
            // The order id is sent as the string held in BillNumberId, which the controller copies
            // from the master row.
            paras.Add("@intBillNumberID", queryParams.BillNumberId);
            paras.Add("@chvOperatorID", SessionManager.EID);
            paras.Add("@orderBilltype", queryParams.OrderBillType);
            paras.Add("@sourceBillType", queryParams.BillType);
            // Unlike the master query, most of these values go in without AsEmptyIfNull. Only the
            // defaulted fields are sure to be non-null.
            paras.Add("@PID", queryParams.PID);
            paras.Add("@ReachDate", queryParams.ReachDate);
            paras.Add("@OrderState", queryParams.OrderState);
            paras.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            paras.Add("@KID", queryParams.KID);
            // The same rule as the master query applies. IfCompute defaults to "0" and the
            // controller does not set it, so FromMRP true sends "0".
            if (queryParams.FromMRP == false)
            {
                paras.Add("@ifCompute", "0,1");
            }
            else
            {
               if(queryParams.IfCompute.AsEmptyIfNull()==string.Empty)
                {
                    paras.Add("@ifCompute", "0,1");
                }
                else
                {
                   paras.Add("@ifCompute", queryParams.IfCompute);
                }
            }
            using (var connection = DbContextFactory.Create())
            {
                // The table is returned from within the using block, so the connection is disposed
                // on return.
                return connection.QueryDataTable("Web_LoadOrderDetailFromSelfMadeBill",
                   paras, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(SelfMadeSelectOrderBillDetailQueryParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            if (queryParams.OrderBillType != BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
                return "301";
            return "300";
        }


        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 2;
        }
    }

    #endregion
}
