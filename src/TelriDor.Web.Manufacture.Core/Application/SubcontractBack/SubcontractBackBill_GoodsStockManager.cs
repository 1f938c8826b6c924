/*
 * Posts a subcontract-back bill's stock movement under moving-average costing by running three
 * stored procedures in order on the inherited dbContext and its current transaction: a quantity
 * and state check, an addition into subcontract stock, then the removal of the goods. Each call is
 * keyed by the inherited Entity's bill number and bill type. The other costing overrides do no
 * work and report success.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.Web.Models;
using System;
using System.Data;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public class SubcontractBackBill_GoodsStockManager : GoodsStockManager  
    {
        public SubcontractBackBill_GoodsStockManager() { }

        public override bool AVE()
        {
            #region 【逻辑参考】移动平均法
            //1、库存检查（状态）、
            //2、进出库
            #endregion
            bool returnvalue = AVE_GoodStock_Check();
            // The add and subtract steps run only after the check passes; returnvalue ends up
            // holding the subtract result, since the add step always returns true.
            if (returnvalue)
            { 
                //进入委外仓库管理
                returnvalue = AVE_Subcontract_Add();
                //进行商品的出库操作
                returnvalue = AVE_GoodStock_Substract();

            }

            return returnvalue;
        }
        private bool AVE_GoodStock_Check()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter
                .Add("@intBillNumberID", Entity.BillNumberID)
                .Add("@intBillType", Entity.BillType)
                .AddOutParams("@intReturn", 0, System.Data.DbType.Int32)
                .AddOutParams("@strMsg", "", System.Data.DbType.String);

            // The procedure reports through @intReturn and @strMsg; any non-zero code is treated
            // as failure, with @strMsg as the error text.
            dbContext.Execute("GP_Post_CheckQty_AVE_SubcontractBackBill", parameter, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            int ireturn = parameter.Get<int>("@intReturn");
            string strMsg = parameter.Get<string>("@strMsg");
            //异常情况
            if (ireturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                // Reached only if ThrowStateError returns instead of throwing, in which case the
                // caller receives false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 商品出库
        /// </summary>
        /// <returns></returns>
        private bool AVE_GoodStock_Substract()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            // Beyond the key used by the check, this call also passes the poster, bill date and
            // @intSID from Entity.
            parameter
                .Add("@Poster", Entity.Poster)
                .Add("@intBillNumberID", Entity.BillNumberID)
                .Add("@intBillType", Entity.BillType)
                .Add("@datBillDate", Entity.BillDate)
                .Add("@intSID", Entity.SID)
                .AddOutParams("@intReturn", 0, System.Data.DbType.Int32)
                .AddOutParams("@strMsg", "", System.Data.DbType.String);

            dbContext.Execute("GP_Post_AVE_SubcontractBackBill_Substract", parameter, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            int ireturn = parameter.Get<int>("@intReturn");
            string strMsg = parameter.Get<string>("@strMsg");
            //异常情况
            if (ireturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }

            return true;
        }

        private bool AVE_Subcontract_Add()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter
                .Add("@Poster", Entity.Poster)
                .Add("@intBillNumberID", Entity.BillNumberID)
                .Add("@intBillType", Entity.BillType);

            // No output parameters are read here, so this step reports true whenever Execute
            // completes without throwing.
            dbContext.Execute("GP_Post_AVE_SubcontractBackBill_Add", parameter, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            return true;

        }
        /// <summary>
        /// There is no pre-verification work for this bill, so it always succeeds.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }

        /// <summary>
        /// FIFO, specified and weighted-average costing all return success without touching stock
        /// for this bill.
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
