using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences
{
    /// <summary>
    /// 品检项目列表查询参数
    /// </summary>
    [Serializable]
    public class QcItemLinePageQueryParams : PageBaseParams
    {
        /// <summary>
        /// 品检项目id
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Mode { get; set; }

        /// <summary>
        /// 类别id
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 过滤条件id
        /// </summary>
        public string FiltVal { get; set; }

        /// <summary>
        /// 款号
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 本级分类
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        /// Paging values bound from the request; this class sets no defaults or limits for them.
        /// </summary>
        public int PageNo { get; set; }

        public int PageCount { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// 品检项目编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 建立者ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string PqNorm { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Commnet { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public int Deleted { get; set; } = 1;

        /// <summary>
        /// 父级分类
        /// </summary>
        public string ParID { get; set; } = "00000";

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <remarks>
        /// 是否购进，暂时不用
        /// </remarks>
        public int IsBuy { get; set; } = -1;

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <remarks>
        /// 是否自制
        /// </remarks>
        public int IsSelfMade { get; set; } = -1;

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <remarks>
        /// 是否委外，暂时不用
        /// </remarks>
        public int IsSubContract { get; set; } = -1;

        /// <summary>
        /// 页面是否显示全路径
        /// </summary>
        public bool ShowPath { get; set; }
    }
}
