namespace TelriDor.Web.BillPublicService.PassVch
{
    using DbConnection;
    using TelriDor.Web.Models;

    /// <summary>
    /// Posting steps for self-made processing documents. Each step runs on the caller's IDbContext
    /// so that all of them can share one transaction.
    /// </summary>
    public interface ISelfMadeBillPassService
    {
        /// <summary>
        /// Updates the draft record for the document being posted, using the caller's connection.
        /// </summary>
        void Pass_UpdateDraft(IDbContext db, UpdateDraftEntity indexEntity);

        /// <summary>
        /// 自制加工单更新加工任务单数据
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="indexEntity">单据头实体</param>
        void Pass_UpdateSelfMadeTaskBill(IDbContext db, PassBillIndexEntity indexEntity);

        /// <summary>
        /// 自制材料序列号过帐
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过帐参数实体</param>
        void Post_Serial_SelfMadeMaterial(IDbContext db, SelfMadeSerialPostEntity serialEntity);

        /// <summary>
        /// 修改的时候自制材料序列号过帐
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过帐参数实体</param>
        void Post_AllModify_Serial_SelfMadeMaterial(IDbContext db, SelfMadeSerialPostEntity serialEntity);


        /// <summary>
        /// 自制成品序列号过账
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过账参数</param>
        void Post_Serial_SelfMadeProduct(IDbContext db, SelfMadeSerialPostEntity serialEntity);

        /// <summary>
        /// 修改的时候成品序列号过账
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过账参数实体</param>
        void Post_AllModify_Serial_SelfMadeProduct(IDbContext db, SelfMadeSerialPostEntity serialEntity);
    }
}
