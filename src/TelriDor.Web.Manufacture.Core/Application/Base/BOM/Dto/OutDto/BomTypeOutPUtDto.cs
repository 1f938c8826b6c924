using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>BOM类型输出参数</summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomTypeOutPUtDto
    {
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
        /// <summary>Gets or sets a value indicating whether this instance is system.</summary>
        /// <value>
        ///   <c>true</c> if this instance is system; otherwise, <c>false</c>.</value>
        public bool IsSys
        {
            // System categories are marked by IsSys, separate from user-added ones.
            get;
            set;
        }
        /// <summary>Gets or sets the son number.</summary>
        /// <value>The son number.</value>
        public int SonNum
        {
            // Count of child categories, telling whether the node has children.
            get;
            set;
        }
    }
}
