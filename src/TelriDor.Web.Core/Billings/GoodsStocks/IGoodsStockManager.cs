using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Billings.GoodsStocks
{
    /// <summary>
    /// Only BillDate is added to the pass index entity. The constructor forwards the bill type and
    /// number unchanged.
    /// </summary>
    [Serializable]
    public class GoodsStockEntity : PassBillIndexEntity
    {
        public GoodsStockEntity(int billType, long billNumberID) : base(billType, billNumberID)
        {

        }

        public DateTime BillDate { get; set; }
    }


    public interface IBillDraftQtyStock : IBillBaseServiceManager, ITransientDependency
    {
        void Add(BillIndexEntity queryParams);

        void Substract(BillIndexEntity queryParams);
    }


    public interface IGoodsStockManager: IBillBaseServiceManager, ITransientDependency
    {
        GoodsStockEntity Entity { get; set; }
        bool BeforeVerify();
        bool Execute();
    }

    /// <summary>
    /// 进销存入口
    /// </summary>
    public abstract class GoodsStockManager:IGoodsStockManager
    {

        public GoodsStockEntity Entity { get; set; }

        protected IDbContext dbContext { get; set; }

        public void Initialize(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// get costing by database
        /// </summary>
        /// <returns></returns>
        protected virtual CostType CostingType()
        {
            // Value is cast to INT, so a non-numeric setting makes the query fail. It runs in the
            // current transaction.
            var sqlText = @"SELECT CAST(Value as INT) as CostingType FROM Sys_Userconfig where ConfigName='costing'";

            return (CostType)(dbContext.ExecuteScalar<int>(sqlText, null, dbContext.Transaction));
        }

        #region Method
        /// <summary>
        /// 前提
        /// </summary> 
        public abstract bool BeforeVerify();

        /// <summary>
        /// 先进先出
        /// </summary>
        public abstract bool FIFO();

        public abstract bool Specified();

        /// <summary>
        /// 加权平均
        /// </summary>
        public abstract bool WeightedAVE();

       /// <summary>
       /// 移动加权
       /// </summary>
        public abstract bool AVE();

        public bool Execute()
        {
            // When BeforeVerify fails, the cost method is never read and InOutStockTable is
            // skipped.
            if (!this.BeforeVerify())
            {
                return false;
            }


            var hr = CostingType();

            var passed = true;
            // 预设 runs AVE, then FIFO, then Specified. The first false stops the rest and skips
            // InOutStockTable. 加权 and 移动加权 both use AVE. A value matching no branch leaves passed
            // true, so only InOutStockTable runs.
            if (((hr == CostType.移动加权) || (hr == CostType.WeightedAVE) || (hr == CostType.预设)) && passed)
            {
                passed = AVE();
            }

            if ((((hr == CostType.First) || (hr == CostType.预设))) && passed)
            {
                passed = FIFO();
            }

            if (((hr == CostType.Specified) || (hr == CostType.预设)) && passed)
            {
                passed =Specified();
            }

            if (passed)
                InOutStockTable();


            return passed;
        }



        /// <summary>
        /// 出入库表操作
        /// </summary>
        /// <returns></returns>
        public virtual bool InOutStockTable()
        {
            // Default does nothing. Execute ignores this return value.
            return true;
        }
        #endregion


    }
}
