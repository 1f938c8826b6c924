/*
 * Holds one procedure row of a self-made task bill for saving. It is a flat property bag with no
 * behaviour, linked to its bill by BillNumberID and keyed by an int ID, as the int argument of its
 * detail interface requires.
 */
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// Marks the type for runtime serialization; every property is a primitive, string, decimal or
    /// nullable DateTime, so no member type stands in the way.
    /// </summary>
    [Serializable]
    public class SelfMadeTaskBillProcedure_SaveDto : IBillDetailsIDAgreeOn<int>
    {
        public int __RowIndex { get; set; }
        public int ID { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int BomID { get; set; }
        public int PID { get; set; }
        public int ProcedureID { get; set; }
        public int NextProcedureID { get; set; }
        public int WorkGroupID { get; set; }
        public string WorkGroupFullName { get; set; }
        /// <summary>
        /// Both dates are nullable, so a row can be saved without a schedule; they stay null unless
        /// set.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal Salary { get; set; }
        public decimal SalaryHor { get; set; }
        public int AllowOverMove { get; set; }
        public int PricingType { get; set; }
        public int EID { get; set; }
        public int WID { get; set; }
        public string WFullname { get; set; }
        public int EquipmentID { get; set; }
        public string EQFullName { get; set; }
        /// <summary>
        /// Unset decimal quantities default to 0m, not null.
        /// </summary>
        public decimal ConcessionQty { get; set; }
        public string Remarks { get; set; }
        public int RelativeProductRowID { get; set; }
        public decimal ProductQty { get; set; }
        public decimal DispatchQty { get; set; }
        public decimal HandOverQty { get; set; }
        public decimal ReportQty { get; set; }
        public string ProcedureSource { get; set; }
        public decimal GetMaterialQty { get; set; }
        public decimal BackMaterialQty { get; set; }
        public decimal IniReportQty { get; set; }
        public bool IsRefer { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }
        public decimal QualifiedQty { get; set; }
    }
}
