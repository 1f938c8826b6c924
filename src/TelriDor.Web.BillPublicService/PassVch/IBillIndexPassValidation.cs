namespace TelriDor.Web.BillPublicService.PassVch
{
    using DbConnection;
    using TelriDor.Web.Models;

    /// <summary>
    /// 单据审核验证接口
    /// </summary>
    public interface IBillIndexPassValidation : Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 是否为草稿
        /// </summary>
        /// <param name="dbConn">数据库连接</param>
        /// <param name="entity">审批单据头实体</param>
        bool IsDraft(IDbContext dbConn, PassBillIndexEntity entity);

        /// <summary>
        /// 校验草稿的审核状态
        /// </summary>
        /// <param name="db">数据库连接</param>
        /// <param name="indexEntity">审批单据头实体</param>
        void Pass_CheckAuditState(IDbContext db, BillIndexEntity indexEntity);

        /// <summary>
        /// 检查草稿不可审核
        /// </summary>
        /// <param name="ifAudit"></param>
        void Pass_CheckAuditState(int ifAudit);

        /// <summary>
        /// 检查审核记录是否存在； 使用当前数据连接检查或查询它...
        /// </summary>
        /// <param name="context"></param>
        T Query<T>(DomainEntityContext<BillIndexEntity> context) where T : class, IBillIndexEntity, new();

        /// <summary>
        /// 检查当前用户是否有权限
        /// </summary>
        /// <param name="db">数据库连接</param>
        void Validation_AllowUser(IDbContext db);

        /// <summary>
        /// 检查做单日期，管理日期
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void CheckBillDate(IDbContext db, CheckBillDateEntity entity);

        /// <summary>
        /// 是否存在草稿数据
        /// </summary>
        /// <param name="dbConn">数据库连接</param>
        /// <param name="draftEntity">草稿参数实体</param>
        /// <param name="draft">是否为草稿标示 0正式单 1草稿</param>
        /// <returns>存在 返回false</returns>
        bool Exists(IDbContext dbConn, Bill_DraftEntity draftEntity,int draft = 1);

        /// <summary>
        /// 账户控制
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexEntity"></param>
        void AccountControl(IDbContext dbContext, PassBillIndexEntity indexEntity);
        /// <summary>
        /// 查询单ID是否存在
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexEntity"></param>
        /// <returns></returns>
        bool BillIsExists(IDbContext dbContext, IBillIndexEntity indexEntity);
    }
}
