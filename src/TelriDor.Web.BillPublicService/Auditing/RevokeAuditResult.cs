/*
 * Revocation result that counts as successful only when Code equals SUCCESS exactly, compared
 * case-sensitively.
 */
using System;
using System.Web;

namespace TelriDor.Web.BillPublicService.Auditing
{
    [Serializable]
    public class RevokeAuditResult  : ResultOutput
    {
         /// <summary>
         /// 执行结果是否成功 
         /// </summary>
         /// <returns></returns>
         public bool IsSuccess()
         {
             return this.Code == "SUCCESS";
         }
    }
}
