/*
 * Posts a material bill's stock effects through stored procedures that run on the inherited
 * dbContext inside its current transaction. Weighted-average posting goes through AVE. AVE first
 * runs a check procedure, and only if that passes does it subtract stock and then add workshop
 * in-process quantity. Each procedure is keyed by the BillNumberID and BillType of the inherited
 * Entity. A non-zero @intReturn from the check or the subtraction is passed with @strMsg to
 * BillHandleResultException.ThrowStateError. BeforeVerify, FIFO and Specified do nothing and
 * return true.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Models;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// 库存管理
    /// </summary>
    public class MaterialBill_GoodsStockManager : GoodsStockManager
    {
        /// <summary>
        /// 库存管理
        /// </summary>
        public MaterialBill_GoodsStockManager()
        {

        }

        public override bool BeforeVerify()
        {
            return true;
        }

        public override bool AVE()
        {
            // When the check fails, neither the subtraction nor the workshop step runs.
            var success = AVE_GoodStock_Check();
            if (success)
            {
                success = AVE_GoodStock_Substract();
                // This runs after the subtraction whether or not the subtraction succeeded, and
                // its result replaces the value that is returned.
                success = AVE_WorkShop_Add();
            }
            return success;
        }

        /// <summary>
        /// 检查(仓库是否允许出负库存)
        /// </summary>
        /// <returns></returns>
        private bool AVE_GoodStock_Check()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", Entity.BillNumberID);
            parameters.Add("@intBillType", Entity.BillType);
            // The procedure writes these output parameters, and 0 in @intReturn means the bill
            // passed the check.
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);

            dbContext.Execute("GP_Post_CheckQty_AVE_SelfMadeMaterialBill", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);

            // The output values can only be read after Execute has returned.
            int result = parameters.Get<int>("@intReturn");
            string message = parameters.Get<string>("@strMsg");
            if (result != 0)
            {
                BillHandleResultException.ThrowStateError(message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 月加权法
        /// </summary>
        /// <returns></returns>
        private bool AVE_GoodStock_Substract()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@Poster", Entity.Poster);
            parameters.Add("@intBillNumberID", Entity.BillNumberID);
            parameters.Add("@intBillType", Entity.BillType);
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            // This uses the same return-code convention as the check step, and it also passes
            // Poster to the procedure.
            parameters.AddOutParams("@strMsg", "", DbType.String);

            dbContext.Execute("GP_Post_AVE_SelfMadeMaterialBill", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);

            int result = parameters.Get<int>("@intReturn");
            string message = parameters.Get<string>("@strMsg");
            if (result != 0)
            {
                BillHandleResultException.ThrowStateError(message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// 增加工序在制量
        /// </summary>
        /// <returns></returns>
        private bool AVE_WorkShop_Add()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@Poster", Entity.Poster);
            parameters.Add("@intBillNumberID", Entity.BillNumberID);
            parameters.Add("@intBillType", Entity.BillType);

            // No output parameters are registered here, so this step reports no return code and
            // the method always returns true.
            dbContext.Execute("GP_Post_AVE_SelfMadeMaterialBill_WorkShop", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);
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
            // Weighted-average posting uses the same check, subtract and workshop sequence as AVE.
            return AVE();
        }

    }

}
