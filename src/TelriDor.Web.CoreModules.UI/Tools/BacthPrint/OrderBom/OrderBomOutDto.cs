using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom
{
    /// <summary>
    /// A production order's BOM for printing, with lower-case keys. Detail, SideProducts and
    /// Procedures hold its child lists.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class OrderBomOutDto
    {
        /// <summary>
        /// 生产订单单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// BOMID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// BOM单编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 生产订单名称
        /// </summary>
        public string BName { get; set; }

        /// <summary>
        /// 生产数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string PUserCode { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string PUserName { get; set; }


        /// <summary>
        /// 货品编码
        /// </summary>
        public string ItemName { get; set; }


        /// <summary>
        /// 计量单位
        /// </summary>
        public string UFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        #region 比TelriDor.Domain.Orders.BillOrder.BomOutDto中多余的属性
        /// <summary>
        /// BOM单编码
        /// </summary>
        public string BomCode { get; set; }

        /// <summary>
        /// BOM名称
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }


        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }


        /// <summary>
        /// BOM单版本
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// 定额时间
        /// </summary>
        public decimal FixedTime { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 抬头
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 原始BomId
        /// </summary>
        public string OriginalCode { get; set; }

        /// <summary>
        /// 原始BOM名称
        /// </summary>
        public string OriginalName { get; set; }

        /// <summary>
        /// 原始规格
        /// </summary>
        public string OriginalStandard { get; set; }

        /// <summary>
        /// 原始型号
        /// </summary>
        public string OriginalType { get; set; }

        /// <summary>
        /// 原始数量
        /// </summary>
        public decimal OriginalQty { get; set; }
        /// <summary>
        /// 原始损耗率
        /// </summary>
        public decimal? OriginalLossRate { get; set; }
        /// <summary>
        /// 原始需求数量
        /// </summary>
        public decimal? OriginalRequireQty { get; set; }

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
        /// 拆件是否显示所有物料
        /// </summary>
        public bool IfPNodeShowAll { get; set; }

        /// <summary>
        /// 分成率合计
        /// </summary>
        public decimal? ShareRateTotal { get; set; }

        #endregion

        /// <summary>
        /// BOM单明细
        /// </summary>
        public List<OrderBomDetailOutDto> Detail { get; set; }

        /// <summary>
        /// BOM单副产品
        /// </summary>
        public List<OrderBomSideProductOutDto> SideProducts { get; set; }

        /// <summary>
        /// BOM单工序
        /// </summary>
        public List<OrderBomProcedureOutDto> Procedures { get; set; }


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
