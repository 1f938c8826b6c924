using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractTask;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    #region 主表dto
    /// <summary>
    /// SubcontractTaskOrderIndex_SaveDto 保存dto（主实体+一对多明细）
    /// </summary>
    /// <remarks>
    /// 主实体：编辑、保存。
    /// </remarks>
    [Serializable]
    [Validator(typeof(SubcontractTaskDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    [CreateMapTo(typeof(Bill_SubcontractTaskBill_Entity))]
    public class SubcontractTaskOrderIndex_SaveDto : BillInputDto
       , IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 产品列表
        /// </summary>
        /// <see cref="SubcontractTaskBill_Product_SaveDto"/>
        public List<SubcontractTaskBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// 委外加工单中的计划内容列表（包含自制类的，也包含外购类的）
        /// </summary>
        public List<SubcontractTaskBillDetail_SaveDto> Details { get; set; }

        /// <summary>
        /// 分支机构id
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 负责人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// 负责人
        /// </summary>
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// 委外加工单位
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }

        /// <summary>
        /// 委外加工单位
        /// </summary>
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBName { get; set; }

        /// <summary>
        /// IfGetLastMatr
        /// </summary>
        public int IfGetLastMatr { get; set; }

        /// <summary>
        /// 说明 
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        /// <summary>
        /// 产品合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// true审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 最后更改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        /// <summary>
        /// 同时进行文件编号管理的文件的ID，以“|ID1|ID2|”组成的字符串，可以为空
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 暂未使用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否保存草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 备注、参照禁止修改和删除
        /// </summary>
        public new UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 备注、参照禁止修改和删除
        /// </summary>
        public new List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 币种汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 增值税税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 入库参照（新建委外任务才使用）
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 领料参照（新建委外任务才使用）
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 已参照需求计划（新建委外任务才使用）
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 已参照委外退料（新建委外任务才使用）
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        #region 数据库字段

        #region 未在模型中使用的数据库字段

        /// <summary>
        /// 单据开单日期/开单时间。(需要写入数据库的字段,保存模型映射过去)
        /// 这里默认值设置为现在的进销存系统时间,防止前端js没传递，模型对象映射也未设置自定义委托属性，导致保存到数据库使用sqlserver时间。
        /// datetime string(date类型(年-月-日))格式：yyyy-MM-dd
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 单据开单日期/开单时间。(需要写入数据库的字段,保存模型映射过去)
        /// 这里默认值设置为现在的进销存系统时间,防止前端js没传递，模型对象映射也未设置自定义委托属性，导致保存到数据库使用sqlserver时间。
        /// datetime string(date类型(年-月-日))格式：yyyy-MM-dd
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 自制类型(1自制品,0外购品) 委外加工全为自制品
        /// </summary>
        public new int SelfMadeType { get; set; } = 1;

        /// <summary>
        /// 委外类型(成品为1，服务为0)
        /// </summary>
        public int SubcontractType { get; set; } = 1;

        /// <summary>
        /// 委外加工单据停用原因
        /// </summary>
        public string StopReason { get; set; } = "";

        /// <summary>
        /// 是否主资料单据。(单据每次审核、撤销审核、以及新建修改时的bak)
        /// true是。false否
        /// </summary>
        public bool IsMain { get; set; } = true;

        /// <summary>
        /// ImportType导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
        #endregion
        #endregion
    }
    #endregion

    #region 明细表实体dto
    /// <summary>
    /// 委生产计划单内产品数量分开，一对多关联Dto（委生产计划单明细和委生产计划单内产品数量实体？）
    /// </summary>
    /// <see cref="SubcontractTaskBill_Product_SaveDto"/>
    [Serializable]
    public class SubcontractTaskBillDetail_SaveDto : IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {

        /// <summary>
        /// 单据状态编号(保存订单时候会获取一次，要不没有（通过IBillRepository仓储.GetNewBillNumberId方法获取）)
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 主表ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 保存时通过用多人账号的brID（再通过登录信息taskLogin.BrId获取登录账户的brID，Br_BranchRepository.GetAll().Where(t => t.ID == brID).Select(t => t.SID).FirstOrDefault();查询[SID]字段得值）
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// MinValueCompareAttribute使用了正则表达式验证的表达式对值进行比对验证。
        /// 仓库ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "不能为空！")]
        public int KID { get; set; }

        /// <summary>
        /// 仓库名
        /// </summary>
        public string KFullname { get; set; }

        /// <summary>
        /// 库位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 库位全称
        /// </summary>
        public string CargoFullname { get; set; }

        /// <summary>
        /// 成品表的PID（不是物料的id,KdBase_Item.ID并列的关系）
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料id，KD_Item(物料档案).ID
        /// {字段强制绑定，用于网格表内部寻址使用，其余入模型，即：HotTable的第一列}
        /// 编辑网格时会赋值
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物料名称
        /// {字段强制绑定，用于网格表内部寻址使用，其余入模型}
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 货品批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 接收（数量）产品列表中查出这个值，赋值给这个字段
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 物料领用
        /// 保存的时候，默认0
        /// </summary>
        public decimal MaterialQty { get; set; }

        /// <summary>
        /// 委外退料
        /// 保存的时候，计算委外退料明细数量和
        /// </summary>
        public decimal MaterialBackQty { get; set; }

        /// <summary>
        /// 消耗计划
        /// 保存的时候会计算（这个表没有值，keyID在Mrp_SubcontractTaskDetailDto这个表中有值，跟MaterialQty一样都用于计算）
        /// </summary>
        public decimal UseQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 基本单位数量
        /// 保存的时候只是赋值（比如下单时3个箱，单位量依然是例如1个箱里有10个，）
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 基本单位转换率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 浮动单位ID（选择器）
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位转换率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }

        #region 界面Dto的通用属性
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// IsBaseUnitID （true不要浮动单位(FloatUID == UID)）
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 相关产品行、下单/修改时，根据用户选中的PID（产品id）关联字段。
        /// 保存的时候赋值
        /// </summary>
        public int RelativeProductRowID { get; set; }

        #endregion

        #region 数据库未在网格使用的关键字段

        /// <summary>
        /// 编号
        /// （保存的时候赋值）
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// （保存的时候赋值）
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 入库参照，false入库数量=0
        /// （保存的时候会统计入库单据保存的时候直接修改-验证过了）
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 领料参照(1已生成领料网格数据 0不是)
        /// （保存的时候会统计领料单据保存的时候直接修改-验证过了）
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 用来控制判断是否能进入参照需求计划页面
        /// （保存的时候判断赋值，保存其他单据时间赋值为true）
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 用来控制判断是否能进入参照委外退料单页面
        /// （保存的时候判断赋值，保存其他单据时间赋值为true）
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 物料领用方式
        /// 保存的时候，默认自动计数
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// Bom需求数量
        /// （保存的时候会赋值，数量用于计算的）
        /// </summary>
        public decimal BomRefQty { get; set; }
        #endregion


        /// <summary>
        /// 来源单据明细ID（所属产品的来源行）
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 所属产品的完工类型
        /// </summary>
        public string FinishType { get; set; } = "0";
    }
    #endregion

    #region 网格dto实体
    /// <summary>
    /// 委托加工单明细sub_task子表
    /// </summary>
    /// <remarks>
    /// 明细表保存时使用，委外加工的物料的实体，
    /// 根据委外加工单的id关联二者，
    /// 主要数据是下单情况下应该生产的物料数量。
    /// </remarks>
    [Serializable]
    [CreateMapTo(typeof(Bill_SubcontractTaskBill_Product_Entity))]
    public class SubcontractTaskBill_Product_SaveDto :
        IBillDetailsFloatQtyPropertyAgreeOn
        , IPtypeEntityAgreeOn_Int
    {

        /// <summary>
        /// 单据状态编号(保存订单时候会获取一次，要不没有（通过IBillRepository仓储.GetNewBillNumberId方法获取）)
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 主表ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 保存时通过用多人账号的brID（再通过登录信息taskLogin.BrId获取登录账户的brID，Br_BranchRepository.GetAll().Where(t => t.ID == brID).Select(t => t.SID).FirstOrDefault();查询[SID]字段得值）
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 客户，KD_Base_BusinessPartner（商业合作伙伴）.ID，
        /// KD_Base_BusinessPartner.BPType（类型1客户、2供应商、3其他往来、4厂商）
        /// 弹框选择此选择器全数据，保存在send里，给前端600
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 客户，KD_Base_BusinessPartner（商业合作伙伴）.NAME
        /// KD_Base_BusinessPartner.BPType（类型1客户、2供应商、3其他往来、4厂商）
        /// 弹框选择此选择器全数据，保存在send里，给前端400
        /// </summary>
        public string DealBNname { get; set; }

        /// <summary>
        /// 跟item.ID一样，只是下单时用，下单时使用计划单的PID
        /// 自制物料中的PID字段
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物料名称的全称（网格使用，等于~~ItemName）
        /// 自制物料中的FullName字段
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 货品批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 数量（接收）
        /// 自制物料中的MaxQty字段，给前端保存汇总，汇总是跟报工生产汇报匹配的
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位
        /// 自制物料中的MUID字段
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 客户，KD_Base_BusinessPartner（商业合作伙伴）.ID，
        /// KD_Base_BusinessPartner.BPType（类型1客户、2供应商、3其他往来、4厂商）
        /// 选择器数据给前端
        /// 指派
        /// </summary>
        public int ClientBID { get; set; }

        /// <summary>
        /// 客户，KD_Base_BusinessPartner（商业合作伙伴）.NAME
        /// KD_Base_BusinessPartner.BPType（类型1客户、2供应商、3其他往来、4厂商）
        /// 选择器数据给前端
        /// 指派
        /// </summary>
        public string ClientBFullname { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 引用来源单据号
        /// 保存的时候会获取所有引用单据明细后重新赋值，如果是新建订单时候保存，明细中会传递已勾选的计划单的BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 引用来源单据类型
        /// 保存的时候会获取所有引用单据明细后重新赋值，如果是新建订单时候保存，明细中会传递已勾选的计划单的BillType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 引用来源单据ID
        /// 保存的时候会获取所有引用单据明细后重新赋值，如果是新建订单时候保存，明细中会传递已勾选的计划单的BillID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 加工/工时（计划用，需要多少小时）
        /// 自制物料中的ManuHour字段
        /// </summary>
        public decimal TaskTime { get; set; }

        /// <summary>
        /// 汇报
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 已产出，完工汇报-产出
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 入库参照（根据已入库明细数量）
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 如果KD_Item.FloatUnitID==""？基本单位ID使用KD_Item.MUID的值：不一样以外，使用浮动单位ID的值，一样就基本单位ID的值
        /// true不要浮动单位(FloatUID == UID)
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 浮动单位ID，KD_Unit(单位档案).ID
        /// 由IsBaseUnitID的值决定
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 如果IsBaseUnitID==true，浮动单位转换率FloatUnitRate==基本单位转换率MUnitRate（跟MUID的率一样）：不一样使用KD_Item.FloatUnitRate赋值
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 如果IsBaseUnitID==true，浮动单位数量FloatQty==基本单位数量MQty：不一样使用计算赋值
        /// </summary>
        public decimal FloatQty { get; set; }

        #region 第二种方式保存相对产品行使用

        /// <summary>
        /// 产品的PID
        /// 行索引（前端json数据行索引__RowIndex，产品dto实体都有此行索引，依次类推）
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 相关产品行（网格下单时用）
        /// </summary>
        public int RelativeProductRowID { get; set; }

        #endregion

        #region 模型提交过来用来进行一些验证判断
        /// <summary>
        /// 下单时标识委外类型（自制是1，非自制是0）
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 成品ID-物料档案
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料成本方式
        /// </summary>
        public int CostingMethod { get; set; }

        #endregion

        #region 数据库未在模型中使用的数据库字段

        /// <summary>
        /// 编号
        /// （shouong的时候赋值）
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// （shouong的时候赋值）
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 当前价格，例如：强制绑定字段
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 折扣
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 折扣金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? DiscountTotal { get; set; }

        /// <summary>
        /// 本位币折扣金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NDiscountTotal { get; set; }

        /// <summary>
        /// 补换货金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? TaxTotal { get; set; }

        /// <summary>
        /// 本位币补换货金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NTaxTotal { get; set; }

        /// <summary>
        /// 金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 本位币金额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 税额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 本位币税额
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 对应单位价格
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 本位币价格
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 基本单位价格
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 基本单位本位币价格
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 折扣价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 基本单位折扣价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? MDiscountPrice { get; set; }

        /// <summary>
        /// 本位币折扣价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位本位币折扣价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }

        /// <summary>
        /// 含税价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? TaxPrice { get; set; }

        /// <summary>
        /// 基本单位含税价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? MTaxPrice { get; set; }

        /// <summary>
        /// 本位币含税价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 基本单位本位币含税价
        /// （shouong的时候赋值）
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 入库参照(1已参照，其他未参照)
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 已参照需求计划
        /// 库存统计使用
        /// </summary>        
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 已参照委外退料
        /// 库存统计使用
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }
        #endregion

        #region 自制产品使用字段
        /// <summary>
        /// 价格来源
        /// 保存的时候会计算自制物料中的PriceSource赋值
        /// </summary>
        public string PriceSource { get; set; } //保存的时候会计算自制物料中的PriceSource赋值

        /// <summary>
        /// 自制物料中的PQType字段//跟物料档案中的返修比有关
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 自制物料中的PQRatio字段
        /// </summary>
        public decimal PQRatio { get; set; }

        #endregion

        #region 委外，先不用
        /// <summary>
        /// 完工标志未启用，0未完工，1完工
        /// 生成委外加工单时，自制成品表中保存为"0"，委外保存"0"
        /// 接收在委外加工单的网格中直接修改。 	
        /// </summary>
        public string FinishType { get; set; } = "0";
        #endregion
    }
    #endregion
}
