/*
 * Checks that a VIP card, read inside the current transaction, is still active and applies to
 * branch sid.
 */
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using JalviTec.Standard;
namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        public void CheckVipApplyStype(int vipcardid, int sid)
        {
            // Zero or negative card ids skip every check.
            if (vipcardid > 0)
            {
                // Queries through the open transaction so rows written earlier in it are visible.
                dynamic vipcard = IDbContext.QueryFirstOrDefault("SELECT VipCardCode,deleted FROM dbo.Bas_VipCard WHERE ID=" + vipcardid, null, ((IORMContext)IDbContext).Transaction);
                if (vipcard == null)
                {
                    // An id with no matching card row passes without error.
                    return;
                }
                // Any nonzero deleted value is rejected, naming the card code.
                BillHandleResultException.ThrowError(Convert.ToInt32(vipcard.deleted) != 0, string.Format("会员卡【{0}】已被挂失或者停用，请确认！", vipcard.VipCardCode));
                // Branch applicability is decided by CheckVipCardApplyStype, called with 0 as its
                // third argument.
                BillHandleResultException.ThrowError(!CheckVipCardApplyStype(vipcardid, sid, 0), string.Format("会员卡【{0}】不适用于当前分支机构！", vipcard.VipCardCode));
            }
        }
    }
}
