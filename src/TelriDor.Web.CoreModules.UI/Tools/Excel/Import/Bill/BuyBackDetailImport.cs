/*
 * Imports buy-back bill detail rows from an Excel-derived DataTable in two phases that share state
 * through the ExcelImportManger cache. PreCheckAndDataTableToBillList runs the inherited
 * DataPreCheck, turns rows with an empty ErrMsg into BuyBackDetailModel objects and records the
 * rest as ResultData with ReturnID -1, then caches both lists under configInfo's ModelKeyId and
 * ResultKeyId. ImportBill reloads both lists from those keys, so it expects that earlier call to
 * have stored them. Per row it runs CustomDataDeal, BodyProcess and a serial duplicate check,
 * recording any failure with ReturnID -2, and it loads auxiliary units for each row that passes
 * before adding the row to the list GetBillList returns.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    using Galbenia.AutoMappers;
    using Galbenia.Dependency;
    using Galbenia.Web.Script;

    using TelriDor.DbConnection;
    using TelriDor.Web;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Import.Model;
    using TelriDor.Web.Core.Import.Model.BuyBack;
    using TelriDor.Web.Core.NumericCalculator;
    using TelriDor.Web.CommonModules.Import.Common;
    using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
    using TelriDor.Web.Models;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Resolved from the container by the name in this attribute.
    /// </summary>
    [IocServiceNamedAttribute("BuyBackDetailImport")]
    public class BuyBackDetailImport : Bill, IBill, ITransientDependency
    {
        #region Properties
        /// <summary>
        /// Singleton cache that carries the parsed rows and results from the pre-check phase to the
        /// import phase.
        /// </summary>
        private ExcelImportManger import_manger = ExcelImportManger.Instance;

        /// <summary>
        /// Built fresh by PreCheckAndDataTableToBillList, then replaced in ImportBill by the copy
        /// read back from the cache.
        /// </summary>
        private List<BuyBackDetailModel> _importBillList;

        /// <summary>
        /// ImportBill replaces this with the cached list, so pre-check failures stay first and
        /// import failures are appended after them.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();

        /// <summary>
        /// Holds only rows that passed every check. It is never cleared, so a second ImportBill
        /// call on the same instance appends the rows again.
        /// </summary>
        private List<object> details =new List<object>();
        public List<object> GetBillList() => details;

        private ICreateMapper mapper { get; set; }

        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        #endregion

        /// <summary>
        /// Copies the page parameters into configInfo through the mapper, then overrides the fields
        /// that need enum casts and sets IsDetail to true.
        /// </summary>
        public BuyBackDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail =true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            //多编码配置
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            // Only the value 1 enables these flags. A value such as 2 leaves them false.
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
        }

        public void PreCheckAndDataTableToBillList(DataTable excelData,List<Column> columns)
        {
            // resultData is not reset here, so repeated calls on one instance add more failures to
            // it.
            _importBillList = new List<BuyBackDetailModel>();
            DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow item = excelData.Rows[i];
                // The ErrMsg column must exist. A DBNull cell gives an empty string from ToString,
                // so it counts as a row with no error.
                if (string.IsNullOrEmpty(item["ErrMsg"].ToString()))
                {
                    var goodsItem = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<BuyBackDetailModel>(item);
                    _importBillList.Add(goodsItem);
                }
                else
                {
                    // The unboxing cast needs RowId to hold an int. Any other type throws
                    // InvalidCastException.
                    var result = new ResultData
                    {
                        RowID = (int)item["RowId"],
                        ReturnID = -1,
                        ErrMsg = item["ErrMsg"].ToString()
                    };
                    resultData.Add(result);
                }
            }

            // Both lists go under configInfo's keys so that ImportBill, which reads the same keys,
            // can pick them up.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<List<BuyBackDetailModel>>(configInfo.ModelKeyId);

            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);

            // Shared by all rows in this run, so a serial that repeats across different rows is
            // caught, not only one repeated within a single row.
            var serializeRepeat = new List<string>();

            // Assigns the inherited _dbContext that BodyProcess and the unit query use. All
            // per-row work must stay inside this using block, before the context is disposed.
            using (var dbcontext = _dbContext = DbContextFacotry.Create())
            {
            for (var i = 0; i < _importBillList.Count; i++)
            {
                var detail = _importBillList[i];
                // The bill type is set before CustomDataDeal and BodyProcess receive the row.
                detail.BillType = BillType.BUYBACK_VCHTYPE;
                var option = "135";
                // Its returned RowId and ErrMsg, not the detail's, go into the failure result.
                var billinfo = CustomDataDeal(detail, this.configInfo, option, "");
                if (!string.IsNullOrEmpty(billinfo.ErrMsg))
                {
                    var result = new ResultData
                    {
                        RowID = billinfo.RowId,
                        ReturnID = -2,
                        ErrMsg = billinfo.ErrMsg
                    };
                    resultData.Add(result);
                    continue;
                }

                //表体的数据处理校验
                var errMsg = BodyProcess(detail, detail.BillType);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    detail.ErrMsg = errMsg;
                    var result = new ResultData
                    {
                        RowID = detail.RowId,
                        ReturnID = -2,
                        ErrMsg = detail.ErrMsg
                    };
                    resultData.Add(result);
                    continue;
                }

                //序列号重复性校验
                if (detail.Serial != null)
                {
                    // The serial text is split on the 'я' character, and each piece is checked
                    // against, and presumably added to, serializeRepeat.
                    var serialList = detail.Serial.Split(new char[] { 'я' }).ToList();
                    errMsg = serialRepeatCheck(serializeRepeat, serialList);
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        detail.ErrMsg = errMsg;
                        var result = new ResultData
                        {
                            RowID = detail.RowId,
                            ReturnID = -2,
                            ErrMsg = detail.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }
                }

                #region 获取辅助单位信息

                // A parameterized query returns the product's auxiliary units in ascending
                // UnitRate order.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", detail.PID);
                detail.CustomAssistantUnits = _dbContext.Query<Models.Bill.Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameters).ToList();

                #endregion
                details.Add(detail);
            }
            }
        }

        /// <summary>
        /// Runs the body checks in order and returns the first non-empty error, or an empty string
        /// on success. The order matters: the warehouse step sets the KID that the cargo step
        /// reads, and Rate is set before the amount calculation.
        /// </summary>
        private string BodyProcess<U>(U detail,Models.BillType billtype) where U : GridRowDataEntity
        {

            string errMsg = string.Empty;
            //操作员最低折扣率
            var employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            errMsg = employeeProcess.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            //商品信息获取。
            var ptypeProcess = new NewPtypeProcess(this._dbContext, this.configInfo);
            var result = ptypeProcess.PtypeInfo(detail);
            // A null result from PtypeInfo is treated as success.
            if (result != null && !string.IsNullOrEmpty(result.errorMsg))
            { return result.errorMsg; }

            //表体生产/有效日期处理处理
            var dateprocess = new DateProcess(this._dbContext, this.configInfo);
            errMsg = dateprocess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(errMsg))
            { return errMsg; }

            var isService = detail.GetIntValue("IsService");

            //默认多仓库
            var KTypeInfo = detail.GetStringValue("KTypeInfo");
            //多仓库时，是否启用多仓库
            var enableMulStock = MulStockSetting.GetIsMulStock(billtype);
            //分单仓库时,首先按照导入的仓库处理，如果没有传值并且默认多仓库设置为false则使用表头仓库
            if (enableMulStock && !string.IsNullOrEmpty(KTypeInfo))
            {
                //多仓库原蓝字单据处理
                var ktypeProcess = new KtypeProcess(this._dbContext, this.configInfo);
                // Reached only when multi-stock is enabled for this bill type and the row names a
                // warehouse. If multi-stock is on, KTypeInfo is empty and KID is 5, neither branch
                // runs and KID 5 stays.
                errMsg = ktypeProcess.Process(detail, StockType.Detail, 2); //退货
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }
            }
            else if (!enableMulStock || (enableMulStock && detail.GetIntValue("KID") <= 0))
            {
                //未启用多仓库或表体无仓库时，取表头仓库
                detail.SetPropertyValue("KID", this.configInfo.HeadKid);
                // The header's KID and name are copied together, so the two stay consistent.
                detail.SetPropertyValue("KFullName", this.configInfo.HeadKFullName);
            }

            //货位处理
            var KID = detail.GetIntValue("KID").Value;
            // With no warehouse, the cargo slot is cleared to 0.
            if (KID == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                //货位处理。
                //仓库为无库存校验，则不能存在货位。在UI导出的时候已经处理。该处不做处理
                if (detail.GetIntValue("CargoID") <= 0)
                {
                    // Only runs when the row has no positive CargoID, so a cargo slot supplied in
                    // the import is kept. The lookup uses the KID resolved above.
                    errMsg = new CargoDetailProcess(this._dbContext, configInfo).Process(KID, detail, CargoType.MulKType); //退货
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        return errMsg;
                    }
                }
            }

            //金额相关计算
            //表体计算
            ptypeProcess.GoodsNumDetail(detail);

            //取表头汇率
            detail.Rate = configInfo.Rate;

            var calcProcess = new CalculationProcess(this._dbContext, this.configInfo);
            // Gift rows go through the gift calculation, whose outcome is not checked. Every other
            // row can still fail in CalculaDetailProcess.
            if (detail.GetStringValue("State") == "赠品")
            {
                calcProcess.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                errMsg = calcProcess.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns pre-check failures followed by import failures.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {
        }

        /// <summary>
        /// The explicit interface overload that takes an XMLConfig forwards to the base class. The
        /// public overload that takes a column list is a separate path.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData,config, IsMaterial, IsProcedure);
        }
    }
}
