/*
 * Carries a business-type selector's bill type and filter text.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class BussinessTypeSelectorPageParam: PageBaseParams
    {

        public BussinessTypeSelectorPageParam()
        {
            IsSkipExactQuery = false;
            // A fresh instance holds an empty filter rather than null, so string operations on it
            // need no null check unless a caller later sets null.
            Filter = string.Empty;
        }

        /// <summary>
        /// 是否精确查找
        /// </summary>
        public bool IsSkipExactQuery { get; set; }

        public BillType BillType { get; set; }

        public string Filter { get; set; }
    }
}
