using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade
{
    /// <summary>
    /// One product row of a production task. Material and procedure rows point back to a product
    /// through RelativeProductRowID. Changing how products are numbered therefore changes which
    /// materials and steps attach to them. The quality fields use integer codes, with the meanings
    /// listed in their own comments.
    /// </summary>
    public class WholeSelfMadeTaskProductBillModel  : GridRowDataEntity
    {
        /// <summary>
        /// 明细错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 明细行
        /// </summary>
        public int BRowId { get; set; }

        /// <summary>
        /// 明细序号
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 款式ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 货主ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 商品基础信息ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 生产仓位
        /// </summary>
        public string PWtypeInfo { get; set; }

        /// <summary>
        /// 生产工艺流程
        /// </summary>
        public string ProcedureflowInfo { get; set; }

        /// <summary>
        /// 生产产品
        /// </summary>
        public string PtypeInfo { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string PETypeInfo { get; set; }

        /// <summary>
        /// 商品信息
        /// </summary>
        public string BTypeInfo { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBtypeInfo { get; set; } 

        /// <summary>
        /// 净额(外币)
        /// </summary>
        public decimal? TaxExc { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? PriceInfo { get; set; }

        /// <summary>
        /// 浮动单位/单位
        /// </summary>
        public string ItemInfo { get; set; }

        /// <summary>
        /// 单位是否是基准单位
        /// </summary>
        public int IsBaseUnitID { get; set; }

        /// <summary>
        /// 明显错误提示
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 自制类型名称
        /// </summary>
        public string SelfMadeType { get; set; }

        /// <summary>
        /// 自制类型
        /// </summary>
        public int SelfMadeTypeID { get; set; }

        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 是否基准单位(0否1是)
        /// </summary>
        public int IsbasicUnit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 消耗工时 
        /// </summary>
        public decimal TaskTime { get; set; }

        /// <summary>
        /// 计价方式 0按件1按数量
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 打包方式
        /// </summary>
        public int? PBUsercodeID { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 相关联的货品的序号
        /// </summary> 
        public int RelativeProductRowID { get; set; }

        #region 品质信息

        /// <summary>
        /// 品质类型(二次品1普通品2残次品3假冒品4报废品)
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 品质
        /// </summary> 
        public string PQTypeInfo { get; set; }

        /// <summary>
        /// 品质比例分解
        /// </summary>
        public string PQRatioInfo { get; set; }

        /// <summary>
        /// 原单价(二次品原单价，废品可能有原价)
        /// </summary>
        public decimal? PQRatio { get; set; }

        /// <summary>
        /// 降级方式 0无1降价2不变
        /// </summary>
        public int PQPtype { get; set; }

        /// <summary>
        /// 降级金额 
        /// </summary>
        public decimal? PQPtypeValue { get; set; }

        #endregion

    }
}
