using Galbenia.Web.Ajax;
using TelriDor.Web.Manufacture.Core.Application.MRP;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

// ReSharper disable All
namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// Row of material requirement planning for an outsourced part. Unlike the in-house row it
    /// names a processing factory in place of a default warehouse, and it carries price, amount and
    /// tax. It is also Serializable and an IDto, so property names and types are part of the shape
    /// exchanged with the client.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPSubcontractEntity : IEntity, IDto
    {

        /// <summary>
        /// 货品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 该货品名称+规格型号+颜色
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 需求原材料的系统ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 需求原材料的名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 需求原材料的编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 父项材料系统ID
        /// </summary>
        public int UpMaterialPID { get; set; }

        /// <summary>
        /// 父项材料名称
        /// </summary>
        public string UpMaterialFullName { get; set; }

        /// <summary>
        /// 父项材料编码
        /// </summary>
        public string UpMaterialUserCode { get; set; }

        /// <summary>
        /// BOM系统ID
        /// </summary>
        public int BOMID { get; set; }

        /// <summary>
        /// BOM类型
        /// </summary>
        public BOMType BOMType { get; set; }

        /// <summary>
        /// 现有库存量
        /// </summary>
        public decimal AccountQty { get; set; }

        /// <summary>
        /// 现有生产量
        /// </summary>
        public decimal WorkShopQty { get; set; }

        /// <summary>
        /// 现有委外量
        /// </summary>
        public decimal SubcontractQty { get; set; }

        /// <summary>
        /// 净需求量
        /// </summary>
        public decimal RequireQty { get; set; }

        /// <summary>
        /// 毛需求量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 需求日期
        /// </summary>
        public DateTime RequireDate { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 加工厂系统ID
        /// </summary>
        public int WorkBID { get; set; }

        /// <summary>
        /// 加工厂名称
        /// </summary>
        public string WorkBFullName { get; set; }

        /// <summary>
        /// 加工厂编码
        /// </summary>
        public string WorkBUserCode { get; set; }

        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal? ReachQty { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string ReachBillCode { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int ReachBillType { set; get; }
        /// <summary>
        /// 单据NumberID
        /// </summary>
        public long ReachBillNumberID { set; get; }

        #region 附加信息

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 基本单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 手工修改标志
        /// </summary>
        public bool IsAdjust { get; set; }

        /// <summary>
        /// 单价来源系统ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 本币单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 税率(单位为：%，如：税率17%输入 17)
        /// </summary>
        public decimal Tax { get; set; }

        #endregion

        /// <summary>
        /// 物料需求单
        /// </summary>
        public string FromBillnumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string FromBillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string FromBillID { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 物料需求情况表数据ID,用作客户端操作时使用
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 是否生成计划产品/材料/生产任务/采购请购单
        /// </summary>
        public bool IsGenerate { get; set; }

        /// <summary>
        /// 第几级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 父主键分录ID
        /// </summary>
        public int ParDetailID { get; set; }

        /// <summary>
        /// 分录ID
        /// </summary>
        public int DetailID { get; set; }

        /// <summary>
        /// Free-text remark on the outsourced planning row. Tax on this row is a whole percentage,
        /// so 17 means 17 percent and not 0.17, and any amount worked from it must divide by 100.
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 物料行号
        /// </summary>
        public int __RowIndex { get; set; }

        #region  MRP计算数据

        /// <summary>
        /// 采购单位
        /// </summary>
        public int BuyUnitID { get; set; }
        /// <summary>
        /// 销售单位
        /// </summary>
        public int SaleUnitID { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        public int StockUnitID { get; set; }

        /// <summary>
        /// 采购单位转换比例（转换率）
        /// </summary>
        public decimal? BuyUnitRate { get; set; }

        /// <summary>
        /// 销售单位转换比例（转换率）
        /// </summary>
        public decimal? SaleUnitRate { get; set; }

        /// <summary>
        /// 库存单位转换比例（转换率）
        /// </summary>
        public decimal? StockUnitRate { get; set; }

        /// <summary>
        /// 采购单位最小采购数量
        /// </summary>
        public decimal? BuyUnitMinBuyQty { get; set; }

        /// <summary>
        /// 销售单位最小采购数量
        /// </summary>
        public decimal? SaleUnitMinBuyQty { get; set; }

        /// <summary>
        /// 库存单位最小采购数量
        /// </summary>
        public decimal? StockUnitMinBuyQty { get; set; }

        /// <summary>
        /// 显示排序
        /// </summary>
        public int ShowOrder { get; set; }
        #endregion

    }


}
