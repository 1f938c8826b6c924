/*
 * Runs a cost recalculation for the given sid and pids by calling one stored procedure inside a
 * transaction, and tells the client whether it succeeded, failed, or needs manual cost prices.
 * HandleCostAccounting sends every call through a static lock to Computing. Computing builds the
 * procedure parameters and turns the optional manual price list into a DataTable with ListToTable.
 * It then runs GP_Costing_ReRun and maps the return code and result tables to one of three result
 * types. Initialize fills the page context with the cost calculation limit flag and a label for
 * the configured costing method.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Data;
using System.Reflection;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Expense.CostCompute
{
  public class CostCompute : Galbenia.Web.Script.Page
  {
    public CostCompute() {
      
    }

    /// <summary>
    /// Used only in the catch block of Computing, to record exceptions.
    /// </summary>
    public ILogger Logger { get; set; } = IocInstance.Log;

    /// <summary>
    /// 页面初始化
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      Context["LimitCostCompute"] = LimitSetting.LIMIT_COSTCALCULATION;
      // Values 0 to 3 each get their own label; any other value falls back to the generic label in
      // the default branch.
      switch (UserConfigSetting.Costing)
      {
        case 0: Context["CostingName"] = "移动加权平均法"; break;
        case 1: Context["CostingName"] = "先进先出法"; break;
        case 2: Context["CostingName"] = "全月一次法"; break;
        case 3: Context["CostingName"] = "手工指定法"; break;
        default: Context["CostingName"] = "商品成本算法"; break;
      }
    }

    /// <summary>
    /// Static, so one lock object is shared by every page instance in the process, and only one
    /// cost computation runs at a time across all requests.
    /// </summary>
    private static object __locker = new object();

    /// <summary>
    /// 根据商品划分模块 进行成本计算
    /// </summary>
    /// <returns>返回计算结果</returns>
    [WebMethod]
    public BillResultOutput HandleCostAccounting(int sid, string pids, int ifautofreeze, int ifautomonthproc, string billldate, int workperiod, List<ReCostPriceEntity> dt)
    {
      // Other callers wait here until the current run ends, and a run may take up to the one-hour
      // command timeout.
      lock (__locker)
      {
        return Computing(sid, pids, ifautofreeze, ifautomonthproc, billldate, workperiod, dt);
      }
    }

    private BillResultOutput Computing(int sid, string pids, int ifautofreeze, int ifautomonthproc, string billldate, int workperiod, List<ReCostPriceEntity> dt)
    {
      using (var connection = IocInstance.Resolve<IDbContextFactory>("").Create())
      {
        int intReturn = 0;
        string Message = String.Empty;
        // The procedure's work belongs to this transaction, and every return path below commits or
        // rolls back before it returns.
        connection.BeginTransaction();
        try
        {
           
          var sqlPars = new SqlDbParameters();
          sqlPars.Add("@Poster", SessionManager.EID);
          sqlPars.Add("@intSID", sid);
          sqlPars.Add("@strPID", pids.AsEmptyIfNull());
          // A null dt is replaced by an empty list, so the procedure always receives a table with
          // the ReCostPriceEntity columns, even with no rows.
          sqlPars.Add("@InputCostPrice", dt != null ? ListToTable(dt) : ListToTable<ReCostPriceEntity>(new List<ReCostPriceEntity>()));
          sqlPars.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
          sqlPars.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);

          // The timeout is 60 * 60 = 3600 seconds.
          var resultTables = connection.ExecuteProcedureEx("GP_Costing_ReRun", sqlPars,
              dbTransaction: connection.Transaction, timeout: 60 * 60, commandType: CommandType.StoredProcedure);

          intReturn = sqlPars.Get<int>("@intReturn");
          Message = sqlPars.Get<string>("@strMsg");
          // A return code of -100 with at least one table means prices must be entered by hand.
          // All work is rolled back, and the first table goes back to the client so the call can
          // be repeated with dt filled.
          if (intReturn == -100 && resultTables.Length > 0)
          {
            //需要手工输入成本价
            connection.Rollback();
            return new BillResultOutput(new BillHandleResult
            {
              Message = String.Empty,
              Type = MsgType.WithCostPriceInput,
              MetaData = resultTables[0]
            });
          }
          // Success needs code 0 and at least one table; code 0 with no tables falls into the
          // error branch below.
          if (intReturn == 0 && resultTables.Length > 0)
          {
            connection.Commit();
            IHashObject hash = new HashObject();
            hash["successpids"] = resultTables[0];
            // Only exactly two tables fill errorpids from the second one; any other count leaves
            // it null.
            if (resultTables.Length == 2)
            {
              hash["errorpids"] = resultTables[1];
            }
            else {
              hash["errorpids"] = null;
            }
            return new BillResultOutput(new BillHandleResult
            {
              Message = String.Empty,
              Type = MsgType.WithOk,
              MetaData = hash
            });
          }
          else {
            // Any other return code rolls back and shows the procedure's @strMsg text.
            connection.Rollback();
            return new BillResultOutput(new BillHandleResult
            {
              Message = Message,
              Type = MsgType.WithError//弹出提示框
            });
          }
        }
        catch (Exception ex)
        {
          // The exception is rolled back and logged, and its message is returned to the client.
          connection.Rollback();
          TelriDor.LoggerExtension.Error(this.Logger, ex);
          return new BillResultOutput(new BillHandleResult
          {
            Message = ex.Message,
            Type = MsgType.WithError
          });
        }
      }
    }

    /// <summary>
    /// Makes one column per public property of T, named and typed after the property, and one row
    /// per list item; null property values leave the cell as DBNull. For ReCostPriceEntity this
    /// gives the columns PID, KID and InputCostPrice.
    /// </summary>
    private DataTable ListToTable<T>(List<T> list)
    {
      //创建属性的集合
      List<PropertyInfo> pList = new List<PropertyInfo>();
      //获得反射的入口
      Type type = typeof(T);
      DataTable dt = new DataTable();
      //把所有的public属性加入到集合 并添加DataTable的列
      Array.ForEach<PropertyInfo>(type.GetProperties(), p => { pList.Add(p); dt.Columns.Add(p.Name, p.PropertyType); });
      foreach (var item in list)
      {
        //创建一个DataRow实例
        DataRow row = dt.NewRow();
        //给row 赋值
        pList.ForEach(p => { var obj = p.GetValue(item);  if (obj != null) row[p.Name] = obj; });
        //加入到DataTable
        dt.Rows.Add(row);
      }
      return dt;
    }

  }

  /// <summary>
  /// 手工录入成本价实体类
  /// </summary>
  public class ReCostPriceEntity
  {
    /// <summary>
    ///品种ID
    /// </summary>
    public int PID { get; set; }

    /// <summary>
    ///仓库ID
    /// </summary>
    public int KID { get; set; }

    /// <summary>
    ///录入成本价
    /// </summary>
    public decimal InputCostPrice { get; set; }

  }
}
