/*
 * Posts a subcontract return bill's header by passing its fields to a stored procedure on the base
 * manager's database context. It then turns the procedure's return code and message into a
 * ResultOutput. Verification before posting always passes, and the session supplies only the
 * posting user's id.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using System;
using System.Data;
using TelriDor.Web.Core.Billings.ListTable;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public class SubContractBackBill_ListTableManager : ListTableManager
    {
        protected ITelriDorSession session { get; set; }
        public SubContractBackBill_ListTableManager(ITelriDorSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Returns true unconditionally, so nothing blocks verification of this bill type.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }


        /// <summary>
        /// Records the bill header totals in the ledger; entity must be a
        /// SubcontractBackBillIndex_Entity or an ArgumentException is thrown.
        /// </summary>
        public override ResultOutput Post<TEntity>(TEntity entity)
        {
            var bill = entity as SubcontractBackBillIndex_Entity;
            // The cast yields null both for a null entity and for an entity of another type, so
            // both cases reach the same exception.
            if (bill == null)
                throw new ArgumentException(string.Format("Argument  {0} Is NULL", "SubcontractBackBillIndex_Entity"));

            ResultOutput result = new ResultOutput();
            SqlDbParameters parameter = new SqlDbParameters();
            // The two output parameters are appended last and read back after Execute; their
            // initial values 0 and an empty string are only defaults for the outputs.
            parameter
            .Add("@Poster", session.UserId)
            .Add("@intBillNumberID", bill.BillNumberID)
            .Add("@intBillType", bill.BillType)
            .Add("@datBillDate", bill.BillDate)
            .Add("@intBID", bill.BID)
            .Add("@intDID", bill.DID)
            .Add("@intEID", bill.EID)
            .Add("@intSID", bill.SID)//委外加工员
            .Add("@intCID", bill.CID)
            .Add("@intAID", bill.AID)
            .Add("@intIfMulAccount", bill.IfMulAccount)
            .Add("@intPeriod", bill.Period)
            .Add("@decTotalFee", bill.TotalFee)
            .Add("@decNTotalFee", bill.NTotalFee)
            .Add("@decOtherFee", bill.OtherFee)
            .Add("@decNOtherFee", bill.NOtherFee)
            .Add("@decTotalMoney", bill.TotalMoney)
            .Add("@decNTotalMoney", bill.NTotalMoney)
            .Add("@decTaxMoney", bill.TaxMoney)
            .Add("@decNTaxMoney", bill.NTaxMoney)
            .Add("@decProcessingCosts", bill.ProcessingCosts)
            .Add("@NProcessingCosts", bill.NProcessingCosts)
            .Add("@decTotalInMoney", bill.TotalInMoney)
            .Add("@decNTotalInMoney", bill.NTotalInMoney)
            .Add("@decPreferenceMoney", bill.PreferenceMoney)
            .Add("@decNPreferenceMoney", bill.NPreferenceMoney)
            .AddOutParams("@intReturn", 0, System.Data.DbType.Int32)
            .AddOutParams("@strMsg", "", System.Data.DbType.String);

            // Shares the caller's transaction, so the header posting commits or rolls back
            // together with the stock steps.
            dbContext.Execute("GP_Post_ListTable_SubContractBackBill", parameter, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            // Any nonzero @intReturn, for example 1 or -1, is treated as failure; only 0 means
            // success.
            int ireturn = parameter.Get<int>("@intReturn");
            string strMsg = parameter.Get<string>("@strMsg");
            //异常情况
            if (ireturn != 0)
            {
                // No exception is thrown here, so the caller must check Code and decide whether to
                // roll back the shared transaction.
                result = new ResultOutput()
                {
                    Code = "ERROR",
                    Msg = strMsg
                };
                return result;
            }

            // Success carries an empty message.
            result.Success("");
            return result;
        }
    }
}
