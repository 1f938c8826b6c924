using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    /// <summary>
    /// 自制品单据-
    /// </summary>
    [Serializable]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(SelfMadeReceiveDtoValidator))]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(BillDefineValidator))]
    public class SelfMadeReceiveBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 必须：单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
     
        /// <summary>
        /// 必须：单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Defaults to the moment the DTO is constructed, so a client that omits it gets the server
        /// time of deserialisation rather than a null date.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Finished products received by this bill; each row's RelativeProductRowID is what Details
        /// rows point back to.
        /// </summary>
        public List<SelfMadeReceiveBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// Consumed materials; each row links to its product row through RelativeProductRowID, so
        /// reordering or renumbering Products without updating these rows breaks the pairing.
        /// </summary>
        public List<SelfMadeReceiveBill_Material_SaveDto> Details { get; set; }

        /// <summary>
        /// 自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 必须：分支机构ID;必填
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        /// <summary>
        /// 必须：分支机构;必填
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 必须：入库仓库ID;必填
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "入库仓库不能为空！")]
        public int KInId { get; set; }
        /// <summary>
        /// 必须：入库仓库;必填
        /// </summary>
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public string KInFullName { get; set; }

        /// <summary>
        /// 必须:经手人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// 必须:经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// Free-text header fields with no validation attributes, so null and empty are both
        /// accepted.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// Not length-checked here, unlike BillCode which is capped at 400 characters.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///必须:制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        ///必须:制单人
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 参考最后的材料成本:0否1取最后材料成本,
        /// </summary>
        public int IfGetLastMatr { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 必须:部门ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        ///必须:部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 是否自动生成材料
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }


        /// <summary>
        /// 转出库仓库ID
        /// </summary>
        [CustomRequiredMinValueCompare("IsAutoGenerateMaterBill", true, 0, ErrorMessage = "出库仓库不能为空！")]
        public int KOutID { get; set; }

        /// <summary>
        /// 转出库库房
        /// </summary>
        [CustomRequiredValidation("IsAutoGenerateMaterBill", true, ErrorMessage = "出库仓库不能为空！")]
        public string KOutFullName { get; set; }

        /// <summary>
        /// 是否自动生成材料和货位
        /// </summary>
        public bool IsAutoGenerateMaterBillAndCargo => IsAutoGenerateMaterBill && UserConfigSetting.mngcargospace;

        /// <summary>
        /// 货位ID
        /// </summary>
        [CustomRequiredMinValueCompare("IsAutoGenerateMaterBillAndCargo", true, 0, ErrorMessage = "请选择货位！")]
        public int CargoID { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        [CustomRequiredValidation("IsAutoGenerateMaterBillAndCargo", true, ErrorMessage = "请选择货位！")]
        public string CargoFullName { get; set; }

        /// <summary>
        /// 审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// 附件上传
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 是否复制
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 杂收类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 是否保存草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 进货类型：0，正常成本；1，期初成本；
        /// </summary>
        public int IsNormalCost { get; set; }


        /// <summary>
        /// 生产类型
        /// </summary>
        public int SelfMadeType { get; set; }


        /// <summary>
        /// 总账面成本
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 检测领用的材料是否少于最后成本计算材料
        /// </summary>
        public bool IfTrashInStock { get; set; }

        /// <summary>
        /// Carries no validation attribute and no default, so it is false unless the client sends
        /// it.
        /// </summary>
        public bool ModifyProductionMaterialQty { get; set; }

        #region 任务、配货数据联动

        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据BillType
        /// </summary>
        public int FromBillType { get; set; }

        #endregion
        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 创建单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        #region IBillIndexAgreeOn
        /// <summary>
        /// Explicit interface implementations map the interface members onto the base BillInputDto
        /// values, so code holding the DTO as IBillIndexAgreeOn reads and writes the same BillType
        /// and BillNumberID as the base class.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            // Reads through to the base member, so there is one stored value whichever view is
            // used.
            get => base.BillType;
            set => base.BillType = value;
        }
        /// <summary>
        /// Same pass-through as BillType; the interface and the base class always agree on the bill
        /// number.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            get => base.BillNumberID;
            set => base.BillNumberID = value;
        }

        #endregion
    }

    #region 表体
    /// <summary>
    /// Material line of the bill. It implements the shared quantity and unit interfaces, so common
    /// bill code can handle Qty, FloatQty and unit rates here the same way as on product lines.
    /// </summary>
    public class SelfMadeReceiveBill_Material_SaveDto : IDto, IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {

        /// <summary>
        /// 材料BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 配件ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 货品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 换算比例
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 单位换算
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 是否辅助单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 辅助UID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助单位换算
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 自动选择产品的行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 产品列关联行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 配件编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 配件名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 来源任务BillNumberID
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 来源任务BillID
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// 来源任务单据BillType
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 来源任务单据BillCode
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 成本计算方法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 备用
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureUsercode { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureFullname { get; set; }


        /// <summary>
        /// 关联成品工单的数量
        /// </summary>
        public decimal ProductQty { get; set; }


        /// <summary>
        /// 任务数量
        /// </summary>
        public decimal TaskQty { get; set; }
    }

    #endregion

    #region 目录
    /// <summary>
    /// Product line of the bill, received into stock. KID and CargoID are nullable here, so a line
    /// may leave warehouse room and cargo space unset. Price and Total are also nullable, so a line
    /// can carry no price at all.
    /// </summary>
    public class SelfMadeReceiveBill_Product_SaveDto : IBillDetailsIDAgreeOn<int>, IDto, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// 必填：单据对应的BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 必填：单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 必填：分支机构ID
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// Warehouse ID on the product line; it has no validation, so 0 passes through unchecked.
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WFullname { get; set; }

        /// <summary>
        /// 库房ID
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 库房名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 必填：产品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 任务数量
        /// </summary>
        public decimal TaskQty { get; set; }

        /// <summary>
        /// 完成数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 单位的ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 任务单据BillNumberID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 任务单编号BillCode
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 任务单类型BillType
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 来源失败单据BillNumberID
        /// </summary>
        public long FromFailBillID { get; set; }


        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型BillType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据编号BillCode
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 是否辅助单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 辅助UID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助单位换算
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 自动选择产品的行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 产品列关联行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 配件ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 成本计算方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 完工状态：标准件，自制成品
        /// </summary>
        public string FinishType { get; set; }

        /// <summary>
        /// 实际工时
        /// </summary>
        public decimal ActualTime { get; set; }

        /// <summary>
        /// 生产类型
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 备用
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 商品其他金额
        /// </summary>
        public decimal? OtherFee { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// 主产品ID
        /// </summary>
        public long MainProductPID { get; set; }

        /// <summary>
        /// Backing field that holds ShareRate only after it has been converted by ToPercentage.
        /// </summary>
        private decimal shareRate;

        /// <summary>
        /// 成本分摊比例
        /// </summary>
        [SkipHandler]
        public decimal ShareRate { get => shareRate; set => shareRate = value.ToPercentage(); }

        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }
    }

    #endregion
}
