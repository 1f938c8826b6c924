using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos
{
    /// <summary>
    /// Mapped onto the bill detail entity on save and pass.
    /// </summary>
    [CreateMapTo(typeof(AdPriceBillDetailEntity))]
    public class AdPriceBillInputDetail
    {
        #region Backing Fields


        public int __RowIndex { get; set; }


        #endregion Backing Fields

        #region Persistent Properties

        /// <summary>
        /// 单据编号/KeyField
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        public int? RedWord { get; set; }

        /// <summary>
        /// 商品分类主键
        /// </summary>
        public int? PID { get; set; }

        public int CostingMethod { get; set; }


        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 商品主键
        /// </summary>
        public int? ID { get; set; }


        public int? ChangeAllStock { get; set; }


        public decimal? InputCostPrice { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal? GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }
        public bool IsInputCostPrice { get; set; }

        public int? SID { get; set; }

        public int? KID { get; set; }

        public string KFullName { get; set; }


        /// <summary>
        /// 来源单据单据编号
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据单据类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源单据单据主键/PrimaryKey
        /// </summary>
        public int? FromBillID { get; set; }

        /// <summary>
        /// 商品表主键
        /// </summary>
        public int? ItemID { get; set; }

        public int? CargoId { get; set; }

        public string CargoFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 单位表主键
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 原成本单价
        /// </summary>
        public decimal? BeforePrice { get; set; }

        /// <summary>
        /// 调整前成本金额
        /// </summary>
        public decimal? BeforeTotal { get; set; }

        /// <summary>
        /// 调价系数
        /// </summary>
        public decimal Adrate { get; set; }

        /// <summary>
        /// 调整后的最新成本单价
        /// </summary>
        public decimal? AfterPrice { get; set; }

        /// <summary>
        /// 调整后的最新成本金额
        /// </summary>
        public decimal? AfterTotal { get; set; }
        
        /// <summary>
        /// 成本金额增减值
        /// </summary>
        public decimal? ChangeTotal { get; set; }
        

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 1草稿，0非草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 期初标识
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据明细状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        /// <summary>
        /// 序列号，以逗号，分隔
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 0不启用序列号1启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度默认16，系统管理单据参数设定
        /// </summary>
        public int SerialLength { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
        #endregion Persistent Properties
    }


}
