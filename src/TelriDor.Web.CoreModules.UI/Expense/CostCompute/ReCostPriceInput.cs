/*
 * Supports the manual cost price entry page. ReCostPriceInput passes the page parameter's
 * ReCostPriceTable to the context. ReCostPriceInputDataProvider copies that same list into an
 * in-memory DataTable once, in its constructor, and Query returns that table every time.
 * SetQueryParams is empty, so parameters passed later do not change the table.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;
using System.Collections;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Expense.CostCompute
{
  /// <summary>
  /// 成本价录入
  /// </summary>
  public class ReCostPriceInput : ParamsPagerController<ReCostPriceInputPageParam>
  {
    /// <summary>
    /// 页面初始化
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      Context["ReCostPriceInputDataSource"] = base.pageParams.ReCostPriceTable;
    }
  }

  [Serializable]
  public class ReCostPriceInputPageParam : PageBaseParams
  {
    public IList ReCostPriceTable { get; set; }
  }


  /// <summary>
  /// 成本价录入模块数据源
  /// </summary>
  [Serializable]
  public class ReCostPriceInputDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<ReCostPriceInputPageParam>
  {
    /// <summary>
    /// Filled once in the constructor and returned as-is by every Query call on this instance.
    /// </summary>
    private DataTable dt = new DataTable();
    public ReCostPriceInputDataProvider(ReCostPriceInputPageParam queryParams)
        : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
    {
      // Columns.Add(name) creates string columns, so pid, kid and inputcostprice are stored as
      // text.
      dt.Columns.Add("pid");
      dt.Columns.Add("pusercode");
      dt.Columns.Add("pfullname");
      dt.Columns.Add("kid");
      dt.Columns.Add("kusercode");
      dt.Columns.Add("kfullname");
      dt.Columns.Add("inputcostprice");
      // ReCostPriceTable must be non-null, and each element must be an IHashObject or the foreach
      // cast throws. Missing keys use the supplied defaults of 0 or an empty string.
      foreach (IHashObject sub in queryParams.ReCostPriceTable)
      {
        DataRow dr = dt.NewRow();
        dr["pid"] = sub.GetValue<int>("pid", 0);
        dr["pusercode"] = sub.GetValue<string>("pusercode", String.Empty);
        dr["pfullname"] = sub.GetValue<string>("pfullname", String.Empty);
        dr["kid"] = sub.GetValue<int>("kid", 0);
        dr["kusercode"] = sub.GetValue<string>("kusercode", String.Empty);
        dr["kfullname"] = sub.GetValue<string>("kfullname", String.Empty);
        dr["inputcostprice"] = sub.GetValue<decimal>("inputcostprice", 0);
        dt.Rows.Add(dr);
      }
    }

    protected override DataTable Query()
    {
      return this.dt;
    }

    public override void SetQueryParams(ReCostPriceInputPageParam argument)
    {
    }

  }

}
