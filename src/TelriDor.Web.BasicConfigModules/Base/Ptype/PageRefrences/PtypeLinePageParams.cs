using System;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    /// <summary>
    /// 商品接龙查询请求数据参数.
    /// </summary>
    [Serializable]
    public class PTypeLinePageParams : PageBaseParams
    {
        /// <summary>
        /// 打开方式/用途(0,1,2,3)
        /// </summary>
        public int From { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        ///上级商品
        /// </summary>
        public string ParentName { get; set; }
        /// <summary>
        /// 助记码,商品简码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        ///规格型号
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        ///商品类别
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 父级编码
        /// </summary>
        public string ParId { get; set; } = "00000";
        /// <summary>
        ///品牌
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 地区
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// Filter set for the product chain query. The yes/no filters below use -1 to mean "do not
        /// filter".
        /// </summary>
        public bool ShowPath { get; set; }
        /// <summary>
        ///拼音码
        /// </summary>
        public string PyCode { get; set; }
        public string PQTypes { get; set; }
        /// <summary>
        /// 品牌类别
        /// </summary>
        public string BrandTypeid { get; set; }

        /// <summary>
        /// 基础单位类型
        /// </summary>
        public string Btypeid { get; set; }

        /// <summary>
        /// 采购单位类型
        /// </summary>
        public string PcTypeid { get; set; }
        /// <summary>
        /// 是否停止采购
        /// </summary>
        public int StopBuy { get; set; } = -1;
        /// <summary>
        /// 是否停用
        /// </summary>
        public int StopUse { get; set; } = -1;
        /// <summary>
        /// 是否服务商品(-1全部  0非服务商品 1 服务商品)
        /// </summary>
        public int IsService { get; set; } = -1;
        /// <summary>
        /// 是否委外(-1全部  0非委外 1委外)
        /// </summary>
        public int IsOutBuy { get; set; } = -1;
        /// <summary>
        /// 是否自制(-1全部  0非自制 1自制)
        /// </summary>
        public int IsSelfMade { get; set; } = -1;
        /// <summary>
        /// 是否标准件(-1全部  0非标准件 1标准件)
        /// </summary>
        public int IsSubcontract { get; set; } = -1;
        /// <summary>
        /// 是否编码(-1全部  0非编码 1编码)
        /// </summary>
        public int IsEncode { get; set; } = -1;
        /// <summary>
        /// 是否类别(-1全部 0非类别 1类别)
        /// </summary>
        public int IsCategory { get; set; } = -1;
        /// <summary>
        /// 是否品牌(-1全部  0非品牌  1品牌)
        /// </summary>
        public int IsBrand { get; set; } = -1;
        /// <summary>
        /// 是否含BOM(-1全部 0不含 1含)
        /// </summary>
        public int IsBom { get; set; } = -1;
        
        /// <summary>
        /// Paging comes from PageNo and PageSize. The remaining fields are passed through as query
        /// conditions.
        /// </summary>
        public int KID { get; set; }
        public int WID { get; set; }
        public string CustomCondition { get; set; }
        public string Path { get; set; }

        public string Filter { get; set; }
        
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }
}
