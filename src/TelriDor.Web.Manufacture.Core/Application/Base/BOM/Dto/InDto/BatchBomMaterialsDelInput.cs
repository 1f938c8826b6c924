using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>删除bom物料(批量)的参数</summary>
    [Serializable]
    public class BatchBomMaterialsDelInput
    {
        /// <summary>Gets or sets the ids.</summary>
        /// <value>The ids.</value>
        public string BomIds
        {
            // Both id sets arrive as single strings, so the receiver must split them.
            get;
            set;
        }


        /// <summary>Gets or sets the ids.</summary>
        /// <value>The ids.</value>
        public string Ids
        {
            get;
            set;
        }
    }
}
