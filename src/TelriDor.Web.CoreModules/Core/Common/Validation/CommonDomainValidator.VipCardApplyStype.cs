/*
 * Decides whether a VIP card can be used at a given store. It first reads the store's TypeId, then
 * runs one SQL check that returns 1 when the card is marked for all stores or when its listed
 * stores match ids from F_BaseGetAllManagerBaseTypeId for that type and operator. The result is
 * true only when that check returns 1.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 公共模块下的主单相关业务校验类
    /// </summary>
    public partial class CommonDomainValidator
    {
        #region private methods
        /// <summary>
        /// 检查会员卡适用门店规则是否匹配
        /// </summary>
        /// <param name="vipCardId"> 会员卡Id </param>
        /// <param name="sid"> 需要检查的门店Id </param>
        /// <param name="OperatorId"> 操作人账套 </param>
        /// <returns> 是否匹配。true=匹配；false=不匹配</returns>
        private bool CheckVipCardApplyStype(int vipCardId, int sid, int OperatorId = 0)
        {
            // An operator of 0 means none was passed, so the session's EID is used instead.
            if (OperatorId == 0)
            {
                OperatorId = SessionManager.EID;
            }
            string typeId = this.IDbContext.QueryFirstOrDefault("SELECT TypeId FROM dbo.Bas_SType WHERE SID=" + sid, null, this.IDbContext.Transaction).TypeId;
            // A null TypeId is sent as an empty string, and both queries run in the context's
            // current transaction.
            return this.IDbContext.QueryFirstOrDefault("IF EXISTS(SELECT TOP 1 1 FROM dbo.Bas_VipCard WHERE isApplyAllStype = 1 AND ID = @VipCardId)\r\n"
                + "\tOR EXISTS(SELECT TOP 1 1 FROM dbo. Bas_VipCard_ApplyStype s INNER JOIN dbo.F_BaseGetAllManagerBaseTypeId(@TypeId,11,@OperatorId) f\r\n"
                + "ON f.id = s.sid WHERE VipId = @VipCardId )\r\n\tSELECT 1 AS re\r\nELSE\r\n\tSELECT 0 AS re ",
                new { VipCardId = vipCardId, TypeId = typeId ?? "", OperatorId = OperatorId.ToString() },
                this.IDbContext.Transaction).re == 1;
        }
        #endregion
    }
}
