using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto
{
    /// <summary>
    /// 产品信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PtypeInfoDto
    {
        /// <summary>
        /// 刀片编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 刀片全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 分类全称
        /// </summary>
        public string UFullName { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public int ItemTypeid { get; set; }
    }
}
