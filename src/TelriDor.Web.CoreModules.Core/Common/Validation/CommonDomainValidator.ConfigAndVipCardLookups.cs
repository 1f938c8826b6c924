/*
 * Three private lookups for the validator, each run through DbContext inside the current
 * DbContext.Transaction: whether a store may modify its initial data, the system base currency ID,
 * and whether a VIP card applies to a store.
 */
using System;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 公共领域验证类，主要做数据层相关的验证
    /// </summary>
    public partial class CommonDomainValidator
    {
        private bool GetIniSflag(int sid)
        {
            var obj = DbContext.QueryFirstOrDefault("SELECT top 1 U.Value FROM dbo.Sys_SType_Config C,dbo.Sys_SType_UserConfig U  WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID =" + sid, null, DbContext.Transaction);
            // A missing row or a stored value of 0 both count as not allowed.
            var objvalue = obj == null || Convert.ToInt32(obj.Value) == 0;
            // The result is true only when a matching row exists with a nonzero value.
            return !objvalue;
        }

        /// <summary>
        /// 获取系统本位币
        /// </summary>
        /// <returns></returns>
        private int GetSysBaseAccountCurrency()
        {
            // The system base currency is the ac_currency row flagged Sysrow=1.
            var obj = DbContext.QueryFirstOrDefault("SELECT distinct cid,usercode,fullname,basistype,Sysrow,dbo.F_RoundExchangeRate(rate) as rate FROM ac_currency where Sysrow=1", null, DbContext.Transaction);
            // Returns 0 when no currency is flagged as the base currency.
            return obj == null ? 0 : obj.cid;
        }

        /// <summary>
        /// 检查会员卡类型是否适用该门店
        /// </summary>
        /// <param name="vipCardId">会员卡ID</param>
        /// <param name="sid">门店</param>
        /// <param name="OperatorId">操作员ID，默认取当前登录操作员</param>
        /// <returns></returns>
        private bool CheckVipCardApplyStype(int vipCardId, int sid, int OperatorId = 0)
        {
            // An operator ID of 0 means the operator signed in to the current session.
            if (OperatorId == 0) {
                OperatorId = SessionManager.EID;
            }
            //获取单据门店所属门店管理
            string stypeTypeId = DbContext.QueryFirstOrDefault("SELECT TypeId FROM dbo.Bas_SType WHERE SID=" + sid + "", null, DbContext.Transaction).TypeId;
            //首先条件实际可以使用门店管理进行过滤，其次如果会员卡没有适用当前门店管理，那么就直接退出，不往下做了
            var re = DbContext.QueryFirstOrDefault("IF EXISTS(SELECT TOP 1 1 FROM dbo.Bas_VipCard WHERE isApplyAllStype = 1 AND ID = "+vipCardId+")\r\n\tOR EXISTS(SELECT TOP 1 1 FROM dbo. Bas_VipCard_ApplyStype s INNER JOIN dbo.F_BaseGetAllManagerBaseTypeId(@typeId,11,'"+OperatorId+"') f\r\nON f.id = s.sid WHERE VipId = "+vipCardId+" )\r\n\tSELECT 1 AS re\r\nELSE\r\n\tSELECT 0 AS re ", new { typeId = stypeTypeId ?? "" }, DbContext.Transaction);
            // The result is 1 if the card applies to all stores, or if one of its listed stores
            // falls under this store's TypeId as resolved for the operator.
            return re.re == 1;
        }
    }
}
