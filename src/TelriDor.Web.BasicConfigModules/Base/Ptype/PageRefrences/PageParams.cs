/*
 * Declares serializable parameter classes built on PageBaseParams. PtypeListPageParams carries the
 * product type list filters, and its Parid defaults to "00000", the same fallback the list data
 * source uses. EmptyPageParams is for pages that need nothing beyond the base.
 * MultBarCodePageParams carries the product and unit ids, the current barcode row and a dictionary
 * of edited rows for multi-barcode editing.
 */
using System;
using System.Collections.Generic;

using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    [Serializable]
    public class PtypeListPageParams : PageBaseParams
    {
		/// <summary>
		/// 是否已删除
		/// </summary>
        public int Deleted { get; set; }
		/// <summary>
		/// 父级编码
		/// </summary>
		public string Parid { get; set; } = "00000";
        /// <summary>
        /// 排序
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 界面生成的FormId需要saas版本处理
        /// </summary>
        public string FormId { get; set; }
        /// <summary>
        /// 商品类别刷新当前查询行用到的参数
        /// </summary>
        public string Path { get; set; }
    }
    /// <summary>
    /// Adds no members, so it holds only what PageBaseParams holds.
    /// </summary>
    [Serializable]
    public class EmptyPageParams : PageBaseParams
    {
        
    }

    [Serializable]
    public class MultBarCodePageParams : PageBaseParams
    {
        public string Pid { get; set; }
        public int Uid { get; set; }

        /// <summary>
        /// Starts at 1 unless the caller sets it.
        /// </summary>
        public int PtypeOrUnitEntrycode { get; set; } = 1;
        public MultCodeDto Current { get; set; }
        /// <summary>
        /// 在点击保存的时候，往dictionary保存对应的值
        /// </summary>
        public Dictionary<string, MultCodeDto> PtypeeditMultibarcode { get; set; }
        /// <summary>
        /// falg值为1的时候重复执行添加行，为2的时候修改行
        /// </summary>
        public int Flag { get; set; }
        public string entrycode { get; set; }
    }
}
