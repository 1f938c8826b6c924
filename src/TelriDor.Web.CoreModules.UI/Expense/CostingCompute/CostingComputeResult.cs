/*
 * Shows the outcome of a calculation: the page parameters carry the lists of products that
 * succeeded and failed, Initialize passes both to the page as data sources, and the failure
 * section is turned on only when that list has entries.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Expense.CostingCompute
{
    /// <summary>
    /// 成本计算结果页面
    /// </summary>
    public class CostingComputeResult : ParamsPagerController<CostingComputeResultPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            base.Context["SuccessDataSource"] =pageParams.SuccessPIDs;
            base.Context["ErrorDataSource"] = pageParams.ErrorPIDs;

            // A non-empty failure list turns the error section on.
            if (pageParams.ErrorPIDs.Count>0)
            {
                base.Context["showError"] = true;//显示 计算失败的商品 信息
            }
            else
            {
                base.Context["showError"] = false;
            }
        }
    }

    [Serializable]
    public class CostingComputeResultPageParam : PageBaseParams
    {
        /// <summary>
        /// 计算成功的商品列表
        /// </summary>
        public System.Collections.IList SuccessPIDs { get; set; }

        /// <summary>
        /// 计算失败的商品列表
        /// </summary>
        public System.Collections.IList ErrorPIDs { get; set; }
    }
}
