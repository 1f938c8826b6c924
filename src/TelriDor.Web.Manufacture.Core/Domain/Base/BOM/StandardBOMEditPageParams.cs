/*
 * Page parameters for the standard BOM edit page, carrying the active type, BOM id, BOM type id
 * and type id.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
  

    [Serializable]
    public class StandardBOMEditPageParams : PageBaseParams
    {
        public int ActiveType { get; set; }

        /// <summary>
        /// 查看
        /// </summary>
        public int BomID { get; set; }

        public int BomTypeID { get; set; }

        public string TypeID { get; set; }
    }
}
