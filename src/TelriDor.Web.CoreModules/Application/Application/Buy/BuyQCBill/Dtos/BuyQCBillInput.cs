using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos
{
    /// <summary>
    /// 新增修改时传过来的参数
    /// </summary>
    [ValidatorAttribute(typeof(BuyQCBillValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class BuyQCBillInput : BillInputDto
    {
        /// <summary>
        /// 日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        #region 表头信息
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构编码
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 往来单位类别 0-客户往来 1-供应商往来
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人编码
        /// </summary>
        public string EFullName { get; set; }


        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal? QualifiedQty { get; set; }

        /// <summary>
        ///  合格辅数量
        /// </summary>
        public decimal? QualifiedFloatQty { get; set; }

        /// <summary>
        ///  不合格数量
        /// </summary>
        public decimal? FailQty { get; set; }

        /// <summary>
        /// 不合格辅数量
        /// </summary>
        public decimal? FailFloatQty { get; set; }

        /// <summary>
        /// 审核状态 1-审核通过 0-未审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 新建者名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改者ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 修改者名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }


        /// <summary>
        /// 表头备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 表头说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 用户自定义UserDefine
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 用户自定义UserDefine
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 草稿状态 1-草稿 0-非草稿  by 2022年8月29日 15:07:40
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 附件List
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 最大检验序号
        /// </summary>
        public long CheckIndex { get; set; }
        /// <summary>
        /// 导入标识  -999=不是导入， 1=边走边做 2=走完
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 来源仓储单据编码
        /// </summary>
        public long FromBillnumberId { get; set; }
        /// <summary>
        /// 来源仓储单据类型 by2022年8月26日 20:15:46
        /// </summary>
        public BillType FromBillType { get; set; }


        /// <summary>
        /// 子表明细的集合
        /// </summary>
        public List<BuyQCBillInputDetail> Details { get; set; } = new List<BuyQCBillInputDetail>();

        /// <summary>
        /// 不合格品1 子表集合
        /// </summary>
        public List<BuyQCFailInputBillDetail> QCFailDetails { get; set; } = new List<BuyQCFailInputBillDetail>();

        /// <summary>
        ///检验项目明细 子表集合
        /// </summary>
        public List<BuyQCItemsInputBillDetail> QCItemsDetails { get; set; } = new List<BuyQCItemsInputBillDetail>();
    }

    /// <summary>
    /// 采购检验单单身
    /// </summary>
    public class BuyQCBillInputDetail
    {

        /// <summary>
        /// 服务端保留，新增和修改时用于去主体数据的位置
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号（作废不出，导出打开的不出）
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型 （作废不出，导出打开的不出）
        /// </summary>
        public BillType BillType { get; set; }


        /// <summary>
        /// 系統預設的自動編號ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 品名ID（ptype表的id）
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 料号（ptype表的UserCode）
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 品名（ptype表的FullName）
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 计价方式
        /// (0:全月一次加权平均,1:移动平均,2:先进先出)
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅计量单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅计量单位转换率 （0-正整数相乘 1-以上数做分子被除）
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅送检数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 检验辅计量单位ID
        /// </summary>
        public int QCFloatUID { get; set; }

        /// <summary>
        /// 检验辅计量单位转换率 （0-正整数相乘 1-以上数做分子被除）
        /// </summary>
        public decimal QCFloatUnitRate { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格辅数量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格辅数量
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        ///让步接收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 让步接收辅数量
        /// </summary>
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// 拒收数量
        /// </summary>
        public decimal RejectQty { get; set; }

        /// <summary>
        /// 拒收辅数量
        /// </summary>
        public decimal RejectFloatQty { get; set; }

        /// <summary>
        /// 草稿状态
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 辅单位符号 msg
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 检验辅单位符号 msg
        /// </summary>
        public string QCFloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";


        #region 采调逻辑的来源信息隐藏值

        /// <summary>
        /// 来源单编码 新来源 collaborationQualityCheckValue.queryBillModel.FromBillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单id
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 来源单类型, 协同 - 质检单 - 拆分 - 送检单
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public int OrderBillID { get; set; }


        /// <summary>
        /// 出入库类型 1-出库单 2-入库单
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 上游关联使用的相对ID
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 待收货计划类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 待收货计划已收 数量
        /// </summary>
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// 待收货计划已收 辅数量
        /// </summary>
        public decimal PQReachFloatQty { get; set; }

        /// <summary>
        /// 待收货计划 辅单位转换率 （0-正整数相乘 1-以上数做分子被除）
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }

        #endregion
    }

    /// <summary>
    /// 不合格品明细 传输对象DTO  Items
    /// </summary>
    public class BuyQCFailInputBillDetail
    {
        /// <summary>
        /// 服务端保留，新增和修改时用于去主体数据的位置
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号（作废不出，导出打开的不出）
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型 （作废不出，导出打开的不出）
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 系統預設的自動編號ID
        /// </summary>
        public int? ID { get; set; }


        /// <summary>
        /// 采购检验单绑定的id
        /// </summary>
        public long BillID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 辅计量单位ID 外键ptypeuint
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅转换率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 不合格品种类 外键qcfailst
        /// </summary>
        public int FailType { get; set; }
        /// <summary>
        /// 折扣比例(0-100)
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 不良原因和处理结果
        /// </summary>
        public string FailResult { get; set; }
        /// <summary>
        /// 关联单据状态 空白=不关联 0-关闭单据 1-自动关闭单据 
        /// </summary>
        public string BillState { get; set; }
        /// <summary>
        /// 出入库类型 1-出库单 2-入库单
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 关联ID
        /// </summary>
        public string RelativeRowID { get; set; }
        /// <summary>
        /// 辅单位符号
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 是否使用完单据
        /// </summary>
        public bool IsBillRefer { get; set; }
    }

    /// <summary>
    /// 检验项目明细 传输对象DTO  QCItems
    /// </summary>
    public class BuyQCItemsInputBillDetail
    {
        /// <summary>
        /// 服务端保留，新增和修改时用于去主体数据的位置
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号（作废不出，导出打开的不出）
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型 （作废不出，导出打开的不出）
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 系統預設的自動編號ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 采购检验单绑定的id
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// The matching output detail stores this as PQID and labels it the source inspector.
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 员工料号
        /// </summary>
        public string PQUserCode { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string PQFullName { get; set; }

        /// <summary>
        /// 检验人ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 检验人料号
        /// </summary>
        public string DUserCode { get; set; }

        /// <summary>
        /// 检验人姓名
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 检验员ID
        /// </summary>
        public int EID { get; set; }


        /// <summary>
        /// 检验员料号
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 检验员姓名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 辅计量单位ID 外键ptypeuint
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅转换率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 合格数
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格辅数量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格数
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格辅数量
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 采用上层单据的编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 采用上层单据的Id
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 采用上层单据的类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 采用上层单据订单的类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 采用上层单据订单的编号
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 采用上层单据订单的ID
        /// </summary>
        public int OrderBillID { get; set; }

        /// <summary>
        /// 出入库类型 1-出库单 2-入库单
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联ID
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 不良原因和处理结果
        /// </summary>
        public string FailResult { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 辅单位符号
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";
    }
}
