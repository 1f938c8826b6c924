/*
 * Carries an expense-type selector's bill type, filter, multi-select switch and a switch for the
 * drop-down's top-rows query.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class ExpensesTypeSelectorPageParams : PageBaseParams
    {

        public ExpensesTypeSelectorPageParams()
        {
            IsSkipExactQuery = false;
            // A fresh instance holds an empty filter rather than null; IsSkipExactQuery above is
            // set to false, which is its default anyway.
            Filter = string.Empty;
        }

        /// <summary>
        /// 是否精确查找
        /// </summary>
        public bool IsSkipExactQuery { get; set; }

        public BillType BillType { get; set; }

        public string Filter { get; set; }
        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }

        /// <summary>
        /// 下拉控件查询前N条数据
        /// </summary>
        public bool DropDownInfoQuery { get; set; }
    }
}
