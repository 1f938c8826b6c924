/*
 * Holds the read side of an order BOM as plain property bags with no logic. OrderBomOutPutDto is
 * the header; it carries lists of detail rows, side-product rows and procedure rows, and each
 * detail row carries its own list of DetailRangeOutPutDto loss-rate ranges. Next to most
 * referenced ids it adds the display text (full name and user code) that the input models in
 * OrderBomInPutDto.cs leave out. The header, procedure and side-product classes each end with the
 * same 25 BillDIY_Ud slots. Several types differ from the input side: BillDate is a DateTime
 * rather than a string, and ShareRateTotal, LossRate and RequireQty are nullable.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity;

namespace TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto
{
    /// <summary>
    /// 订单BOM-工序模型；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderBomProcedureOutPutDto
    {
		
        /// <summary>
        /// Id；
        /// </summary>
		public virtual long Id { get; set; }

        /// <summary>
        /// 订单BOMId；
        /// </summary>
		public virtual int BomId { get; set; }

        /// <summary>
        /// 工作中心ID；
        /// </summary>
		public virtual int WID { get; set; }

        /// <summary>
        /// 工作中心；
        /// </summary>
		public virtual String WFullName { get; set; }
		/// <summary>
		/// WUserCode completes the work-centre trio with WID and WFullName. The input procedure
		/// model has no code field, so this value is not carried back when a row is saved.
		/// </summary>
		public virtual String WUserCode { get; set; }

        /// <summary>
        /// 工作班组ID；
        /// </summary>
		public virtual int WorkGroupID { get; set; }

        /// <summary>
        /// 工作班组；
        /// </summary>
		public virtual String WorkGroupFullName { get; set; }
		/// <summary>
		/// WorkGroupUserCode pairs with WorkGroupID and WorkGroupFullName in the same way as the
		/// work-centre fields above.
		/// </summary>
		public virtual String WorkGroupUserCode { get; set; }

        /// <summary>
        /// 计价方式；
        /// </summary>
		public virtual int PricingType { get; set; }

        /// <summary>
        /// 计件单价；
        /// </summary>
		public virtual decimal Salary { get; set; }

        /// <summary>
        /// 计时单价；
        /// </summary>
		public virtual decimal SalaryHor { get; set; }

        /// <summary>
        /// 设备ID；
        /// </summary>
		public virtual int EID { get; set; }

        /// <summary>
        /// 设备；
        /// </summary>
		public virtual String EFullName { get; set; }
		/// <summary>
		/// EUserCode belongs to the EID/EFullName device fields, not to the replacement device that
		/// follows.
		/// </summary>
		public virtual String EUserCode { get; set; }

        /// <summary>
        /// 替换设备ID；
        /// </summary>
		public virtual int EquipmentID { get; set; }

        /// <summary>
        /// 替换设备；
        /// </summary>
		public virtual String EquipmentFullName { get; set; }
		/// <summary>
		/// EquipmentUserCode goes with EquipmentID and EquipmentFullName. These are kept apart from
		/// the E-prefixed fields, so a row can show two different devices at once.
		/// </summary>
		public virtual String EquipmentUserCode { get; set; }
		/// <summary>
		/// AllowOverMove has the same name and type as the field on OrderBomProcedureInPutDto, so
		/// it can be copied straight back.
		/// </summary>
		public virtual bool AllowOverMove { get; set; }
		/// <summary>
		/// HasAllowOverMove is a string that sits beside the bool above. Nothing in this class
		/// converts one into the other, so the two can disagree if only one of them is filled.
		/// </summary>
		public virtual String HasAllowOverMove { get; set; }

        /// <summary>
        /// 工序ID；
        /// </summary>
		public virtual int ProcedureID { get; set; }

        /// <summary>
        /// 工序；
        /// </summary>
		public virtual String FullName { get; set; }
		/// <summary>
		/// UserCode and FullName describe the procedure named by ProcedureID, not the work centre
		/// or the next procedure.
		/// </summary>
		public virtual String UserCode { get; set; }

        /// <summary>
        /// 下一工序ID；
        /// </summary>
		public virtual int NextProcedureID { get; set; }

        /// <summary>
        /// 下一工序；
        /// </summary>
		public virtual String NextFullName { get; set; }
		/// <summary>
		/// NextUserCode and NextFullName describe NextProcedureID. A last procedure with no
		/// successor can leave both empty.
		/// </summary>
		public virtual String NextUserCode { get; set; }

        /// <summary>
        /// 排序号；
        /// </summary>
		public virtual int ShowOrder { get; set; }

        /// <summary>
        /// 备注；
        /// </summary>
		public virtual String Remarks { get; set; }

        /// <summary>
        /// 工序文件；
        /// </summary>
		public virtual string ProcedureFileStr { get; set; }
		/// <summary>
		/// FileNames and FileIds are plain strings next to ProcedureFileStr. No list format or
		/// count is enforced here, so whatever fills them decides how several files are joined. The
		/// input model carries a single FileGuid instead.
		/// </summary>
		public virtual string FileNames { get; set; }
		public virtual string FileIds { get; set; }
		/// <summary>
		/// BillDIY_Ud1 through BillDIY_Ud15 are free string slots. Ud16 through Ud25 further down
		/// are nullable decimals. The same split appears on the side-product and header classes, so
		/// code that walks the slots by number can switch type at 16 on all three.
		/// </summary>
		public virtual string BillDIY_Ud1 { get; set; }
		public virtual string BillDIY_Ud2 { get; set; }
		public virtual string BillDIY_Ud3 { get; set; }
		public virtual string BillDIY_Ud4 { get; set; }
		public virtual string BillDIY_Ud5 { get; set; }
		public virtual string BillDIY_Ud6 { get; set; }
		public virtual string BillDIY_Ud7 { get; set; }
		public virtual string BillDIY_Ud8 { get; set; }
		public virtual string BillDIY_Ud9 { get; set; }
		public virtual string BillDIY_Ud10 { get; set; }
		public virtual string BillDIY_Ud11 { get; set; }
		public virtual string BillDIY_Ud12 { get; set; }
		public virtual string BillDIY_Ud13 { get; set; }
		public virtual string BillDIY_Ud14 { get; set; }
		public virtual string BillDIY_Ud15 { get; set; }
		/// <summary>
		/// The numeric slots are decimal? and so stay null when unset, rather than reading as 0. A
		/// caller summing them must decide how to treat null.
		/// </summary>
		public virtual decimal? BillDIY_Ud16 { get; set; }
		public virtual decimal? BillDIY_Ud17 { get; set; }
		public virtual decimal? BillDIY_Ud18 { get; set; }
		public virtual decimal? BillDIY_Ud19 { get; set; }
		public virtual decimal? BillDIY_Ud20 { get; set; }
		public virtual decimal? BillDIY_Ud21 { get; set; }
		public virtual decimal? BillDIY_Ud22 { get; set; }
		public virtual decimal? BillDIY_Ud23 { get; set; }
		public virtual decimal? BillDIY_Ud24 { get; set; }
		/// <summary>
		/// The procedure class ends at slot 25. Adding a slot means adding it to the other two
		/// classes as well, to keep the layouts aligned.
		/// </summary>
		public virtual decimal? BillDIY_Ud25 { get; set; }
    }

    /// <summary>
    /// 订单BOM-副产品模型；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderBomSideProductOutPutDto
    {
		
        /// <summary>
        /// Id；
        /// </summary>
		public virtual int Id { get; set; }

        /// <summary>
        /// 订单BOMId；
        /// </summary>
		public virtual int BomId { get; set; }

        /// <summary>
        /// 产品ID；
        /// </summary>
		public virtual int Pid { get; set; }

        /// <summary>
        /// 产品；
        /// </summary>
		public virtual String FullName { get; set; }
		/// <summary>
		/// UserCode pairs with FullName for the product in Pid. UFullName below has no id field on
		/// this class.
		/// </summary>
		public virtual String UserCode { get; set; }

        /// <summary>
        /// 基本单位；
        /// </summary>
		public virtual String UFullName { get; set; }

        /// <summary>
        /// 基本数量；
        /// </summary>
		public virtual decimal Qty { get; set; }

        /// <summary>
        /// 预期分摊比例；
        /// </summary>
		public virtual decimal ShareRate { get; set; }

        /// <summary>
        /// 排序号；
        /// </summary>
		public virtual int ShowOrder { get; set; }

        /// <summary>
        /// 备注；
        /// </summary>
		public virtual String Remarks { get; set; }
		/// <summary>
		/// These string slots follow the same 1–15 layout as the procedure row.
		/// </summary>
		public virtual string BillDIY_Ud1 { get; set; }
		public virtual string BillDIY_Ud2 { get; set; }
		public virtual string BillDIY_Ud3 { get; set; }
		public virtual string BillDIY_Ud4 { get; set; }
		public virtual string BillDIY_Ud5 { get; set; }
		public virtual string BillDIY_Ud6 { get; set; }
		public virtual string BillDIY_Ud7 { get; set; }
		public virtual string BillDIY_Ud8 { get; set; }
		public virtual string BillDIY_Ud9 { get; set; }
		public virtual string BillDIY_Ud10 { get; set; }
		public virtual string BillDIY_Ud11 { get; set; }
		public virtual string BillDIY_Ud12 { get; set; }
		public virtual string BillDIY_Ud13 { get; set; }
		public virtual string BillDIY_Ud14 { get; set; }
		public virtual string BillDIY_Ud15 { get; set; }
		/// <summary>
		/// The decimal? slots 16–25 match the procedure and header layout.
		/// </summary>
		public virtual decimal? BillDIY_Ud16 { get; set; }
		public virtual decimal? BillDIY_Ud17 { get; set; }
		public virtual decimal? BillDIY_Ud18 { get; set; }
		public virtual decimal? BillDIY_Ud19 { get; set; }
		public virtual decimal? BillDIY_Ud20 { get; set; }
		public virtual decimal? BillDIY_Ud21 { get; set; }
		public virtual decimal? BillDIY_Ud22 { get; set; }
		public virtual decimal? BillDIY_Ud23 { get; set; }
		public virtual decimal? BillDIY_Ud24 { get; set; }
		/// <summary>
		/// This Id is an int, while OrderBomSideProductInPutDto.Id is a long. A value read here
		/// always fits when copied to the input model.
		/// </summary>
		public virtual decimal? BillDIY_Ud25 { get; set; }
    }

    /// <summary>
    /// 订单BOM-明细模型；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderBomDetailOutPutDto
    {
		
        /// <summary>
        /// Id；
        /// </summary>
		public virtual int Id { get; set; }

        /// <summary>
        /// 订单BOMId；
        /// </summary>
		public virtual int BomId { get; set; }

        /// <summary>
        /// 产品ID；
        /// </summary>
		public virtual int Pid { get; set; }

        /// <summary>
        /// 产品全名；
        /// </summary>
		public virtual String FullName { get; set; }

        /// <summary>
        /// 产品；
        /// </summary>
		public virtual String Name { get; set; }

        /// <summary>
        /// 代码；
        /// </summary>
		public virtual String UserCode { get; set; }

        /// <summary>
        /// 规格；
        /// </summary>
		public virtual String Standard { get; set; }

        /// <summary>
        /// 型号；
        /// </summary>
		public virtual String Type { get; set; }

        /// <summary>
        /// 数量；
        /// </summary>
		public virtual decimal Qty { get; set; }

        /// <summary>
        /// 设置范围损耗率；
        /// </summary>
		public virtual bool IfLossRange { get; set; }
		/// <summary>
		/// LossRate is nullable here but a plain decimal on OrderBomTreeInPutDto. Copying a row
		/// back therefore needs a value chosen for null, such as 0 through GetValueOrDefault().
		/// </summary>
		public virtual decimal? LossRate { get; set; }
		/// <summary>
		/// RequireQty has the same nullable-versus-plain split as LossRate, so the same null
		/// handling applies when copying back.
		/// </summary>
		public virtual decimal? RequireQty { get; set; }

        /// <summary>
        /// 层次号；
        /// </summary>
		public virtual int Level { get; set; }
		/// <summary>
		/// ParDetailID and DetailID are long here, but ParDetailId and DetailId on
		/// OrderBomTreeInPutDto are int. A value above 2,147,483,647 cannot be copied back without
		/// overflow. Level also differs: it is an int here and a decimal on the input side.
		/// </summary>
		public virtual long ParDetailID { get; set; }
		/// <summary>
		/// DetailID has the same type as DetailRangeOutPutDto.DetailId, and both classes carry a
		/// BomId. Range rows can therefore be matched to a detail by the pair (BomId, DetailID),
		/// even though Detailrangelist already nests them.
		/// </summary>
		public virtual long DetailID { get; set; }

        /// <summary>
        /// 备注；
        /// </summary>
		public virtual string Remark { get; set; }

        /// <summary>
        /// 来源BOM类型；
        /// </summary>
		public virtual int FromBomType { get; set; }

        /// <summary>
        /// 来源BOMID；
        /// </summary>
		public virtual long FromBomID { get; set; }

        /// <summary>
        /// 来源BOM明细ID；
        /// </summary>
		public virtual long FromBomDetailID { get; set; }
		/// <summary>
		/// This class spells the fields ProcedureId, ProcedureUsercode and ProcedureFullname, where
		/// the procedure class and the input models use ProcedureID. C# names are case-sensitive,
		/// so code that reads or maps these must use this exact casing.
		/// </summary>
		public virtual int ProcedureId { get; set; }
		public virtual string ProcedureUsercode { get; set; }
		public virtual string ProcedureFullname { get; set; }

        /// <summary>
        /// 明细-范围列表；
        /// </summary>
		public virtual List<DetailRangeOutPutDto> Detailrangelist { get; set; }
    }

    /// <summary>
    /// 订单BOM-明细-范围表模型；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DetailRangeOutPutDto
    {
		
        /// <summary>
        /// 订单BOMId；
        /// </summary>
		public virtual int BomId { get; set; }

        /// <summary>
        /// 明细Id；
        /// </summary>
		public virtual long DetailId { get; set; }

        /// <summary>
        /// 范围最小量；
        /// </summary>
		public virtual decimal? RangeMin { get; set; }

        /// <summary>
        /// 范围最大量；
        /// </summary>
		public virtual decimal? RangeMax { get; set; }

        /// <summary>
        /// 损耗率串；
        /// </summary>
		public virtual string LossRateStr { get; set; }

        /// <summary>
        /// 损耗率；
        /// </summary>
		public virtual decimal? LossRate { get; set; }

        /// <summary>
        /// 排序号；
        /// </summary>
		public virtual int ShowOrder { get; set; }
    }

    /// <summary>
    /// 订单BOM模型；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderBomOutPutDto
    {
		
        /// <summary>
        /// 单据日期；
        /// </summary>
		public virtual DateTime BillDate { get; set; }

        /// <summary>
        /// BOMId；
        /// </summary>
		public virtual int BomId { get; set; }

        /// <summary>
        /// BOM单据编号；
        /// </summary>
		public virtual String BillCode { get; set; }
		/// <summary>
		/// Bid is an int and BName a string. Nothing on the class ties the two together.
		/// </summary>
		public virtual int Bid { get; set; }
		public virtual String BName { get; set; }

        /// <summary>
        /// 单据订单数；
        /// </summary>
		public virtual decimal OrderQty { get; set; }

        /// <summary>
        /// 主产品ID；
        /// </summary>
		public virtual int OrderPid { get; set; }

        /// <summary>
        /// 主产品代码；
        /// </summary>
		public virtual String OrderPCode { get; set; }

        /// <summary>
        /// 主产品；
        /// </summary>
		public virtual String OrderPName { get; set; }

        /// <summary>
        /// 产品编号；
        /// </summary>
		public virtual int ItemId { get; set; }

        /// <summary>
        /// 产品编号；
        /// </summary>
		public virtual String ItemName { get; set; }
		/// <summary>
		/// UName has no id field beside it, unlike ItemId and ItemName above it.
		/// </summary>
		public virtual String UName { get; set; }

        /// <summary>
        /// 单据备注；
        /// </summary>
		public virtual string OrderRemarks { get; set; }

        /// <summary>
        /// 物料代码；
        /// </summary>
		public virtual string BomCode { get; set; }

        /// <summary>
        /// 产品全称；
        /// </summary>
		public virtual string BomName { get; set; }

        /// <summary>
        /// 规格；
        /// </summary>
		public virtual string OrderStandard { get; set; }

        /// <summary>
        /// 型号；
        /// </summary>
		public virtual string OrderType { get; set; }

        /// <summary>
        /// BOM版本；
        /// </summary>
		public virtual string BomVersion { get; set; }

        /// <summary>
        /// 固定工时；
        /// </summary>
		public virtual decimal FixedTime { get; set; }

        /// <summary>
        /// 备注；
        /// </summary>
		public virtual string Comment { get; set; }

        /// <summary>
        /// 说明；
        /// </summary>
		public virtual string Explain { get; set; }

        /// <summary>
        /// 来源单据编号ID；
        /// </summary>
		public virtual long OrderBillNumberId { get; set; }

        /// <summary>
        /// 来源单据类型；
        /// </summary>
		public virtual int OrderBillType { get; set; }

        /// <summary>
        /// 来源单据ID；
        /// </summary>
		public virtual int OrderBillId { get; set; }

        /// <summary>
        /// 审核标记；
        /// </summary>
		public virtual bool IfAudit { get; set; }

        /// <summary>
        /// 附件标志；
        /// </summary>
		public virtual bool WithFile { get; set; }

        /// <summary>
        /// 制单人；
        /// </summary>
		public virtual String MakerName { get; set; }

        /// <summary>
        /// 修改人；
        /// </summary>
		public virtual String ReviserName { get; set; }

        /// <summary>
        /// 审核人；
        /// </summary>
		public virtual String AuditorName { get; set; }

        /// <summary>
        /// 制单人；
        /// </summary>
		public virtual int Maker { get; set; }

        /// <summary>
        /// 审核人；
        /// </summary>
		public virtual int Auditor { get; set; }

        /// <summary>
        /// 修改人ID；
        /// </summary>
		public virtual int Reviser { get; set; }

        /// <summary>
        /// 工序下达；
        /// </summary>
		public virtual int ProcedureType { get; set; }

        /// <summary>
        /// 草稿标记；
        /// </summary>
		public virtual bool Draft { get; set; }

        /// <summary>
        /// 产出节点；
        /// </summary>
		public virtual bool IfPNodeShowAll { get; set; }

        /// <summary>
        /// 产出预期比例总计；
        /// </summary>
		public virtual decimal? ShareRateTotal { get; set; }

        /// <summary>
        /// 订单BOM草稿库-窗从档；
        /// </summary>
		public virtual List<OrderBomDetailOutPutDto> Detail { get; set; }

        /// <summary>
        /// 订单BOM草稿库-窗副产品；
        /// </summary>
		public virtual List<OrderBomSideProductOutPutDto> SideProducts { get; set; }

        /// <summary>
        /// 订单BOM草稿库-窗工序；
        /// </summary>
		public virtual List<OrderBomProcedureOutPutDto> Procedures { get; set; }
		/// <summary>
		/// The header has its own 25 slots, apart from those on each procedure and side-product
		/// row, so a value stored at bill level is not repeated on the rows.
		/// </summary>
		public virtual string BillDIY_Ud1 { get; set; }
		public virtual string BillDIY_Ud2 { get; set; }
		public virtual string BillDIY_Ud3 { get; set; }
		public virtual string BillDIY_Ud4 { get; set; }
		public virtual string BillDIY_Ud5 { get; set; }
		public virtual string BillDIY_Ud6 { get; set; }
		public virtual string BillDIY_Ud7 { get; set; }
		public virtual string BillDIY_Ud8 { get; set; }
		public virtual string BillDIY_Ud9 { get; set; }
		public virtual string BillDIY_Ud10 { get; set; }
		public virtual string BillDIY_Ud11 { get; set; }
		public virtual string BillDIY_Ud12 { get; set; }
		public virtual string BillDIY_Ud13 { get; set; }
		public virtual string BillDIY_Ud14 { get; set; }
		public virtual string BillDIY_Ud15 { get; set; }
		/// <summary>
		/// The header's decimal? slots 16–25 stay null when unset, as they do on the row classes.
		/// </summary>
		public virtual decimal? BillDIY_Ud16 { get; set; }
		public virtual decimal? BillDIY_Ud17 { get; set; }
		public virtual decimal? BillDIY_Ud18 { get; set; }
		public virtual decimal? BillDIY_Ud19 { get; set; }
		public virtual decimal? BillDIY_Ud20 { get; set; }
		public virtual decimal? BillDIY_Ud21 { get; set; }
		public virtual decimal? BillDIY_Ud22 { get; set; }
		public virtual decimal? BillDIY_Ud23 { get; set; }
		public virtual decimal? BillDIY_Ud24 { get; set; }
		/// <summary>
		/// The header's slot list ends here, at 25, matching the two row classes.
		/// </summary>
		public virtual decimal? BillDIY_Ud25 { get; set; }
    }

    /// <summary>
    /// 工艺用料关联物料模型，配合订单模块取物料其他信息；
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PtypeInfoDto
    {
		
        /// <summary>
        /// PtypeInfoDto holds no product id, so a caller that fetches it must keep track of which
        /// product the values belong to. Standard and Type share names with the fields on
        /// OrderBomDetailOutPutDto, and UFullName with the field on the side-product row.
        /// </summary>
        public virtual String Standard { get; set; }
		public virtual String Type { get; set; }
		public virtual String UFullName { get; set; }
        /// <summary>
        /// ItemTypeid is spelled with a lower-case "id", unlike the Id and ID names elsewhere. It
        /// is a plain int, so a missing value reads as 0 rather than null.
        /// </summary>
        public virtual int ItemTypeid { get; set; }
    }

}
