/*
 * Carries standard BOM query filters, mostly as strings, on top of the shared paging parameters,
 * and is marked serializable.
 */
using System;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    // Page参数的生成
    [Serializable]
    public class StandardBOMPageParams : PageBaseParams
    {
        public string TypeId { get; set; }

        public string BomCode { get; set; }

        public string BomName { get; set; }

        public string PID { get; set; }

        public string Maker { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Defaults to -1, so an unset value stays distinct from 0 and 1.
        /// </summary>
        public int IfAudit { get; set; } = -1;
    }
}
