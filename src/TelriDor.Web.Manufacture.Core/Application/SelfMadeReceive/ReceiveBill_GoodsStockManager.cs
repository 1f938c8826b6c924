/*
 * Posts stock for a self-made receive bill under average costing by running three stored
 * procedures on the context's current transaction: a workshop quantity check, a workshop stock
 * subtraction, then a goods stock addition. Each procedure gets the entity's BillNumberID and
 * BillType. The other costing methods and the pre-verify hook do nothing and return true.
 */
using System;
using TelriDor.Web.Core.Billings.GoodsStocks;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public class ReceiveBill_GoodsStockManager : GoodsStockManager
    {
        public ReceiveBill_GoodsStockManager() : base() { }

        /// <summary>
        /// The check runs first, and the subtract and add run only when it returns true, so neither
        /// stock change starts after a failed check.
        /// </summary>
        public override bool AVE()
        {
            bool r = this.AVE_WorkShop_GoodStock_Check();
            if (r)
            {
                r = this.AVE_WorkShop_GoodStock_Substract();
                r = AVE_GoodsStock_Add();
            }
            return r;
        }

        //加
        private bool AVE_GoodsStock_Add()
        {
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@intBillNumberID", this.Entity.BillNumberID);
            para.Add("@intBillType", this.Entity.BillType);
            // Passing the context's transaction ties this addition to the same transaction as the
            // subtraction before it.
            this.dbContext.Execute("GP_Post_AVE_ReceiveBill_GoodsStock_Add", para, (this.dbContext as IORMContext).Transaction, commandType: CommandType.StoredProcedure);
            // No output parameters are read, so this step reports success once Execute returns.
            return true;
        }

        //减
        private bool AVE_WorkShop_GoodStock_Substract()
        {
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@intBillNumberID", this.Entity.BillNumberID);
            para.Add("@intBillType", this.Entity.BillType);
            // The output parameters start at 0 and an empty string, and the procedure fills them
            // in.
            para.AddOutParams("@intReturn", 0, DbType.Int32);
            para.AddOutParams("@strMsg", "", DbType.String);
            this.dbContext.Execute("GP_Post_AVE_ReceiveBill_WorkShop_Substract", para, (this.dbContext as IORMContext).Transaction, commandType: CommandType.StoredProcedure);

            int iRet = para.Get<int>("@intReturn");
            string strMsg = para.Get<string>("@strMsg");

            // Any nonzero return code counts as failure, and the procedure's message is passed to
            // ThrowStateError.
            if (iRet!=0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }

            return true;
        }

        private bool AVE_WorkShop_GoodStock_Check()
        {
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@intBillNumberID", this.Entity.BillNumberID);
            para.Add("@intBillType", this.Entity.BillType);
            para.AddOutParams("@intReturn", 0, DbType.Int32);
            para.AddOutParams("@strMsg", "", DbType.String);
            // Only checks quantity; the stock is changed by the subtract and add steps.
            this.dbContext.Execute("GP_Post_AVE_CheckQty_ReceiveBill_WorkShop", para, (this.dbContext as IORMContext).Transaction, commandType: CommandType.StoredProcedure);

            int iRet = para.Get<int>("@intReturn");
            string strMsg = para.Get<string>("@strMsg");

            if (iRet != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nothing is checked before verification for this bill type.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }

        /// <summary>
        /// FIFO, Specified and WeightedAVE post nothing for this bill type.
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
