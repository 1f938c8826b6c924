/*
 * Posts a subcontract material bill's stock effects under average costing by calling three stored
 * procedures inside the caller's database transaction: one checks quantities, one subtracts stock
 * and one records the subcontract side. The other costing overrides and BeforeVerify do no work
 * and return true. Each call passes the current entity's bill number ID and bill type, and the
 * subtract and subcontract calls also pass its poster.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.Exceptions;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    public class Subcontract_MaterialBill_GoodsStockManager : GoodsStockManager
    {
        public override bool AVE()
        {
            // The subtract and subcontract steps run only after the check passes.
            var result = AVE_GoodStock_Check(); 
            if (result)
            {
                result = AVE_GoodStock_Substract();
                // This step always returns true and replaces the subtract step's result in the
                // variable.
                result = AVE_Subcontract_Add();
            }

            return result;
        }

        bool AVE_Subcontract_Add()
        {
            var paras = new SqlDbParameters();
            paras.Add("@Poster", Entity.Poster);
            paras.Add("@intBillNumberID", Entity.BillNumberID);
            paras.Add("@intBillType", Entity.BillType);
            this.dbContext.Execute("GP_Post_AVE_MaterialBill_Subcontract", paras, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            return true;
        }

        bool AVE_GoodStock_Check()
        {
            var paras = new SqlDbParameters();
            paras.Add("@intBillNumberID", Entity.BillNumberID);
            paras.Add("@intBillType", Entity.BillType);
            // Both outputs are read back after the call; an @intReturn of 0 means the quantities
            // passed, and any other value sends @strMsg to ThrowStateError.
            paras.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            paras.AddOutParams("@strMsg", "", System.Data.DbType.String);
            this.dbContext.Execute("GP_Post_CheckQty_AVE_SubcontractMaterialBill", paras, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            var intReturn = paras.Get<int>("@intReturn");
            var strMsg = paras.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;
        }

        bool AVE_GoodStock_Substract()
        {
            var paras = new SqlDbParameters();
            paras.Add("@Poster", Entity.Poster);
            paras.Add("@intBillNumberID", Entity.BillNumberID);
            paras.Add("@intBillType", Entity.BillType);
            paras.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            paras.AddOutParams("@strMsg", "", System.Data.DbType.String);

            // Reports failure the same way as the check, through @intReturn and @strMsg.
            this.dbContext.Execute("GP_Post_AVE_SubcontractMaterialBill_Substract", paras, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            var intReturn = paras.Get<int>("@intReturn");
            var strMsg = paras.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;
        }

        public override bool BeforeVerify()
        {
            return true;
        }

        /// <summary>
        /// FIFO, Specified and WeightedAVE report success without touching the database, so only
        /// average costing changes stock here.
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
