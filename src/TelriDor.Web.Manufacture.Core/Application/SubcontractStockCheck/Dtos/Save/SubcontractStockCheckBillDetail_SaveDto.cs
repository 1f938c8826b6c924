/*
 * Defines the save request of a subcontract stock check bill: a header whose Details list holds
 * the goods rows, plus user-defined header and row columns. The header is checked by two Validator
 * attributes, SubcontractStockCheckDtoValidator and BillDefineValidator, on top of the Required,
 * StringLength and MinValueCompare rules on its own fields. The row type implements the shared
 * detail, product, float-quantity and quantity interfaces, so shared checks such as CheckFloatQty
 * can take a row through the interface. The validator checks rows in list order, stops at the
 * first failing row and reports it as __RowIndex + 1.
 */
using System;
using System.Collections.Generic;

using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save
{
    /// <summary>
    /// 物料明细
    /// </summary>
    public class SubcontractStockCheckBillDetail_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        #region 头信息

        /// <summary>
        /// Bill number and bill type of the bill that owns this row, carried on the row next to the
        /// header's own fields.
        /// </summary>
        public Int64 BillNumberID { get; set; }
        public Int32 BillType { get; set; }

        #endregion

        #region  物料信息

        public Int32 ID { get; set; }

        public Int32 SID { get; set; }
        public string BFullname { get; set; }
        /// <summary>
        /// 委外加工单位名称 仅显示
        /// </summary>
        public string DealBFullname { get; set; }
        /// <summary>
        /// The free-item ID is checked against PID only while UserConfigSetting.IsFreeItem is on.
        /// </summary>
        public Int32 ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Quantity in the base unit; with serial check on and IfSerial at 1, the number of serial
        /// codes in Serial must equal it, so a Qty of 2.5 can never match.
        /// </summary>
        public Decimal Qty { get; set; }
        public Decimal MQty { get; set; }
        public Decimal StockQty { get; set; }
        public Decimal StockMQty { get; set; }
        public Decimal StockFloatQty { get; set; }

        /// <summary>
        /// UID and MUID are each checked against PID by CheckUnit, and whether the two are equal is
        /// passed on to the serial check.
        /// </summary>
        public Int32 UID { get; set; }

        public Int32 MUID { get; set; }

        /// <summary>
        /// When this rate is exactly 1, Qty and MQty must be equal; Qty 5 with MQty 4 is refused on
        /// the mqty column.
        /// </summary>
        public Decimal MUnitRate { get; set; }

        public string Remarks { get; set; }

        #endregion  物料信息

        #region 虚拟属性定义

        /// <summary>
        /// 当物料辅助单位名称与商品基本计量单位名称相同时，该属性值为真 允许范围为[True False]
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// With FloatUID of zero or less, FloatQty and FloatUnitRate must not be positive, so
        /// FloatUID 0 with FloatQty 3 is refused; a FloatUID above zero skips that check.
        /// </summary>
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public Decimal FloatQty { get; set; }

        public string FloatUnitMsg { get; set; }
        #region 提交专用
        /// <summary>
        /// 物料行号
        /// </summary>
        public int __RowIndex { get; set; }
        #endregion
        #endregion


        #region IPtypeEntityBaseAgreeOn
        /// <summary>
        /// PID drives the service-goods refusal, the product check and both unit checks, all of
        /// which run before any other field of the row is looked at.
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// A null or empty code is refused as a row with no goods, but only after the product,
        /// unit, date and serial checks have passed.
        /// </summary>
        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Both dates are strings; when both are non-empty they are parsed with DateTime.Parse, and
        /// a produce date later than the valid date is refused on the validdate column.
        /// </summary>
        public string ValidDate { get; set; }

        public string ProduceDate { get; set; }

        /// <summary>
        /// Passed to the product, goods-number, produce-date and valid-date checks.
        /// </summary>
        public Int32 CostingMethod { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// Serial codes are joined by a delimiter character; the validator splits on it, drops
        /// empty pieces and counts the rest, so a trailing delimiter adds nothing to the count.
        /// </summary>
        public string Serial { get; set; }

        public Int32 IfSerial { get; set; }

        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// Handed to the product check together with CostingMethod.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        public List<Bill_SubcontractStockCheckBillSerial_Entity> Serials { get; set; }
        public List<Bill_SubcontractStockCheckBillStockSerial_Entity> StockSerials { get; set; }
        #endregion

    }

    /// <summary>
    /// 委外加工存检单保存入参表头
    /// </summary>
    [Serializable]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(SubcontractStockCheckDtoValidator))]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class SubcontractStockCheckBillIndex_SaveDto : TelriDor.Web.Core.Billings.BillInputDto, IBillIndexAgreeOn
    {
        #region 辅助信息 
        /// <summary>
        /// 单据编号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "单据编号不能为空！")]
        [System.ComponentModel.DataAnnotations.StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }   
        /// <summary>
        /// 制单日期
        /// </summary>
        public System.DateTime CreateDate { get; set; } = System.DateTime.Now;
        #endregion

        /// <summary>
        /// 物料部分明细
        /// </summary>
        public List<SubcontractStockCheckBillDetail_SaveDto> Details { get; set; }

        #region 自定义栏目数据填充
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
        #endregion

        #region 辅助信息
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "分支机构不能为空！")]

        public string SFullName { get; set; }
        /// <summary>
        /// 调拨往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 调拨往来单位
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 委外加工单位ID
        /// </summary>
        [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }
        /// <summary>
        /// 委外加工单位
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 是否允许修改,是否已经审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 提交的时候单据生成时的时间
        /// </summary>
        public System.DateTime BillTime { get; set; } = System.DateTime.Now;
        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// 是否参照订单
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// Passed as the draft flag to the serial detail check of every row.
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否生成库存，默认未生成
        /// </summary>
        public int IsDone { get; set; }
        /// <summary>
        /// 是否要求序列号盘点
        /// </summary>
        public int IfSerialCheck { get; set; }
        /// <summary>
        /// 取库存盘点表时的库存时间点
        /// </summary>
        public DateTime? StockQtyEndDate { get; set; }
        /// <summary>
        /// 单据保存时间
        /// </summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// 租户id
        /// </summary>
        public int TenantId { get; set; }
        /// <summary>
        /// 当前操作的用户
        /// </summary>
        public int CurrentEID { get; set; }
        #endregion

        /// <summary>
        /// 静态码据导入 导入类型 -999则是没导入 0 则是正常导入 1是供应商终端导入
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 盘点是否开启序列号时如果保存则序列号商品不允许进行序列号盘点
        /// </summary>
        public bool IfRefreshStockSerial { get; set; }
    }
}
