using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill.SaleModules
{
    /// <summary>
    /// Sale line DTO. It repeats the assistant-unit members of StocksModules_DetailsBaseDto because
    /// the two types do not share that base.
    /// </summary>
    public class SaleModules_DetailsBaseDto : SaleModules_DetailsBaseModel, IDto
    {
        /// <summary>
        /// 前端选中的单位(非基础单位时候有效).
        /// 兼容旧版本,记录辅助单位的ID
        /// </summary>
        public String CustomAssistantUnit { get; set; }

        /// <summary>
        /// 多辅助单位数据 2016-01-19 因为主表和多辅助单位摘要签收那边用的是统一个自定义字段名称, 所以只能 我这边单独列出来 不然 字段对应不到Assistant那块...
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
