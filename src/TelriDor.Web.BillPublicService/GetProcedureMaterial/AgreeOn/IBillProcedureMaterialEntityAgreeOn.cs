/*
 * Describes a bill detail row, keyed by an int detail ID, that carries its procedure material
 * list, a quantity and the task bill it belongs to.
 */
namespace TelriDor.Web.BillPublicService.GetProcedureMaterial.AgreeOn
{
    using System;
    using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;

    using TelriDor.Web.Models;


    /// <summary>
    ///     点击【自动取用料】按钮的时候从生产单的工序用料-当前行的W带I的 共用明细加载工艺工序用料共用明细数据，相应字段赋值之后按照如下规则插入TASKBILLDETAILS和PPDETAILS表
    /// </summary>
    public interface IBillProcedureMaterialEntityAgreeOn : IBillDetailsIDAgreeOn<int>
    {
        System.Collections.Generic.IList<ProcedureMaterialEntity> ProcedureMaterial { get; set; }
        /// <summary>
        /// Nullable, so an unset quantity stays distinct from zero.
        /// </summary>
        Decimal? Qty { get; set; }

        Int64 TaskBillNumberID { get; set; }

        Int32 TaskBillID { get; set; }
    }
}
