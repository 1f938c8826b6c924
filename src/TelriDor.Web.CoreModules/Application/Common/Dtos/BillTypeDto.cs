using System;
using System.Linq.Expressions;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 单据类型
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BillTypeDto
    {
        /// <summary>
        /// 单据类型ID
        /// </summary>
        public Int32 Billtype { get; set; }
        /// <summary>
        /// 单据名称
        /// </summary>
        public String BillName { get; set; }
        /// <summary>
        /// 单据大类
        /// </summary>
        public String BillModule { get; set; }
        /// <summary>
        /// 单据大类名称
        /// </summary>
        public String BillModuleName { get; set; }
        /// <summary>
        /// 单据类型排序编号
        /// </summary>
        public Int32 SortId { get; set; }
        /// <summary>
        /// 主表
        /// </summary>
        public String IndexTable { get; set; }
        /// <summary>
        /// 从表
        /// </summary>
        public String DetailTable { get; set; }
    }
}
