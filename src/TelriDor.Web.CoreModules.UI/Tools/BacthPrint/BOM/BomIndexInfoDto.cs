using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM
{
    /// <summary>
    /// BOM header for printing, with lower-case keys. ProcedureType is 1 or 2 and defaults to 1.
    /// Qty and FixedTime are nullable here, unlike in OrderBomOutDto.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class BomIndexInfoDto
    {

        /// <summary>
        /// BOM单ID
        /// </summary>
        public int BomId { get; set; }
        /// <summary>
        /// BOM单编码
        /// </summary>
        public string BomCode { get; set; }
        /// <summary>
        /// BOM名称--PNodename
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// BOM类型ID
        /// </summary>
        public int BomTypeId { get; set; }

        /// <summary>
        /// BOM类型名称
        /// </summary>
        public string BomTypeName { get; set; }


        /// <summary>
        /// 产品编码
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string PUserName { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string PUserCode { get; set; }
        /// <summary>
        /// 成品货品编码
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// 成品型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 成品规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string UFullName { get; set; }

        /// <summary>
        /// 货品名称
        /// </summary>
        public string ItemFullName { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// 定额时间
        /// </summary>
        public decimal? FixedTime { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 抬头
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }


        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 审定人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 分成率合计
        /// </summary>
        public decimal? ShareRateTotal { get; set; }

        /// <summary>
        /// 工序类型 工序类型（1：对象专业化形式  2：工艺专业化形式） 默认1
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// BOM单明细
        /// </summary>
        public List<BomDetailDto> Detail { get; set; }

        /// <summary>
        /// BOM单副产品
        /// </summary>
        public List<BomSideProductDto> SideProducts { get; set; }

        /// <summary>
        /// BOM单工序
        /// </summary>
        public List<BomProcedureDto> Procedures { get; set; }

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
