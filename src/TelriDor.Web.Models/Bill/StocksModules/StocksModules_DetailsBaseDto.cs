/*
 * Detail DTO for stock bills that adds a selected assistant-unit ID string and a list of Assistant
 * unit records to the stock detail model.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill.StocksModules
{
    public class StocksModules_DetailsBaseDto : StocksModules_DetailsBaseModel
    {
        /// <summary>
        /// 前端选中的单位(非基础单位时候有效).
        /// 兼容旧版本,记录辅助单位的ID
        /// </summary>
        public String CustomAssistantUnit { get; set; }

        /// <summary>
        /// 多辅助单位数据
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
