/*
 * Checks that a membership card can be used: for a positive card id it reads the card row in the
 * current transaction, throws if the row is flagged deleted, then throws if CheckVipCardApplyStype
 * rejects it for sid.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 验证会员卡是否有效
        /// </summary>
        /// <param name="vipcardid"></param>
        /// <param name="sid"></param>
        public void CheckVipApplyStype(int vipcardid, int sid)
        {
            // Ids of zero or below mean no card, so nothing is checked.
            if (vipcardid > 0)
            {
                var vip = DbContext.QueryFirstOrDefault("SELECT VipCardCode,deleted FROM dbo.Bas_VipCard WHERE ID=@ID", new { ID = vipcardid }, DbContext.Transaction);
                // An id with no matching row passes without error.
                if (vip == null) return;
                BillHandleResultException.ThrowError(Convert.ToInt32(vip.deleted) != 0, $"会员卡【{vip.VipCardCode}】已被挂失或者停用，请确认！");

                // Runs only after the deleted check, so a stopped card reports that message first.
                BillHandleResultException.ThrowError(!CheckVipCardApplyStype(vipcardid,sid), $"会员卡【{vip.VipCardCode}】不适用于当前分支机构！");
            }
        }

      
    }
}
