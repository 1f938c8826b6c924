using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom
{
    /// <summary>
    /// One process step of an order BOM. PricingType is AWORK for piecework and ATIME for
    /// time-based pay.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class OrderBomProcedureOutDto
    {/// <summary>
     /// 明细ID
     /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// BOM单ID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 机台ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 机台名称
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 机台编码
        /// </summary>
        public string WUserCode { get; set; }

        /// <summary>
        /// 小组ID
        /// </summary>
        public int WorkGroupIDID { get; set; }
        /// <summary>
        /// 小组名称
        /// </summary>
        public string WorkGroupFullName { get; set; }
        /// <summary>
        /// 小组编码
        /// </summary>
        public string WorkGroupUserCode { get; set; }

        /// <summary>
        /// 工价
        /// </summary>
        public decimal Salary { get; set; }
        /// <summary>
        /// 小时工价
        /// </summary>
        public decimal SalaryHor { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 员工编码
        /// </summary>
        public string EUserCode { get; set; }


        /// <summary>
        /// 使用设备ID
        /// </summary>
        public int EquipmentID { get; set; }
        /// <summary>
        /// 使用设备名称
        /// </summary>
        public string EquipmentFullName { get; set; }
        /// <summary>
        /// 使用设备编码
        /// </summary>
        public string EquipmentUserCode { get; set; }

        /// <summary>
        /// 计件/计时 AWORK 计件 ATIME 计时
        /// </summary>
        public string PricingType { get; set; }

        /// <summary>
        /// 是否允许驳回
        /// </summary>
        public bool AllowOverMove { get; set; }
        /// <summary>
        /// 是否允许驳回
        /// </summary>
        public string HasAllowOverMove { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 工序全名ProcedureID
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 工序编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 下一步工序ID
        /// </summary>
        public int NextProcedureID { get; set; }
        /// <summary>
        /// 下一步工序名称
        /// </summary>
        public string NextFullName { get; set; }
        /// <summary>
        /// 下一步工序编码
        /// </summary>
        public string NextUserCode { get; set; }
        /// <summary>
        /// 工序顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 工序文件ids
        /// </summary>
        public string ProcedureFileStr { get; set; }

        /// <summary>
        /// 附件文件名称
        /// </summary>
        public string FileNames { get; set; }
        /// <summary>
        /// 附件文件ids
        /// </summary>
        public string FileIds { get; set; }










        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public string BillDIY_Ud15 { get; set; }


        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 自定义的属性1。可以存储需要的文字内容
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
    }
}
