using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>bom详情</summary>
    [Serializable]
    public class BomDetailsInfo
    {
        /// <summary>Gets or sets the code of the bom.</summary>
        /// <value>The code of the bom.</value>
        public string BomCode
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the bom.</summary>
        /// <value>The name of the bom.</value>
        public string BomName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the bom type.</summary>
        /// <value>The name of the bom type.</value>
        public string BomTypeName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the product user code.</summary>
        /// <value>The product user code.</value>
        public string PUserCode
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the full.</summary>
        /// <value>The name of the full.</value>
        public string PUserName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the item.</summary>
        /// <value>The name of the item.</value>
        public string ItemName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the quantity.</summary>
        /// <value>The quantity.</value>
        public decimal Qty
        {
            get;
            set;
        }
        /// <summary>Gets or sets the version.</summary>
        /// <value>The version.</value>
        public string BomVersion
        {
            get;
            set;
        }
        /// <summary>Gets or sets the fixed time.</summary>
        /// <value>The fixed time.</value>
        public decimal FixedTime
        {
            get;
            set;
        }
        /// <summary>Gets or sets the standard.</summary>
        /// <value>The standard.</value>
        public string Standard
        {
            get;
            set;
        }
        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public string Type
        {
            get;
            set;
        }
        /// <summary>Gets or sets the Unit.</summary>
        /// <value>The Unit.</value>
        public string Unit
        {
            get;
            set;
        }
        /// <summary>Gets or sets the comment.</summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get;
            set;
        }
        /// <summary>Gets or sets the explain.</summary>
        /// <value>The explain.</value>
        public string Explain
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the maker.</summary>
        /// <value>The name of the maker.</value>
        public string MakerName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the reviser.</summary>
        /// <value>The name of the reviser.</value>
        public string ReviserName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the auditor.</summary>
        /// <value>The name of the auditor.</value>
        public string AuditorName
        {
            get;
            set;
        }
    }
}
