/*
 * A serializable row object for one quantity line of a self-made material bill. It carries a
 * composite key (BillNumberID, BillType, BillID, ID), a ShowOrder, a procedure, a quantity and a
 * remark, plus a link back to a source bill line through FromBillnumberId, FromBillType and
 * FromBillId. It has no logic of its own. The attributes on each property give its bill field key,
 * its control name and action, its display label and its number or string check. The four key
 * properties are also marked as read-only grid columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Attributes;
using DisplayAttribute = TelriDor.Web.Models.Attributes.DisplayAttribute;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// The class implements IBillDetailsIDAgreeOn in both its plain and its int-typed form, so code
    /// that takes either interface can use it. Control names mostly match the property names.
    /// ProcedureID is the exception: its control name is "LProcedureID", while its control action
    /// stays "ProcedureID".
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SelfMadeMaterialBillProductMaterialQtyDto : IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>
    {
        /// <summary>
        /// This property has no BillField, Display or control attributes, unlike every other
        /// property here. The same-named property on plan detail rows is read by the plan validator
        /// as a zero-based row position and shifted by one for messages.
        /// </summary>
        public int __RowIndex { get; set; }
        #region 复合主键字段

        /// <summary>
        /// BillNumberID 单据内码
        /// </summary>	
        [ReadOnlyGridColumn, BillField(BillFieldKeys.Billnumberid)]
        [Display(Name = "BillNumberID", ShowSiblings = true)]
        [NumberField(ErrorMessage = "[BillNumberID] 字段当前值[{0}]设置异常"), ControlName("BillNumberID"), ControlAction("BillNumberID"), ControlDesc("BillNumberID 单据内码")]
        public long BillNumberID { get; set; }

        /// <summary>
        /// BillType 单据类型
        /// </summary>	
        [ReadOnlyGridColumn, BillField(BillFieldKeys.Billtype)]
        [Display(Name = "单据类型", ShowSiblings = true)]
        [NumberField(ErrorMessage = "[单据类型] 字段当前值[{0}]设置异常"), ControlName("BillType"), ControlAction("BillType"), ControlDesc("BillType 单据类型")]
        public BillType BillType { get; set; }

        /// <summary>
        /// BillID 关联单据内码
        /// </summary>	
        [ReadOnlyGridColumn, BillField(BillFieldKeys.Billid)]
        [Display(Name = "关联单据内码", ShowSiblings = true)]
        [NumberField(ErrorMessage = "[关联单据内码] 字段当前值[{0}]设置异常"), ControlName("BillID"), ControlAction("BillID"), ControlDesc("BillID 关联单据内码")]
        public long BillID { get; set; }

        /// <summary>
        /// ID 标识ID
        /// </summary>	
        [ReadOnlyGridColumn, BillField(BillFieldKeys.Id)]
        [Display(Name = "表体项次", ShowSiblings = true)]
        [NumberField(ErrorMessage = "[标识ID] 必填字段"), ControlName("ID"), ControlAction("ID"), ControlDesc("ID 标识ID")]
        public int ID { get; set; }
        #endregion
        /// <summary>
        /// ShowOrder 本标识在一张单据的不同子单据间的相对显示顺序,每张单据的第一子单据为0
        /// </summary>	
        [BillField(BillFieldKeys.Showorder)]
        [Display(Name = "本标识在一张单据的不同子单据间的相对显示顺序,每张单据的第一子单据为0", ShowSiblings = true)]
        [NumberField(ErrorMessage = "[ShowOrder] 字段当前值[{0}]设置异常"), ControlName("ShowOrder"), ControlAction("ShowOrder"), ControlDesc("ShowOrder 本标识在一张单据的不同子单据间的相对显示顺序,每张单据的第一子单据为0")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// ProcedureID 工序ID
        /// </summary>	
        [BillField(BillFieldKeys.Procedureid)]
        [NumberField(ErrorMessage = "[工序代码/名称] 字段当前值[{0}]设置异常"), ControlName("LProcedureID"), ControlAction("ProcedureID"), ControlDesc("ProcedureID 工序ID")]
        [Display(Name = "工序代码/名称", ShowSiblings = true)]
        public int ProcedureID { get; set; }

        /// <summary>
        /// Qty 数量
        /// </summary>	
        [BillField(BillFieldKeys.Qty)]
        [CommaSeparated]
        [NumberField(ErrorMessage = "[数量] 字段当前值[{0}]设置异常"), ControlName("Qty"), ControlAction("Qty"), ControlDesc("Qty 数量")]
        [Display(Name = "数量", ShowSiblings = true)]
        public decimal Qty { get; set; }

        /// <summary>
        /// remarks 备注
        /// </summary>	
        [BillField(BillFieldKeys.Remarks)]
        [FieldString(ErrorMessage = "[remarks] 字段当前值[{0}]设置异常"), ControlName("Remarks"), ControlAction("Remarks"), ControlDesc("remarks 备注")]
        [Display(Name = "备注", ShowSiblings = true)]
        public string Remarks { get; set; }
        #region 单据间关联复合字段 来源单据

        /// <summary>
        /// FromBillNumberID 来源单据内码
        /// </summary>	
        [BillField(BillFieldKeys.Frombillnumberid)]
        [NumberField(ErrorMessage = "[来源单据内码] 字段当前值[{0}]设置异常"), ControlName("FromBillNumberID"), ControlAction("FromBillNumberID"), ControlDesc("FromBillNumberID 来源单据内码")]
        [Display(Name = "来源单据内码", ShowSiblings = true)]
        public long FromBillnumberId { get; set; }

        /// <summary>
        /// FromBillType 来源单据类型
        /// </summary>	
        [BillField(BillFieldKeys.Frombilltype)]
        [NumberField(ErrorMessage = "[来源单据类型] 字段当前值[{0}]设置异常"), ControlName("FromBillType"), ControlAction("FromBillType"), ControlDesc("FromBillType 来源单据类型")]
        [Display(Name = "来源单据类型", ShowSiblings = true)]
        public BillType FromBillType { get; set; }

        /// <summary>
        /// FromBillID 来源子单据ID
        /// </summary>	
        [BillField(BillFieldKeys.Frombillid)]
        [NumberField(ErrorMessage = "[来源子单据ID] 字段当前值[{0}]设置异常"), ControlName("FromBillID"), ControlAction("FromBillID"), ControlDesc("FromBillID ")]
        [Display(Name = "来源子单据ID", ShowSiblings = true)]
        public long FromBillId { get; set; }
        #endregion
    }
}
