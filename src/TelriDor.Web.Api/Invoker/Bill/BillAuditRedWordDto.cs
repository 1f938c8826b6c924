/*
 * Request body pairing a BillAuditRedWordPageParam with a boolean that skips a quantity
 * confirmation.
 */
using System;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.Api.Invoker.Bill
{
    [Serializable]
    public class BillAuditRedWordDto
    {

        public BillAuditRedWordPageParam Bill { get; set; }

        /// <summary>
        /// 跳过现有量判断
        /// </summary>
        public bool SkipConfirm { get; set; }
         
    }
}
