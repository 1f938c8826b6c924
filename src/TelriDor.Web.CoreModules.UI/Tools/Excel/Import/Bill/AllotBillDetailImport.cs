/*
 * Imports the detail rows of a stock-transfer bill, or of an other-in bill when the configured
 * type says so, from an Excel table in two phases. PreCheckAndDataTableToBillList runs the base
 * pre-check. It turns error-free rows into AllotBillDetailModel objects, records failed rows as
 * ResultData with ReturnID -1, and caches both lists under the keys held in configInfo. ImportBill
 * reads both lists back from that cache, so it must run after the pre-check with the same keys.
 * For each row it applies defaults, resolves fields through BodyProcess, checks serials, loads
 * auxiliary units and derives totals. Failures go to resultData with ReturnID -2 and successes to
 * the list returned by GetBillList.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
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
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    [IocServiceNamed("AllotBillDetailImport")]
    public class AllotBillDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Holds only rows that passed every check in ImportBill; it stays empty until ImportBill
        /// has run.
        /// </summary>
        public List<object> GetBillList()
        {
            return this.details;
        }
        /// <summary>
		/// 自动映射对象
		/// </summary>
		private ICreateMapper mapper
        {
            get;
            set;
        }
        /// <summary>
        /// Rebuilt by the pre-check, then replaced by the cached copy when ImportBill starts.
        /// </summary>
        private List<AllotBillDetailModel> _importBillList;
        /// <summary>
        /// Only ever appended to, so running ImportBill twice on one instance adds the rows again.
        /// </summary>
        private List<object> details = new List<object>();
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        //调拨单
        private ExcelImportManger import_manger= ExcelImportManger.Instance;
        /// <summary>
        /// Holds errors from both phases: ReturnID -1 marks rows rejected at pre-check, -2 rows
        /// rejected during import.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();
        private Web.BillPublicService.Common.PTypeAsBillAppService ptypeAsBillApp;


        /// <summary>
		/// 初始化
		/// </summary>
		public AllotBillDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            // The mapper copies matching fields first; the assignments below then convert the
            // numeric codes to enums and flags, overwriting whatever the mapping produced for
            // those members.
            this.configInfo = mapper
                   .Map<ConfigInfo>(param);
            this.configInfo.SetBillType((ExcelType)param.ExcelType);
            this.configInfo.IsDetail = true;
            this.configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            this.configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            // A flag is true only when the value is exactly 1; 0, 2 or any other value gives
            // false.
            this.configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1;
            this.configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1;
            this.ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }
        /// <summary>
        /// 预检查并封装数据
        /// </summary>
        /// <param name="excelData">excel数据集</param>
        /// <param name="columns">excel列对象</param>
        public  void PreCheckAndDataTableToBillList(DataTable excelData,
            List<Column> columns)
        {
            // A fresh list, so rows from an earlier call are not carried over.
            this._importBillList = new List<AllotBillDetailModel>();
            // The loop below reads the ErrMsg and RowId columns of every row, so the table must
            // contain both after this pre-check.
            this.DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                var detailRow = excelData.Rows[i];
                // A DBNull ErrMsg converts to an empty string, so such rows count as valid.
                if (string.IsNullOrEmpty(detailRow["ErrMsg"].ToString()))
                {
                    var detail = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<AllotBillDetailModel>(detailRow);
                    this._importBillList.Add(detail);
                }
                else
                {
                    // The cast needs RowId to hold an int; a value of another numeric type makes
                    // the cast throw.
                    var data = new ResultData
                    {
                        RowID = (int)detailRow["RowId"],
                        ReturnID = -1,
                        ErrMsg = detailRow["ErrMsg"].ToString()
                    };
                    resultData.Add(data);
                }
            }
            // ImportBill reads both lists from these keys, not from the fields, so the keys must
            // not change between the two phases.
            import_manger.setCacheValue(configInfo.ModelKeyId, this._importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, this.resultData);
        }
        /// <summary>
		/// 表头数据map处理
		/// </summary>
		/// <param name="billListData"></param>
		public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }



        public void ImportBill()
        {
            this._importBillList = import_manger.getCacheValue<List<AllotBillDetailModel>>(configInfo.ModelKeyId);
            // The cached list already contains the pre-check errors, so import-phase errors are
            // appended after them.
            this.resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Lives for the whole loop, so each row's serials can be compared with those of
            // earlier rows.
            List<string> SerialList = new List<string>();
            // Stored in a field so BodyProcess and the helper processes it creates share this one
            // context; it is disposed when the loop ends.
            using (this._dbContext = this.DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    var detail = _importBillList[i];
                    // Defaults to a transfer and is switched to other-in only when the configured
                    // Excel type says so; BaseInfoKey follows the same choice.
                    detail.BillType = BillType.ALLOT_VCHTYPE;
                    string BaseInfoKey = "144"; //调拨
                    if (configInfo.billtype == ExcelType.OTHERINBILLL_VCHTYPE)
                    {
                        detail.BillType = BillType.OTHERINBILLL_VCHTYPE;
                        BaseInfoKey = "145"; //其它入库
                    }
                    //数据默认值处理
                    IExcelUserDefineDetailsAgreeOn customDataDeal = CustomDataDeal(detail, this.configInfo, BaseInfoKey);
                    // Any default-handling error skips the row; the row number comes from the
                    // returned object, not from detail.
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
                    // BodyProcess returns the first failing check's message; an empty string means
                    // the row is fully resolved.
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

                    if (detail.Serial != null)
                    {
                        // Serials are packed into one cell separated by 'я', so "A1яB2" gives two
                        // entries.
                        List<string> detailserList = detail.Serial.Split('я').ToList();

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

                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", detail.PID);
                    // Loads the product's auxiliary units by PID, in ascending order of unit rate.
                    detail.CustomAssistantUnits = this._dbContext.Query<Assistant>("SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU\r\n                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    // With MUnit "box", MUnitRate 12.50 and Unit "pc" this yields "1box=12.5pc";
                    // the format keeps up to eight decimals and drops trailing zeros.
                    detail.ConverSionreLationShip = $"1{detail.MUnit}={Convert.ToDecimal(detail.MUnitRate).ToString("0.########")}{detail.Unit}";
                    // For example, CostPrice 2.5 and Qty 4 give a CostTotal of 10.
                    detail.CostTotal = Convert.ToDecimal(detail.CostPrice * detail.Qty);
                    // Total is copied only for this Excel type; for any other type it keeps the
                    // value it already had.
                    if (configInfo.billtype == ExcelType.BUYORDER_VCHTYPE_DETAIL)
                    {
                        detail.Total = detail.CostTotal;
                    }
                    details.Add(detail);
                }
            }
        }
        /// <summary>
		/// 单据体的数据字段处理
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="detail"></param>
		/// <param name="billtype"></param>
		private string BodyProcess<U>(U detail, Models.BillType billtype) where U : GridRowDataEntity
        {
            // The checks run in a fixed order and the first error message is returned. Later steps
            // read IDs that earlier steps write onto detail, for example the stock ID that the
            // cargo lookup needs.
            var result = string.Empty;
            var employ = new EmployeeProcess(this._dbContext, this.configInfo);
            result = employ.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            var ptypeprocess = new NewPtypeProcess(_dbContext, this.configInfo);
            var ptype = ptypeprocess.PtypeInfo(detail);
            if (ptype != null && !string.IsNullOrEmpty(ptype.errorMsg))
            {
                return ptype.errorMsg;
            }
            var datepro = new DateProcess(this._dbContext, this.configInfo);
            result = datepro.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            //库房赋值
            var isStock = TelriDor.Web.Config.MulStockSetting.GetIsMulStock(billtype);
            var kstring = detail.GetStringValue("KOutCode");
          
            if (isStock && !string.IsNullOrEmpty(kstring))
            {
                var kprocess = new KtypeProcess(this._dbContext, this.configInfo);
                result = kprocess.Process(detail, StockType.DetailOut, 2);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            else
            {
                // The header stock is used when multi-stock is off, or when it is on but the row
                // has no code and no positive KOutID; a positive KOutID already on the row is
                // kept.
                if (!isStock || detail.GetIntValue("KOutID") <= 0)
                {
                    detail.SetPropertyValue("KOutID", this.configInfo.HeadKid);
                    detail.SetPropertyValue("KOutFullName", this.configInfo.HeadKFullName);
                }
            }

            //赋值后获取库房ID


            int kvid = detail.GetIntValue("KOutID").Value;

            /**********出库货位处理******************/
            if (kvid == 0)
            {
                detail.SetPropertyValue("OutCargoID", 0);
            }
            else
            {
                var cargoId = detail.GetIntValue("OutCargoID");
                // An outgoing cargo already on the row is kept; only a missing or non-positive one
                // is looked up.
                if (cargoId <= 0)
                {
                    var cargoDetail = new CargoDetailProcess(this._dbContext, this.configInfo);
                    result = cargoDetail.Process(kvid, detail);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }

                    // The cargo process writes its result to the generic CargoID and CargoFullName
                    // fields, so they are copied into the outgoing-side fields here.
                    detail.SetPropertyValue("OutCargoID", detail.GetStringValue("CargoID"));
                    detail.SetPropertyValue("OutCargoFullName", detail.GetStringValue("CargoFullName"));

                }
            }

            var kInFstring = detail.GetStringValue("KInCode");
            if (isStock && !string.IsNullOrEmpty(kInFstring))
            {
                var kprocess = new KtypeProcess(this._dbContext, this.configInfo);
                result = kprocess.Process(detail, StockType.DetailIn, 2);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            else
            {
                // Unlike the outgoing side, the incoming stock always comes from the header unless
                // a code is resolved, even when the row already carries a KInID.
                detail.SetPropertyValue("KInID", this.configInfo.HeadKInid);
                detail.SetPropertyValue("KInFullname", this.configInfo.HeadKInFullName);
            }

            int kInid = detail.GetIntValue("KInID").Value;

            // For example, KOutID 5 and KInID 5 are rejected, while a zero on either side is
            // allowed.
            if (kInid == kvid && kInid > 0 && kvid > 0)
            {
                return "出库仓库和入库仓库不能相同！";
            }
            /**********入库货位处理******************/
            if (kInid == 0)
            {
                detail.SetPropertyValue("InCargoInfo", 0);
            }
            else
            {
                var cargoDetail = new CargoDetailProcess(this._dbContext, this.configInfo);
                // The cargo process reads the generic CargoInfo field, so the incoming cargo text
                // is copied there before the lookup.
                detail.SetPropertyValue("CargoInfo", detail.GetStringValue("InCargoInfo"));
                result = cargoDetail.Process(kInid, detail);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
                detail.SetPropertyValue("InCargoID", detail.GetStringValue("CargoID"));
                detail.SetPropertyValue("InCargoFullName", detail.GetStringValue("CargoFullName"));


            }

            // Points the generic KID and CargoID back at the outgoing stock and cargo, replacing
            // the incoming values left by the previous lookup; GoodsNumDetail and the calculation
            // then use the outgoing side.
            detail.SetPropertyValue("KID", detail.GetStringValue("KOutID"));
            detail.SetPropertyValue("CargoID", detail.GetStringValue("OutCargoID"));
            ptypeprocess.GoodsNumDetail(detail);
            //自动计算
            detail.Rate = this.configInfo.Rate;
            var process = new CalculationProcess(this._dbContext, this.configInfo);
            // Rows whose State is the literal gift marker use the gift calculation, which returns
            // nothing to check; every other row can fail in CalculaDetailProcess.
            if (detail.GetStringValue("State") == "赠品")
            {
                process.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                result = process.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// After ImportBill this list holds the cached pre-check errors plus the import errors.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return this.resultData;
        }
        #region  接口实现
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            // Forwards to the base four-argument overload, so callers going through IBill do not
            // reach this class's row conversion or caching above.
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }




        #endregion
    }
}
