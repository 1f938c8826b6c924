/*
 * Carries one procedure row for a bill; BillUISearchUtil returns it from GetPTypeProcedures,
 * GetProcedures, GetProcedureAfterChoose and GetProcedureByBomIDAfterChoose. Each row ties a
 * product and BOM to a procedure and the one that follows it. It also carries dates, salary
 * figures and quantities, ID and name pairs for the work group, employee, WID and equipment, and
 * twenty-five custom fields. It is Serializable, carries the EntityClass attribute with
 * LowerCaseKey set, and holds no logic.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    /// <summary>
    /// 获取物料工艺数据
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OutSearchPtypeProcedureDto
    {
        /// <summary>
        /// The only property with an initializer: it stays false unless the query result or a
        /// caller sets it.
        /// </summary>
        public bool IsRefer { get; set; } = false;

        public int PID { get; set; }

        public string PFullName { get; set; }

        public string PUserCode { get; set; }

        public int BomID { get; set; }

        public int RelativeProductRowID { get; set; }

        public int ProcedureID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// The Next fields repeat the ID, code and name shape of ProcedureID, UserCode and FullName
        /// for the following procedure.
        /// </summary>
        public int NextProcedureID { get; set; }

        public string NextUserCode { get; set; }

        public string NextFullName { get; set; }

        public int WorkGroupID { get; set; }

        public string WorkGroupFullName { get; set; }

        /// <summary>
        /// StartDate and EndDate are held as strings, so their format is whatever the source
        /// produces; nothing here parses them.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public decimal Salary { get; set; }

        public decimal SalaryHor { get; set; }

        /// <summary>
        /// AllowOverMove is an int with a separate text form in AllowOverMoveStr; this class does
        /// not keep the two in step.
        /// </summary>
        public int AllowOverMove { get; set; }

        public string AllowOverMoveStr { get; set; }

        public int PricingType { get; set; }

        public int ProcedureType { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int WID { get; set; }

        public string WFullName { get; set; }

        public int EquipmentID { get; set; }

        public string EQFullName { get; set; }

        public string Remarks { get; set; }

        public decimal DispatchQty { get; set; }

        public decimal HandOverQty { get; set; }

        public decimal ReportQty { get; set; }

        public string ProcedureSource { get; set; }

        public decimal GetMaterialQty { get; set; }

        public decimal BackMaterialQty { get; set; }

        public decimal IniReportQty { get; set; }

        public decimal SelfMadeScrapQty { get; set; }

        public decimal MaterialScrapQty { get; set; }

        public decimal QualifiedQty { get; set; }

        public decimal Productqty { get; set; }

        public string ProcedureFlowUsercode { get; set; }

        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// billdiy_ud1 to billdiy_ud15 are strings, while billdiy_ud16 to billdiy_ud25 below are
        /// nullable decimals, so the numeric ones can be empty rather than zero.
        /// </summary>
        public string billdiy_ud1 { get; set; }
        public string billdiy_ud2 { get; set; }
        public string billdiy_ud3 { get; set; }
        public string billdiy_ud4 { get; set; }
        public string billdiy_ud5 { get; set; }
        public string billdiy_ud6 { get; set; }
        public string billdiy_ud7 { get; set; }
        public string billdiy_ud8 { get; set; }
        public string billdiy_ud9 { get; set; }
        public string billdiy_ud10 { get; set; }
        public string billdiy_ud11 { get; set; }
        public string billdiy_ud12 { get; set; }
        public string billdiy_ud13 { get; set; }
        public string billdiy_ud14 { get; set; }
        public string billdiy_ud15 { get; set; }
        public decimal? billdiy_ud16 { get; set; }
        public decimal? billdiy_ud17 { get; set; }
        public decimal? billdiy_ud18 { get; set; }
        public decimal? billdiy_ud19 { get; set; }
        public decimal? billdiy_ud20 { get; set; }
        public decimal? billdiy_ud21 { get; set; }
        public decimal? billdiy_ud22 { get; set; }
        public decimal? billdiy_ud23 { get; set; }
        public decimal? billdiy_ud24 { get; set; }
        public decimal? billdiy_ud25 { get; set; }

    }
}
