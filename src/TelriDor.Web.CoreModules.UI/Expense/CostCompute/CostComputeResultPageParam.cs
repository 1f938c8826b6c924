using System;
using System.Collections;

namespace TelriDor.Web.CoreModules.UI.Expense.CostCompute
{
  /// <summary>
  /// 商品成本计算结果页面参数
  /// </summary>
  [Serializable]
  public class CostComputeResultPageParam : TelriDor.Web.Core.Pages.PageBaseParams
  {
    /// <summary>
    /// 计算成功的商品记录Pids列表
    /// </summary>
    public IList SuccessPIDs { get; set; }

    /// <summary>
    /// 计算失败的商品记录Pids列表
    /// </summary>
    public IList ErrorPIDs { get; set; }

  }
}
