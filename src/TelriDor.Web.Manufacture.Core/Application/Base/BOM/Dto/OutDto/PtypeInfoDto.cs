using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// 物料信息 标准 型号
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PtypeInfoDto
    {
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
        /// <summary>Gets or sets the name of the u full.</summary>
        /// <value>The name of the u full.</value>
        public string UFullName
        {
            get;
            set;
        }

        /// <value>The item typeid.</value>
        public int ItemTypeid { set; get; }
    }
}
