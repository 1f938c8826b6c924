/*
 * Posts stock for a material-back bill on the AVE costing path through three stored procedures.
 * They run in the caller's transaction, and each is keyed by the bill's number and type. A
 * workshop quantity check runs first. Only if it passes are workshop stock reduced and then goods
 * stock increased, in that order. The other costing overrides and BeforeVerify do no work and
 * report success.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;

using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    public class MaterialBackBill_GoodsStockManager : GoodsStockManager
    {
        /// <summary>
        /// The returned value is the one from AVE_GoodsStock_Add. A nonzero return code from the
        /// check or the subtraction is handed to BillHandleResultException.ThrowStateError together
        /// with the procedure's message.
        /// </summary>
        public override bool AVE()
        {
            bool result = AVE_WorkShop_GoodStock_Check();
            if (result)
            {
                result = AVE_WorkShop_GoodStock_Substract();
                result = AVE_GoodsStock_Add();
            }
            return result;
        }
        bool AVE_WorkShop_GoodStock_Check()
        {
            SqlDbParameters dbParameter = new SqlDbParameters();
            dbParameter.Add("@intBillNumberID", Entity.BillNumberID);
            dbParameter.Add("@intBillType", Entity.BillType);
            dbParameter.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameter.AddOutParams("@strMsg", "", DbType.String);
            dbContext.Execute("GP_Post_CheckQty_AVE_SelfMadeMaterial_WorkShop", dbParameter, dbContext.Transaction, null, CommandType.StoredProcedure);
            int intReturn = dbParameter.Get<int>("@intReturn");
            string strMsg = dbParameter.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Uses the same return-code contract as the check, so its output values are read and
        /// handled the same way.
        /// </summary>
        bool AVE_WorkShop_GoodStock_Substract()
        {
            SqlDbParameters dbParameter = new SqlDbParameters();
            dbParameter.Add("@intBillNumberID", Entity.BillNumberID);
            dbParameter.Add("@intBillType", Entity.BillType);
            dbParameter.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameter.AddOutParams("@strMsg", "", DbType.String);
            dbContext.Execute("GP_Post_AVE_MaterialBackBill_WorkShop_Substract", dbParameter, dbContext.Transaction, null, CommandType.StoredProcedure);
            int intReturn = dbParameter.Get<int>("@intReturn");
            string strMsg = dbParameter.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Reads no output parameters and returns true once the procedure call completes.
        /// </summary>
        bool AVE_GoodsStock_Add()
        {
            SqlDbParameters dbParameter = new SqlDbParameters();
            dbParameter.Add("@intBillNumberID", Entity.BillNumberID);
            dbParameter.Add("@intBillType", Entity.BillType);
            dbContext.Execute("GP_Post_AVE_MaterialBackBill_GoodsStock_Add", dbParameter, dbContext.Transaction, null, CommandType.StoredProcedure);
            return true;
        }

        /// <summary>
        /// BeforeVerify, FIFO, Specified and WeightedAVE do nothing for this bill and return true.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }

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
