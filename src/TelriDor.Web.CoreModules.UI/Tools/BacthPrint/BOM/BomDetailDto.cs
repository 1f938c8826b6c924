using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM
{
    /// <summary>
    /// A material line of a standalone BOM. PidBomId is the original BOM and ParPId the original
    /// parent line. Custom fields 1 to 15 are text, and 16 to 25 are nullable numbers.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class BomDetailDto
    {

        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 层级
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// BOM单ID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 原始的BOMID
        /// </summary>
        public int PidBomId { get; set; }


        /// <summary>
        /// 父件ID
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string UFullName { get; set; }

       

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureId { get; set; }
        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureUsercode { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureFullname { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal? LossRate { get; set; }
        /// <summary>
        /// 需求数量
        /// </summary>
        public decimal? RequireQty { get; set; }
        /// <summary>
        /// 原始物料父件明细ID
        /// </summary>
        public int ParPId { get; set; }


        /// <summary>
        /// 材料耗用方式
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 是否损耗自动转入下阶 默认false
        /// </summary>
        public bool IfLossRange { get; set; }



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
