using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.LoadBill
{
    /// <summary>
    /// Detail row returned when a count bill is loaded. Keys are mapped in lower case through
    /// EntityClass.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractStockCheckBillDetail_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// Defaults to an empty string so a row without a handler name never holds null here.
        /// </summary>
        public string EfullName { get; set; } = "";
        #region 业务属性

        /// <summary>
        /// 委外加工单位名称
        /// </summary>
        public int DealBID { get; set; }
        public string DealBFullName { get; set; }
        /// <summary>
        /// 调拨往来单位名称 仅显示
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 调拨往来单位名称 仅显示
        /// </summary>
        public string BFullName { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// 调拨分支机构名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 是否为自制业务
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// 浮动单位的换辅信息
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动计量单位名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动计量单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        #endregion 业务属性

        #region 物料商品信息
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 自定义项ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 自定义项
        /// </summary>
        public string ItemName { get; set; }
        public int ItemTypeid { get; set; }
        /// <summary>
        /// 计量单位的ID
        /// </summary>
        public int UID { get; set; }
        ///<summary>
        /// 辅助计量单位
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 辅助计量单位代码
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 辅助换算比率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 计量单位的数量
        /// </summary>
        public Decimal Qty { get; set; }
        /// <summary>
        /// Quantity in the auxiliary unit MUID, next to Qty in the base unit.
        /// </summary>
        public Decimal MQty { get; set; }
        /// <summary>
        /// 该商品主计量单位在该仓库摆放的数量 (查看数量)
        /// </summary>
        public Decimal StockQty { get; set; }

        /// <summary>
        /// 该商品辅助计量单位在该仓库摆放的数量 (查看数量)
        /// </summary>
        public Decimal StockMQty { get; set; }

        /// <summary>
        /// 该商品浮动计量单位在该仓库摆放的数量 (查看数量)
        /// </summary>
        public Decimal StockFloatQty { get; set; }
        /// <summary>
        /// 1:先进先出 2、全月加权平均 3、批次加权平均 4、个别计价法 5、移动平均法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 是否要求序列号管理
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 此项是否删除 
        /// </summary>
        public int Deleted { get; set; }
        public int SerialCount { get; set; }
        public int Iscombinationproduct { get; set; }
        //货号
        public string GoodsNumber { get; set; }

        //生产日期
        public string ProduceDate { get; set; }

        //有效期
        public string ValidDate { get; set; }

        //序列号
        public string Serial { get; set; }

        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// Serial holds the counted serial numbers and StockSerial the serial numbers on record.
        /// Each has its own remarks and length fields.
        /// </summary>
        public string StockSerial { get; set; }

        public string StockRemarks1 { get; set; }
        public string StockRemarks2 { get; set; }

        public int SerialLength { get; set; }

        public int StockSerialLength { get; set; }
        /// <summary>
        /// 是否服务商品
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 物料是否使用了货号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 车间数量
        /// </summary>
        public decimal? WorkShopQty { get; set; }
        /// <summary>
        /// 换算关系
        /// </summary>
        public string ConversionRelationShip { get; set; }
        /// <summary>
        /// 参与进销存成本核算的序价
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 序列号成本价格
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        #endregion
        public List<Bill_SubcontractStockCheckBillSerial_Entity> Serials { get; set; }
        public List<Bill_SubcontractStockCheckBillStockSerial_Entity> StockSerials { get; set; }
        public List<customassistantunits> CustoMassisTantUnits { get; set; }
    }

    /// <summary>
    /// Header returned when a count bill is loaded, together with its detail rows and custom column
    /// data.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractStockCheckBillIndex_LoadBillDto
        : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// 单据明细，出库物料商品
        /// </summary>
        public List<SubcontractStockCheckBillDetail_LoadBillDto> details { get; set; }

        /// <summary>
        /// 自定义栏目数据填充(表头)
        /// </summary>
        public Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto 
            UserDefineIndex
        { get; set; }
        /// <summary>
        /// 自定义栏目数据填充(表身)
        /// </summary>
        public List<
            Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> 
            UserDefineDetail
        { get; set; }

        /// <summary>
        /// 新单时，标识客户端打开的是哪一张单据。
        /// 1 采购订单 0，3，4 采购  13预付， 20应付，
        /// 2代垫 21代垫应付，30扣款 31扣款应付
        /// </summary>
        public int GridType { get;set;}

        /// <summary>
        /// 新单时是否草稿状态
        /// </summary>
        public bool Draft { get; set;}

        /// <summary>
        /// 是否打开展开编辑的附件。  0，则不打开。 1则打开
        /// </summary>
        public int WithFile {get;set;}

        #region 分支机构
         /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 委外加工单位ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 委外加工单位
        /// </summary>
        public string DealBFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 业务部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 业务部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 是否允许修改,是否已经审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否已经生成库存
        /// </summary>
        public int IsDone { get; set; }
        /// <summary>
        /// 是否要求序列号盘点
        /// </summary>
        public int IfSerialCheck { get; set; }
        /// <summary>
        /// 取库存盘点表时的库存时间点
        /// </summary>
        private string _StockQtyEndDate;

        public string StockQtyEndDate
        {
            get { return _StockQtyEndDate; }
            // Each assignment is normalised to a date-only string, for example "2020-03-05 14:30"
            // becomes "2020-03-05". Convert.ToDateTime turns null into DateTime.MinValue, giving
            // "0001-01-01", and throws on text it cannot read.
            set { _StockQtyEndDate = Convert.ToDateTime(value).ToString("yyyy-MM-dd"); }
        }

        #endregion

        /// <summary>
        /// 静态码据导入 导入类型 -999则是没导入 0 则是正常导入 1是供应商终端导入
        /// </summary>
        public int ImportType { get; set; }
    }

}
