using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.BillCodes
{
    /// <summary>
    /// 种子和单据编码相关操作
    /// </summary>
    public interface IBillCodeManager
    {
        #region 种子和单据编码相关操作

        /// <summary>
        /// 单据保存：更新种子表
        /// </summary>
        /// <param name="entity"></param>
        void SaveSeed(SaveSeedEntity entity);

        /// <summary>
        /// 单据保存：获取单据左号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity entity);

        /// <summary>
        /// 单据保存：获取单据左号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity entity, IDbContext db);

        /// <summary>
        /// 单据保存：总是获取自动生成单据号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        string AlwaysGetBillCode(GetBillCodeEntity entity);

        #endregion
    }
}
