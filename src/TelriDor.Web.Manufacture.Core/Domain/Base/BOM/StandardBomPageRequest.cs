/*
 * Request for the standard BOM page, naming the active type, BOM id, material category and BOM
 * type, with a flag for leaving the given BOM out.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomPageRequest
    {
        public int ActiveType { get; set; }
        public int BomID { get; set; }

        /// <summary>
        /// 是否排除自己
        /// </summary>
        public bool IsExclude { get; set; }

        /// <summary>
        /// BOM物料分类
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// BOM类型TId
        /// </summary>
        public int BomTypeId { get; set; }
    }
}
