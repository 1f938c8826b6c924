using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.MultiReport
{

    /// <summary>
    /// Query parameters sent from the page; the data provider maps them onto the stored procedure's
    /// inputs.
    /// </summary>
    [Serializable]
    public class MultiReportPageParams : PageBaseParams
    {

        /// <summary>
        /// 是否单位自由
        /// </summary>
        public int ChkDx { get; set; }

        /// <summary>
        /// 是否销售零售
        /// </summary>
        public int ChkXs { get; set; } 

        /// <summary>
        /// 是否批发
        /// </summary>
        public int ChkPf { get; set; } = 0;

        /// <summary>
        /// 是否其他
        /// </summary>
        public int ChkPe { get; set; } = 0;

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int ChkRed { get; set; }

        /// <summary>
        /// 如果为零售此处为BR传的需要查询的参数，如果显示为多报表此处为P
        /// </summary>
        public string InputType { get; set; } 

        /// <summary>
        /// 折扣额显示方式
        /// </summary>
        public char ChkDiscountQuery { get; set; } 

        /// <summary>
        /// 商品
        /// </summary>
        public string PTypeID { get; set; } = "";

        /// <summary>
        /// 品牌编码
        /// </summary>
        public string BrandID { get; set; } = "";

        /// <summary>
        /// 来往单位
        /// </summary>
        public string BTypeID { get; set; } = "";

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBTypeID { get; set; } = "";

        /// <summary>
        /// 职员
        /// </summary>
        public string ETypeID { get; set; } = "";

        /// <summary>
        /// 仓库
        /// </summary>
        public string KTypeID { get; set; } = "";

        /// <summary>
        /// 部门
        /// </summary>
        public string DTypeID { get; set; } = "";

        /// <summary>
        /// 单据类型编码序列
        /// </summary>
        public string Billtype { get; set; } = "";

        /// <summary>
        /// 品牌序列
        /// </summary>
        public string PCTypeID { get; set; } = "";
        /// <summary>
        /// Defaults to "1"; this class never reads it.
        /// </summary>
        public string ChrFlag { get; set; } = "1";

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int IntPageSize { get; set; } = UserInfoSetting.UserDeRowCount;
        /// <summary>
        /// 当前页
        /// </summary>
        public int IntPageNo { get; set; } = 1;
        /// <summary>
        /// 仓库类别
        /// </summary>
        public string STypeID { get; set; } = "";

        /// <summary>
        /// 根节点
        /// </summary>
        public string RootUrl { get; set; } = "";
        /// <summary>
        /// 地区
        /// </summary>
        public string AreaTypeID { get; set; } = "";
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; } = "";
        /// <summary>
        /// 经手人备注
        /// </summary>
        public string Comment { get; set; } = "";
        /// <summary>
        /// 待处理命令
        /// DelView --视图删除；Unitconvert--单位换算; Ptypeproperty 商品属性;IsPass 是否审核单据；IsDraft 审核单据中是否包含草稿
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 视图删除
        /// </summary>
        public int DelView { get; set; }
        /// <summary>
        /// 单位换算
        /// </summary>
        public int Unitconvert { get; set; }
        /// <summary>
        /// 商品属性
        /// </summary>
        public int Ptypeproperty { get; set; }
        /// <summary>
        /// 是否审核单据
        /// </summary>
        public int IsPass { get; set; } = 1;
        /// <summary>
        /// 审核单据中是否包含草稿
        /// </summary>
        public int IsDraft { get; set; }
        /// <summary>
        /// 审核单据中是否包含草稿
        /// </summary>
        public string ChkDraft { get; set; }

        /// <summary>
        /// VBE维度1
        /// </summary>
        public int Dimension1 { get; set; }

        /// <summary>
        /// VBE维度2
        /// </summary>
        public int Dimension2 { get; set; }

        /// <summary>
        /// VBE级次1
        /// </summary>
        public int Level1 { get; set; }

        /// <summary>
        /// VBE级次2
        /// </summary>
        public int Level2 { get; set; }

        /// <summary>
        /// 是否需要汇总
        /// </summary>
        public int NeedSumUp { get; set; }
        
        /// <summary>
        /// 仓库类别
        /// </summary>
        public string StockTypeIds { get; set; }
    }
}
