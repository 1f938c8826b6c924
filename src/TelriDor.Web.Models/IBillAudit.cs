/*
 * A bill's audit fields: state as an int, the auditor's id and a nullable check time.
 */
using System;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据审核信息
    /// </summary>
    public interface IBillAudit : IEntity
    {
        int IfAudit { get; set; }

        int Auditor { get; set; }

        DateTime? CheckTime { get; set; }
    }
}
