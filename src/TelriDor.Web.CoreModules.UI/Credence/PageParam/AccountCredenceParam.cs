/*
 * Defines the serializable page parameters for account vouchers. AccountCredenceParam describes
 * one voucher and takes OperatorId from the session's EID when it is constructed, while
 * AccountCredenceIndexParam describes a bill header that holds a list of those voucher parameters.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Credence.PageParam
{
    [Serializable]
    public class AccountCredenceParam : PageBaseParams
    {
        public AccountCredenceParam()
        {
            OperatorId = SessionManager.EID;
        }

        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// 操作人ID
        /// </summary>
        public int OperatorId { get; set; }

        public int PrintCount { get; set; }

        public int AID { get; set; }
        public string AFullName { get; set; }
        public decimal J_Total { get; set; }
        public decimal D_Total { get; set; }
        public string BillDate { get; set; }
        public string EFullName { get; set; }
        public string BFullName { get; set; }
        public string DFullName { get; set; }
        public string CFullName { get; set; }
        public string Comment { get; set; }
    }

    [Serializable]
    public class AccountCredenceIndexParam : PageBaseParams
    {
        /// <summary>
        /// Unlike AccountCredenceParam, this class has no OperatorId and no constructor, so it
        /// takes nothing from the session.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        public string BillDate { get; set; }
        public string EFullName { get; set; }
        public string BFullName { get; set; }
        public string DFullName { get; set; }
        public string CFullName { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Null until assigned; the property has the same name as its element type, which C#
        /// allows.
        /// </summary>
        public List<AccountCredenceParam> AccountCredenceParam { get; set; }
    }
}
