/*
 * Posts stock for subcontract receive bills under the average-cost method. AVE runs three stored
 * procedures in order on the context's current transaction, each passed the bill's number ID and
 * type: a quantity check, then a subtraction, then a stock addition. The check and the subtraction
 * read an integer return code and a message from output parameters, and raise a state error when
 * the code is nonzero. The other costing-method hooks do no work and report success.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive {
    public class Subcontract_ReceiveBill_GoodsStockManager : GoodsStockManager {
        public Subcontract_ReceiveBill_GoodsStockManager() {
        }

        /// <summary>
        /// The subtraction and addition run only when the check returns true, and the method
        /// returns the addition's result.
        /// </summary>
        public override bool AVE() {
            bool isSucc = AVE_Subcontract_GoodStock_Check();
            if (isSucc) {
                isSucc = AVE_Subcontract_GoodStock_Substract();
                isSucc = AVE_GoodsStock_Add();
            }
            return isSucc;
        }
        private bool AVE_GoodsStock_Add() {
            SqlDbParameters pms = new SqlDbParameters();
            pms.Add("@intBillNumberID", Entity.BillNumberID);
            pms.Add("@intBillType", Entity.BillType);
            // No output parameters are read here, so this step reports success whenever Execute
            // returns.
            dbContext.Execute("GP_Post_AVE_SubcontractReceiveBill_GoodsStock_Add", pms, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            return true;
        }

        private bool AVE_Subcontract_GoodStock_Check() {
            SqlDbParameters pms = new SqlDbParameters();
            pms.Add("@intBillNumberID", Entity.BillNumberID);
            pms.Add("@intBillType", Entity.BillType);
            pms.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            pms.AddOutParams("@strMsg", "", System.Data.DbType.String);
            dbContext.Execute("GP_Post_AVE_CheckQty_ReceiveBill_Subcontract", pms, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            // The output values are read after Execute, once the procedure has filled them. A
            // return code of zero means the quantities passed.
            var res = pms.Get<int>("@intReturn");
            var msg = pms.Get<string>("@strMsg");
            if (res != 0) {
                BillHandleResultException.ThrowStateError(msg);
                return false;
            }
             
            return true;
        }
        
        private bool AVE_Subcontract_GoodStock_Substract() {
            SqlDbParameters pms = new SqlDbParameters();
            pms.Add("@intBillNumberID", Entity.BillNumberID);
            pms.Add("@intBillType", Entity.BillType);
            pms.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            pms.AddOutParams("@strMsg", "", System.Data.DbType.String);
            dbContext.Execute("GP_Post_AVE_ReceiveBill_Subcontract_Substract", pms, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            var res = pms.Get<int>("@intReturn");
            var msg = pms.Get<string>("@strMsg");
            if (res != 0) {
                BillHandleResultException.ThrowStateError(msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// BeforeVerify, FIFO, Specified and WeightedAVE all return true without touching the
        /// database, so within this class only AVE changes stock.
        /// </summary>
        public override bool BeforeVerify() {
            return true;
        }

        public override bool FIFO() {
            return true;
        }

        public override bool Specified() {
            return true;
        }

        public override bool WeightedAVE() {
            return true;
        }
    }
}
