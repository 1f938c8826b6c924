/*
 * Adjusts draft stock quantities for a bill by calling the GP_Deal_DraftQTY stored procedure, with
 * Add passing the "+" effect flag and Substract passing "-". Initialize must be called first to
 * store the database context. Both methods then run their call inside that context's current
 * transaction, so the adjustment commits or rolls back with the surrounding work.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Models;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 过账单据的库存处理
    /// </summary>
    public class BillDraftQtyStock : IBillDraftQtyStock
    {
        /// <summary>
        /// 数据库访问对象。
        /// </summary>
        protected IDbContext db { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public BillDraftQtyStock()
        {
        }
        /// <summary>
        /// 初始化数据库访问对象。
        /// </summary>
        /// <param name="dbContext"></param>
        public void Initialize(IDbContext dbContext)
        {
            // The context is kept for later calls; until this runs, db is null and Add or
            // Substract would fail at db.Execute.
            db = dbContext;
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="entity"></param>
        public void Add(BillIndexEntity entity)
        {
            // A null entity or a BillNumberID of zero or below is ignored silently, so no
            // procedure call is made.
            if (entity == null)
                return;
            if (entity.BillNumberID <= 0)
                return;
            var dbPar = new SqlDbParameters();
            dbPar.Add("@BillNumberID", entity.BillNumberID);
            dbPar.Add("@BillType", entity.BillType);
            // The "+" flag is the only difference from Substract, which sends "-" with the same
            // two bill keys.
            dbPar.Add("@EffectFlag", "+");
            // Passing db.Transaction enlists the call in whatever transaction the caller opened on
            // this context.
            db.Execute("GP_Deal_DraftQTY",
                                param: dbPar,
                                transaction: db.Transaction,
                                commandType: System.Data.CommandType.StoredProcedure);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entity"></param>
        public void Substract(BillIndexEntity entity)
        {
            if (entity == null)
                return;
            if (entity.BillNumberID <= 0)
                return;
            var dbPar = new SqlDbParameters();
            dbPar.Add("@BillNumberID", entity.BillNumberID);
            dbPar.Add("@BillType", entity.BillType);
            dbPar.Add("@EffectFlag", "-");
            db.Execute("GP_Deal_DraftQTY",
                                param: dbPar,
                                transaction: db.Transaction,
                                commandType: System.Data.CommandType.StoredProcedure);
        }
    }
}
