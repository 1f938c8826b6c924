/*
 * Holds one processing-step row of a BOM for batch printing. The row covers the step and the step
 * after it, the work group, the person in charge, equipment, wages, attachments and 25
 * user-defined fields. Many of its property names, lower-cased, match the keys that BomTemplate's
 * processing-step columns look up, such as bomid, level, salaryhor, pricingtype and
 * hasallowovermove.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class BomProcedureDto
    {
        /// <summary>
        /// 唯一ID表示
        /// </summary>
        public long Id { get; set; }

        public int BomId { get; set; }

        public int Level { get; set; }

        public string WFullName { get; set; }  //加工工序名称

        public string WUserCode { get; set; }  //加工工序代码

        public string WorkGroupFullName { get; set; }  //工作组名称

        public string WorkGroupUserCode { get; set; }  //工作组

        public decimal Salary { get; set; }  //基本小时工资
        public string pricingType { get; set; }
        public decimal SalaryHor { get; set; } //基本单位工资

        public string EFullName { get; set; } //负责人

        public string EUserCode { get; set; }

        public string EquipmentFullName { get; set; } //设备名称

        public string EquipmentUserCode { get; set; } //设备代码

        /// <summary>
        /// The permission is held twice, as a bool here and as text in HasAllowOverMove. The
        /// printed column hasallowovermove reads the text one.
        /// </summary>
        public bool AllowOverMove { get; set; }  //是否允许超量移交

        public string HasAllowOverMove { get; set; }  //是否允许超量移交

        public string FullName { get; set; } //操作人全名

        public string UserCode { get; set; }  //操作人代码

        public string NextFullName { get; set; }  //下一工序全名

        public string NextUserCode { get; set; }   //下一工序代码

        public int ShowOrder { get; set; }  //显示顺序号

        public string Remarks { get; set; }  //备注

        public string ProcedureFileStr { get; set; } //工序附件

        public string FileNames { get; set; } //附件

        public string FileIds { get; set; }  //附件ID

        /// <summary>
        /// BillDIY_Ud1 to Ud15 hold text and Ud16 to Ud25 hold nullable decimals.
        /// ProcessUserDefineList maps user-defined process columns onto these slots by their
        /// number, for example billdiy_ud2.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        public string BillDIY_Ud2 { get; set; }

        public string BillDIY_Ud3 { get; set; }

        public string BillDIY_Ud4 { get; set; }

        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }

        public string BillDIY_Ud7 { get; set; }

        public string BillDIY_Ud8 { get; set; }

        public string BillDIY_Ud9 { get; set; }

        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }

        public string BillDIY_Ud12 { get; set; }

        public string BillDIY_Ud13 { get; set; }

        public string BillDIY_Ud14 { get; set; }

        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// Null means the field has no value. A user-defined column carries an empty Type, so
        /// Formatdata prints the value unconverted, null included.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        public decimal? BillDIY_Ud17 { get; set; }

        public decimal? BillDIY_Ud18 { get; set; }

        public decimal? BillDIY_Ud19 { get; set; }

        public decimal? BillDIY_Ud20 { get; set; }

        public decimal? BillDIY_Ud21 { get; set; }

        public decimal? BillDIY_Ud22 { get; set; }

        public decimal? BillDIY_Ud23 { get; set; }

        public decimal? BillDIY_Ud24 { get; set; }

        public decimal? BillDIY_Ud25 { get; set; }

    }
}
