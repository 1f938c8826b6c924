/*
 * Serializable request to reverse the audit of several bills, each given by id, type and code.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 单据反审核参数
    /// </summary>
    [Serializable]
    public class ReverseAuditingParams
    {
        public List<BillInfoDetail> BillInfos { get; set; }
    }

    public class BillInfoDetail
    {
        public long BillNumberId { get; set; }

        /// <summary>
        /// The type is a plain int here, not the BillType enum.
        /// </summary>
        public int BillType { get; set; }

        public string BillCode { get; set; }
    }
}
