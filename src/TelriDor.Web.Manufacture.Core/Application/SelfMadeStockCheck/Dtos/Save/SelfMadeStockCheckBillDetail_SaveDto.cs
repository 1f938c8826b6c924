using System.Collections.Generic;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Entitys;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save
{
    /// <summary>
    /// 自制盘点单明细表
    /// </summary>
    public class SelfMadeStockCheckBillDetail_SaveDto : IBillDetailsIDAgreeOn, TelriDor.Web.Models.IBillDetailsFloatQtyPropertyAgreeOn
    {
        /// <summary>
        /// 盘点单据号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 盘点单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 盘点单明细
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// 盘点车间
        /// </summary>
        public string WFullname { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public int ItemID { get; set; }


        /// <summary>
        /// Detail name used alongside FullName; the summary reads FullName, not this.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 基准数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 主数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 基准存储数量
        /// </summary>
        public decimal StockQty { get; set; }

        /// <summary>
        /// 主存储数量
        /// </summary>
        public decimal StockMQty { get; set; }

        /// <summary>
        /// 浮动单位存储数量
        /// </summary>
        public decimal StockFloatQty { get; set; }
        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 主单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 主单位转化率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 是否是单据上的基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位转化率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位对应的数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 浮动单位数量文字描述(从入库到出库的右边文字)
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 物料
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 核算方式  
        /// 0： 其他核算
        /// 1： 序列号核算
        /// 2：批次号核算
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// Batch number for rows costed by batch (CostingMethod 2).
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 序列号前缀
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否记录批次号序列号信息
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        ///  物料销售顺序号
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 物料销售单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 序列号信息
        /// </summary>
        public List<Bill_SelfMadeStockCheckBillSerial_Entity> Serials { get; set; }

        /// <summary>
        /// 序列号库存记录
        /// </summary>
        public List<Bill_SelfMadeStockCheckBillStockSerial_Entity> StockSerials { get; set; }
    }
}
