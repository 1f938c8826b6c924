using Galbenia.Web.Ajax;
using TelriDor.Web.Manufacture.Core.Application.MRP;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

// ReSharper disable All
namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// Row of material requirement planning for an in-house made part, carrying both the required
    /// product and its parent material in the BOM. The class is marked Serializable and implements
    /// IDto, so renaming or retyping a property changes the shape sent to and from the client.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPSelfMadeEntity : IEntity, IDto
    {
        /// <summary>
        /// 需求的产品的系统ID
        /// </summary>
        public int MaterialPID { get; set; }

        /// <summary>
        /// 需求的产品的名称
        /// </summary>
        public string MaterialFullName { get; set; }

        /// <summary>
        /// 需求的产品的编码
        /// </summary>
        public string MaterialUserCode { get; set; }

        /// <summary>
        /// 货品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 该货品名称+规格型号+颜色
        /// </summary>
        public string ItemName { get; set; }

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
        /// 需求父项材料的系统ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 需求父项材料的名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 需求父项材料的编码
        /// </summary>
        public string UserCode { get; set; }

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
        /// 默认仓库系统ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 默认仓库名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 默认仓库编码
        /// </summary>
        public string WUserCode { get; set; }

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
        /// Free-text remark on the planning row. Unlike its neighbours it has no summary, and it
        /// holds no value the planning quantities depend on.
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
