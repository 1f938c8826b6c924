/*
 * Runs one costing pass for a CostingInput and turns the outcome into a ResultOutput. Compute maps
 * the numeric Costing code to a named ICostingMethod and reads the qty, price and total decimal
 * digits from Sys_DigitConfiguration into the input. It then calls that method's Compute. A null
 * list ends with the CostingNoNeed code. Otherwise a second context on the same connection string
 * opens a transaction, commits it and reports success. Any exception inside that try block is
 * logged, rolled back and returned as an error result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using Castle.MicroKernel.Registration;
using JalviTec.ORM;
using TelriDor.Repository;
using System.Data.SqlClient;
using System.Data.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.BillPublicService.Costing
{
    /// <summary>
    /// 成本计算
    /// </summary>
    public class CostingCompute:ICostingCompute, ITransientDependency
    {
        /// <summary>
        /// 构造函数
        /// </summary>   

        public CostingCompute (IIocManager iocManager, ICostingConfig config , IUserIdentifier userIdentifier, IDbContextFactory dbfactory )
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            // Logger starts as NullLogger.Instance and is replaced only when an ILogger is
            // registered, so it has a value even when no ILogger is registered.
            if (iocManager.IsRegistered<ILogger>())
            {
                Logger = _iocManager.Resolve<ILogger>();
            }

            this._config = config;
           
        }

        private ILogger Logger { get; set; } = TelriDor.NullLogger.Instance;
        #region ConfigVar

        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;


        private readonly ICostingConfig _config;
        #endregion

        /// <summary>
        /// 成本计算
        /// </summary>
        public ResultOutput Compute(CostingInput costingInput)
        {
            string _connectionString = costingInput.connectionString;
            LoggerExtension.Debug(Logger, "CostingCompute开始成本计算");
            // The config check throws a FatalException instead of returning an error ResultOutput,
            // so callers see a missing config as an exception.
            if (_config == null)
            {
                throw new FatalException(string.Format("参数{0}错误。", "_config"));
            }
            CostType _costType = _config.CostType();
            string _costingMethod = string.Empty;
            // The code selects the service name: 0 gives "AVE", 2 gives "WeightedAVE" and 4 gives
            // "PTypeCost". Any other value, for example 1 or 3, leaves the name empty.
            switch (costingInput.Costing )
            {
                case 0:
                    _costingMethod = "AVE";
                    break;
                case 2:
                    _costingMethod = "WeightedAVE";
                    break;
                case 4:
                    _costingMethod = "PTypeCost";
                    break;
                default:
                    _costingMethod = string.Empty;
                    break;
            }

            //获取小数位数
            int totalDigit = 0;
            int priceDigit = 0;
            int qtyDigit = 0;

            using (var conn = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(_connectionString))
            {
                // Reads one row made of three scalar subqueries, one for each ColumnName. A column
                // is NULL when its configuration row is missing.
                Galbenia.Web.Script.IHashObject row = conn.SelectFirstRow(@"SELECT (SELECT DecimalDigit FROM Sys_DigitConfiguration WHERE ColumnName='qty') qtydigit,(SELECT DecimalDigit FROM Sys_DigitConfiguration WHERE ColumnName='price') pricedigit,(SELECT DecimalDigit FROM Sys_DigitConfiguration WHERE ColumnName='total') totaldigit");
                // The values 2, 8 and 4 passed here are the same as the initial TotalDigit,
                // PriceDigit and QtyDigit in CostingInput.
                totalDigit = row.GetValue<int>("totaldigit", 2);
                priceDigit = row.GetValue<int>("pricedigit", 8);
                qtyDigit = row.GetValue<int>("qtydigit", 4);
            }
            // The digits are written onto the input before the costing method runs, because the
            // method receives them only through costingInput.
            costingInput.TotalDigit = totalDigit;
            costingInput.PriceDigit = priceDigit;
            costingInput.QtyDigit = qtyDigit;

            //按成本计算方式计算成本
            ICostingMethod _costingCal = _iocManager.Resolve<ICostingMethod>(_costingMethod);

            ResultOutput result = new ResultOutput();
            // The named method's result decides the outcome. Null means nothing needs
            // recalculating, and any list, even an empty one, counts as a completed pass.
            List<BillDetailEntity> CalculatedBill = _costingCal.Compute(costingInput);

            // This returns before the second context or any transaction is created.
            if (CalculatedBill == null)
            {
                result.Code = "CostingNoNeed";
                result.Msg = "系统不需要进行成本重算！";
                return result;
            }
            // This is a new context for the same connection string; the one used for the digit
            // query was disposed when its using block ended.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(_connectionString))
            {

                conn.BeginTransaction();
                try
                {
                    List<CostingPIDInfo> _PTypeList = costingInput.CostingPIDInfos ;

                    // Both branches commit and report the same success message. Only the non-empty
                    // branch writes the completion debug log.
                    if (CalculatedBill.Count > 0)
                    {
                        conn.Commit();
                        result.Success("成本计算成功！");
                        LoggerExtension.Debug(Logger, "完成成本计算");
                        return result;
                    }
                    else
                    {
                        (conn as IORMContext).Commit();
                        result.Success("成本计算成功！");
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // The string LoggerExtension.Error returns becomes the exception ID in the
                    // message. For example, "abc" gives 成本计算异常！异常ID：abc, and a null or empty value
                    // gives an empty ID.
                    string log = LoggerExtension.Error(Logger, ex.Message);
                    (conn as IORMContext).Rollback();
                    result.Error(string.Format("成本计算异常！异常ID：{0}", (!string.IsNullOrEmpty(log))?log: string.Empty));
                    return result;
                }

            }
        }
    }
}
