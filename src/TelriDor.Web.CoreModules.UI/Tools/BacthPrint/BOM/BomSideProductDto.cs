/*
 * Holds one side-product row of a BOM for batch printing: the material, its unit and quantity, its
 * share of cost, display order, remarks and 25 user-defined fields. BomTemplate's side-product
 * section prints usercode, fullname, ufullname, qty and sharerate from such rows, by their
 * lower-cased names. It converts qty with ToQty and sharerate with ToPercentage.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class BomSideProductDto
    {
        /// <summary>
        /// 唯一ID表示
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Level and BomId fill the level and bomid columns that open every body section of the
        /// print.
        /// </summary>
        public int Level { get; set; }
        public int BomId { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 物料全名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string UFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 成本分摊比率
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 显示序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Ud1 to Ud15 hold text and Ud16 to Ud25 hold nullable decimals, the same layout as the
        /// processing-step row.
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
        /// A null here stays null in print, because user-defined columns have no Type and skip
        /// conversion.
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
