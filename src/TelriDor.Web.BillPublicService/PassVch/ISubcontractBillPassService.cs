namespace TelriDor.Web.BillPublicService.PassVch
{
    using TelriDor.Web.Models;
    using DbConnection;

    /// <summary>
    /// 委外加工单审核过账业务
    /// </summary>
    public interface ISubcontractBillPassService
    {
        /// <summary>
        /// 更新核心草稿表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="indexEntity"></param>
        void Pass_UpdateDraft(IDbContext db, UpdateDraftEntity indexEntity);

        /// <summary>
        /// 委外加工单更新加工任务单数据
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="indexEntity">单据头实体</param>
        void Pass_UpdateSubcontractTaskBill(IDbContext db, PassBillIndexEntity indexEntity);

        /// <summary>
        /// 材料序列号过帐
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过帐参数实体</param>
        void Post_Serial_SubcontractMaterial(IDbContext db, SubcontractSerialPostEntity serialEntity);

        /// <summary>
        /// 修改的时候材料序列号过帐
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过帐参数实体</param>
        void Post_AllModify_Serial_SubcontractMaterial(IDbContext db, SubcontractSerialPostEntity serialEntity);


        /// <summary>
        /// 成品序列号过账
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过账参数</param>
        void Post_Serial_SubcontractProduct(IDbContext db, SubcontractSerialPostEntity serialEntity);

        /// <summary>
        /// 修改的时候成品序列号过账
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="serialEntity">序列号过账参数实体</param>
        void Post_AllModify_Serial_SubcontractProduct(IDbContext db, SubcontractSerialPostEntity serialEntity);
    }
}
