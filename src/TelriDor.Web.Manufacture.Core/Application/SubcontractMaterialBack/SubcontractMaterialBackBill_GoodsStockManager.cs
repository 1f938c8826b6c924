/*
 * Posts stock for a subcontract material-back bill by overriding the steps of GoodsStockManager.
 * Only AVE does work. It calls three stored procedures in order, each keyed by Entity.BillNumberID
 * and Entity.BillType and each run inside dbContext.Transaction: a check, a subtraction and an
 * addition. BeforeVerify, FIFO, Specified and WeightedAVE return true without touching the
 * database.
 */
using System;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{
    public class SubcontractMaterialBackBill_GoodsStockManager :  GoodsStockManager
    {
        /// <summary>
        /// The check runs first. If it returns false, neither write procedure runs and false is
        /// returned. If it passes, the subtract result is replaced by the add result, and the add
        /// step always returns true.
        /// </summary>
        public override bool AVE()
        {
            var result = this.AVE_SubContract_GoodStock_Check();
            if(result)
            {
                result = this.AVE_SubContract_GoodStock_Substract();
                result = this.AVE_GoodsStock_Add();
            }
            return result;          
        }

        private bool AVE_SubContract_GoodStock_Check()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", this.Entity.BillNumberID);
            parameters.Add("@intBillType", this.Entity.BillType);
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);

            // Runs on the caller's open transaction, so it shares the posting's unit of work.
            this.dbContext.Execute("GP_Post_CheckQty_AVE_SubContractMaterialBack",
                                           parameters,
                                           this.dbContext.Transaction,
                                           commandType: CommandType.StoredProcedure);
            // The output values are read only after Execute has returned.
            int iTaskReturn = parameters.Get<int>("@intReturn");
            string strMsg = parameters.Get<string>("@strMsg");
            if (iTaskReturn != 0)
            {
                 BillHandleResultException.ThrowStateError(strMsg);
                 // Reached only if ThrowStateError returns instead of throwing.
                 return false; 
            }
            return true;
        }

        /// <summary>
        /// Same parameter and return-code pattern as the check, against the subtraction procedure.
        /// </summary>
        private bool AVE_SubContract_GoodStock_Substract()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", this.Entity.BillNumberID);
            parameters.Add("@intBillType", this.Entity.BillType);
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);

            this.dbContext.Execute("GP_Post_AVE_Subcontract_MaterialBackBill_Substract",
                                           parameters,
                                           this.dbContext.Transaction,
                                           commandType: CommandType.StoredProcedure);
            int iTaskReturn = parameters.Get<int>("@intReturn");
            string strMsg = parameters.Get<string>("@strMsg");
            if (iTaskReturn != 0)
            {
                 BillHandleResultException.ThrowStateError(strMsg);
                 return false; 
            }
            return true;
        
        }

        /// <summary>
        /// Declares no output parameters, so no status is inspected; a failure can surface only as
        /// an exception from Execute.
        /// </summary>
        private bool AVE_GoodsStock_Add()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", this.Entity.BillNumberID);
            parameters.Add("@intBillType", this.Entity.BillType);

            this.dbContext.Execute("GP_Post_AVE_SubContractMaterialBackBill_GoodsStock_Add",
                                           parameters,
                                           this.dbContext.Transaction,
                                           commandType: CommandType.StoredProcedure);
            return true;
        
        }

        /// <summary>
        /// No pre-verification for this bill; always returns true.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }

        /// <summary>
        /// FIFO, Specified and WeightedAVE each return true and post nothing.
        /// </summary>
        public override bool FIFO()
        {
            return true;
        }

        public override bool Specified()
        {
            return true;
        }

        public override bool WeightedAVE()
        {
            return true;
        }
    }
}
