/*
 * Turns sales-return detail rows from an Excel DataTable into SaleBackDetailModel objects for a
 * bill. PreCheckAndDataTableToBillList runs the inherited DataPreCheck, keeps rows with an empty
 * ErrMsg column, records the others as errors, and caches both lists under keys taken from
 * configInfo. ImportBill reads both lists back, opens a database context, and for each row runs
 * default-value handling, BodyProcess, a serial-number repeat check and an assistant-unit query.
 * Accepted rows reach GetBillList and rejected rows reach GetResultList, so
 * PreCheckAndDataTableToBillList must run before ImportBill with the same configInfo keys.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.SaleBack;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// Import handler for sales-return detail rows. Same two-pass flow as the transfer import:
    /// pre-check and cache, then a per-row fill in ImportBill.
    /// </summary>
    [IocServiceNamed("SaleBackDetailImport")]
    public class SaleBackDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Empty until ImportBill runs; it then holds only rows that passed every check.
        /// </summary>
        public List<object> GetBillList()
        {
            return details;
        }

        #region  变量
        /// <summary>
		/// DetailImport
		/// </summary>
		private List<SaleBackDetailModel> _importBillList;
        /// <summary>
        /// Holds SaleBackDetailModel instances typed as object so they can be returned through
        /// GetBillList.
        /// </summary>
        private List<object> details = new List<object>();
        /// <summary>
		/// 自动映射对象
		/// </summary>
		private ICreateMapper mapper
        {
            get;
            set;
        }
        /// <summary>
        /// The two passes share their rows through this cache rather than through fields, because
        /// ImportBill replaces both lists with the cached ones.
        /// </summary>
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Row errors: ReturnID -1 from the pre-check, -2 from ImportBill.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();
        /// <summary>
        /// Replaced in the constructor by the mapped page parameters; its ModelKeyId and
        /// ResultKeyId are the cache keys for both passes.
        /// </summary>
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        /// <summary>
        /// 初始化
        /// </summary>
        public SaleBackDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            // Mapping builds a new ConfigInfo from the page parameters; the lines below then set
            // fields that need a cast or a conversion.
            this.configInfo = mapper
                   .Map<ConfigInfo>(param);
              this.configInfo.SetBillType((ExcelType)param.ExcelType);
            this.configInfo.IsDetail = true;

            // The integer page values are cast straight to the enums, so they must match the enum
            // values.
            this.configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            this.configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            // Only the value 1 turns a flag on; for example, 0 or 2 both give false.
            this.configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1;
            this.configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1;

        }


        /// <summary>
        /// 预检查并封装数据
        /// </summary>
        /// <param name="excelData">excel数据集</param>
        /// <param name="columns">excel列对象</param>
        public void PreCheckAndDataTableToBillList(DataTable excelData,
            List<Column> columns)
        {
            // Cleared on each call so rows from an earlier file are not cached again.
            this._importBillList = new List<SaleBackDetailModel>();
            // DataPreCheck writes each row's problem into its ErrMsg column, and the loop below
            // reads that column and RowId.
            this.DataPreCheck(excelData, columns);
            var remark = string.Empty;
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                var detailRow = excelData.Rows[i];
                // A DBNull cell turns into an empty string through ToString, so a row with no
                // ErrMsg value counts as valid.
                if (string.IsNullOrEmpty(detailRow["ErrMsg"].ToString()))
                {
                    var detail =
                        CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<SaleBackDetailModel>(detailRow);
                    this._importBillList.Add(detail);
                }
                else
                {
                    // The (int) cast unboxes RowId, so that column must hold an Int32 or the cast
                    // throws.
                    var data = new ResultData
                    {
                        RowID = (int)detailRow["RowId"],
                        ReturnID = -1,
                        ErrMsg = detailRow["ErrMsg"].ToString()
                    };
                    resultData.Add(data);
                    continue;
                }
            }
            // ImportBill reads these lists back under the same configInfo keys.
            import_manger.setCacheValue(configInfo.ModelKeyId, this._importBillList);
            // Pre-check errors carry ReturnID -1 and are cached so ImportBill can append its own
            // errors after them.
            import_manger.setCacheValue(configInfo.ResultKeyId, this.resultData);
        }


        public void ImportBill()
        {

            // Cached pre-check errors come first, and errors found here are appended after them.
            this._importBillList = import_manger.getCacheValue<List<SaleBackDetailModel>>(configInfo.ModelKeyId);
            // Replaces the in-memory list with the cached one.
            this.resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Serial numbers are tracked across the whole file, so a repeat in a later row is
            // rejected.
            List<string> SerialList = new List<string>();
            // The context is disposed when this block ends, and BodyProcess and the helper
            // processes it creates use it.
            using (this._dbContext = this.DbContextFacotry.Create())
            {
                // Each rejected row adds one -2 entry and moves on, so a row reports only its
                // first error.
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    var detail = _importBillList[i];
                    // Every row becomes a sales return whatever the Excel type; the base-info key
                    // below goes to CustomDataDeal with the row.
                    detail.BillType = BillType.SALEBACK_VCHTYPE;
                    string BaseInfoKey = "119";
                    //数据默认值处理
                    IExcelUserDefineDetailsAgreeOn customDataDeal = CustomDataDeal(detail, this.configInfo, BaseInfoKey);
                    // The row number in the error comes from the object CustomDataDeal returns,
                    // not from detail.
                    if (!string.IsNullOrEmpty(customDataDeal.ErrMsg))
                    {
                        var resultRow = new ResultData
                        {
                            RowID = customDataDeal.RowId,
                            ReturnID = -2,
                            ErrMsg = customDataDeal.ErrMsg
                        };
                        resultData.Add(resultRow);
                        continue;
                    }
                    //字段数据处理
                    var result = BodyProcess(detail, detail.BillType);
                    // The error is also kept on the row itself in ErrMsg.
                    if (!string.IsNullOrEmpty(result))
                    {
                        detail.ErrMsg = result;
                        var resultRow = new ResultData
                        {
                            RowID = detail.RowId,
                            ReturnID = -2,
                            ErrMsg = detail.ErrMsg
                        };
                        resultData.Add(resultRow);
                        continue;
                    }

                    // A null Serial skips the check, but an empty string does not, because
                    // "".Split gives a single empty element.
                    if (detail.Serial != null)
                    {
                        // Serial numbers in one cell are joined by the 'я' character.
                        List<string> detailserList = detail.Serial.Split('я').ToList();
                        // SerialList spans every row in this call, so a repeat across rows is
                        // reported on the later row.
                        result = this.serialRepeatCheck(SerialList, detailserList);
                        if (!string.IsNullOrEmpty(result))
                        {
                            detail.ErrMsg = result;
                            var resultRow = new ResultData
                            {
                                RowID = detail.RowId,
                                ReturnID = -2,
                                ErrMsg = detail.ErrMsg
                            };
                            resultData.Add(resultRow);
                            continue;
                        }
                    }

                    // The PID from the product lookup selects that product's auxiliary units.
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", detail.PID);
                    // Assistant units for the product, ordered by UnitRate ascending. Unlike the
                    // transfer import, no conversion text or cost total is set here.
                    detail.CustomAssistantUnits = this._dbContext.Query<Assistant>("SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU\r\n                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    // Only rows that reach this line end up in the bill list.
                    details.Add(detail);
                }
            }
        }

        #endregion

        #region 内部方法
        /// <summary>
		/// 单据体的数据字段处理
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="detail"></param>
		/// <param name="billtype"></param>
		private string BodyProcess<U>(U detail,
            Models.BillType billtype) where U : GridRowDataEntity
        {
            // Steps run in a fixed order, and the first one that returns text ends the method with
            // that text.
            var result = string.Empty;

            //检测明细行业务员是否超最小折扣
            var employ = new EmployeeProcess(this._dbContext, this.configInfo);
            result = employ.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // The same ptypeprocess instance is used again for GoodsNumDetail after the warehouse
            // and location are set.
            var ptypeprocess = new NewPtypeProcess(_dbContext, this.configInfo);
            var ptype = ptypeprocess.PtypeInfo(detail);
            // A null result from PtypeInfo is not treated as an error, and processing goes on.
            if (ptype != null && !string.IsNullOrEmpty(ptype.errorMsg))
            {
                return ptype.errorMsg;
            }

            //IsService
            var isserver = detail.GetIntValue("IsService");
            //库房赋值
            var kstring = detail.GetStringValue("KTypeInfo");
            // Warehouse text is resolved only when multi-warehouse is on; otherwise, or when no
            // KID is set, the header warehouse fills the row.
            var isStock = TelriDor.Web.Config.MulStockSetting.GetIsMulStock(billtype);
            if (isStock && !string.IsNullOrEmpty(kstring))
            {
                var kprocess = new KtypeProcess(this._dbContext, this.configInfo);
                // StockType.Detail fills the single KID side; an error from the warehouse lookup
                // rejects the row.
                result = kprocess.Process(detail, StockType.Detail, 2);

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            else
            {
                // With multi-warehouse on and no warehouse text, an existing KID is kept; for
                // example, KID 5 stays 5, while KID 0 becomes HeadKid.
                if (!isStock || detail.GetIntValue("KID") <= 0)
                {
                    detail.SetPropertyValue("KID", this.configInfo.HeadKid);
                    detail.SetPropertyValue("KFullName", this.configInfo.HeadKFullName);
                }
            }

            /**********出库货位处理******************/
            int kvid = detail.GetIntValue("KID").Value;
            // KID is read with .Value, so a row without any KID value throws here; 0 clears the
            // location.
            if (kvid == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                // id is a nullable int, and a null id makes id <= 0 false, so only a value of 0 or
                // less triggers the lookup.
                var id = detail.GetIntValue("CargoID");
                // A location is looked up only when the row has a warehouse and no location yet.
                if (id <= 0)
                {
                    var cargoDetail = new CargoDetailProcess(this._dbContext, this.configInfo);
                    // The location is resolved within warehouse kvid, and the process writes the
                    // result onto the row.
                    result = cargoDetail.Process(kvid, detail);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
            }

            //录入批号并且没有生产日期
            var datepro = new DateProcess(this._dbContext, this.configInfo);
            // Runs after the warehouse and location are set, unlike the order in the transfer
            // import.
            result = datepro.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // Runs once KID and CargoID have their final values.
            ptypeprocess.GoodsNumDetail(detail);
            //自动计算
            var process = new CalculationProcess(this._dbContext, this.configInfo);
            // The rate must be set before the calculation below; gift lines skip the error check.
            detail.Rate = this.configInfo.Rate;
            // Rows whose State is the gift text take the gift calculation, and any error from it
            // is not checked.
            if (detail.GetStringValue("State") == "赠品")
            {
                process.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                // Non-gift rows are rejected if the calculation returns text.
                result = process.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Pre-check entries (-1) come first; after ImportBill, its entries (-2) follow them.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }
        /// <summary>
        /// 表头数据map处理
        /// </summary>
        /// <param name="billListData"></param>
        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }
        #endregion
        #region  接口实现
        /// <summary>
        /// Callers going through IBill reach the base class's four-argument version, not the
        /// two-argument method above.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
        #endregion

    }
}
