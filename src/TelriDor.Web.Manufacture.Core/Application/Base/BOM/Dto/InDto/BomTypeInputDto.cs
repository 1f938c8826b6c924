using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>BOM类型更新参数</summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    [Validator(typeof(BomTypeValidator))]
    public class BomTypeInputDto
    {
        /// <summary>
        /// Kept beside BomTypeId and ParBomTypeId; BomTypeValidator decides how it is used.
        /// </summary>
        public int Type { get; set; }
        /// <summary>Gets or sets the bom type identifier.</summary>
        /// <value>The bom type identifier.</value>
        public int BomTypeId
        {
            get;
            set;
        }
        /// <summary>Gets or sets the par bom type identifier.</summary>
        /// <value>The par bom type identifier.</value>
        public int ParBomTypeId
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the full.</summary>
        /// <value>The name of the full.</value>
        public string FullName
        {
            get;
            set;
        }
    }
}
