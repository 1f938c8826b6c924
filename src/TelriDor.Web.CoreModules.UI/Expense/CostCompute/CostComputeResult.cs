/*
 * Shows the outcome of a cost computation: Initialize copies the success and error item lists from
 * the page parameters into the context, and sets showError to true only when the error list has at
 * least one entry.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Expense.CostCompute
{
  /// <summary>
  /// 计算成功的结果
  /// </summary>
  public class CostComputeResult : ParamsPagerController<CostComputeResultPageParam>
  {
    /// <summary>
    /// 页面初始化
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      Context["SuccessDataSource"] = base.pageParams.SuccessPIDs;
      Context["ErrorDataSource"] = base.pageParams.ErrorPIDs;

      if(base.pageParams.ErrorPIDs.Count > 0)
      {
        Context["showError"] = true;
      }
      else
      {
        Context["showError"] = false;
      }
    }
  }
}
