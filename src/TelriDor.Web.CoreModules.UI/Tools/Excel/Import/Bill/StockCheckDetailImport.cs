/*
 * Imports stock-check detail rows from Excel as standalone details, in two phases that pass state
 * to each other through the ExcelImportManger cache. The constructor builds configInfo from the
 * page parameters. PreCheckAndDataTableToBillList runs the generic pre-checks, turns rows without
 * errors into models, and caches both the models and the early error results under configInfo's
 * two key ids. ImportBill reads both back and, for each row, runs custom-field handling, body
 * checks and a cross-row serial duplicate check. Failures are added as results; rows that pass are
 * collected, with their auxiliary units and a conversion text, for GetBillList.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 盘点明细导入
    /// </summary>
    [IocServiceNamed("StockCheckDetailImport")]
    public class StockCheckDetailImport : Bill, IBill, ITransientDependency
    {
        private List<StockCheckDetailModel> _importBillList;
        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Holds ReturnID -1 for errors found in the pre-check phase and -2 for errors found in the
        /// import phase.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();
        private List<object> details = new List<object>();
        /// <summary>
        /// Models and results move from the pre-check phase to the import phase through this shared
        /// cache, keyed by configInfo ids, not through instance fields.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;
        private PTypeAsBillAppService ptypeAsBillApp;
        public List<object> GetBillList()
        {
            return details;
        }
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        public StockCheckDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            // Numeric codes from the parameters are cast to enums; each of the two code flags is
            // true only when its value is exactly 1.
            configInfo =mapper.Map< ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }

        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            _importBillList = new List<StockCheckDetailModel>();
            // Rows whose ErrMsg column is still empty after DataPreCheck become models; the others
            // become results straight away.
            DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow dataRow = excelData.Rows[i];
                //检查导入数据中含有通用方法一些错误 直接提示，不向下
                if (string.IsNullOrEmpty(dataRow["ErrMsg"].ToString()))
                {

                    var detail = dataRow.DataRowConvertEntity<StockCheckDetailModel>();

                    _importBillList.Add(detail);
                }
                else
                {
                    var result = new ResultData()
                    {
                        RowID = (int)dataRow["RowId"],
                        ReturnID = -1,
                        ErrMsg = dataRow["ErrMsg"].ToString()
                    };
                    resultData.Add(result);
                }
            }
            // Both lists are cached so ImportBill can pick them up with the same configInfo keys.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        public void HashObjectListToBillList(List<Galbenia.Web.Script.HashObject> billListData)
        {

        }
        /// <summary>
        /// 单据Bill数据以及detail数据
        /// </summary>
        public void ImportBill()
        {
            // Reads the cached models back through a JSON round trip.
            var billDetails = import_manger.getCacheValue<List<StockCheckDetailModel>>(configInfo.ModelKeyId).ToJsonString().ListDeserialize<List<StockCheckDetailModel>>();
           // Reloads the cached pre-check errors, so that errors added below are appended to the
           // same list.
           resultData= import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Collects serials from every row checked so far, so a serial that repeats in a later
            // row is rejected.
            var serialarr = new List<string>();
            using (_dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < billDetails.Count; i++)
                {
                    var detail = billDetails[i];
                    detail.BillType = BillType.StockCheck_VCHTYPE;
                    
                    string sysType = "150";
                    IExcelUserDefineDetailsAgreeOn model = CustomDataDeal(detail, configInfo, sysType, "");
                    // An error from custom-field handling ends the row before the body checks run.
                    if (!string.IsNullOrEmpty(model.ErrMsg))
                    {
                        var result = new ResultData()
                        {
                            RowID = model.RowId,
                            ReturnID = -2,
                            ErrMsg = model.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }
                    var errMsg = BodyProcess(detail, detail.BillType);
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        detail.ErrMsg = errMsg;
                        var result = new ResultData()
                        {
                            RowID = detail.RowId,
                            ReturnID = -2,
                            ErrMsg = detail.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }
                    if (detail.Serial != null)
                    {

                        // Serial numbers in one cell are separated by the 'я' character.
                        var serialarrs = detail.Serial.Split('я').ToList();
                        errMsg = serialRepeatCheck(serialarr, serialarrs);
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            detail.ErrMsg = errMsg;
                            var result = new ResultData()
                            {

                                RowID = detail.RowId,
                                ReturnID = -2,
                                ErrMsg = detail.ErrMsg
                            };
                            resultData.Add(result);
                            continue;
                        }
                    }
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@PID", detail.PID);
                    // Auxiliary units for the product, ordered by UnitRate from smallest to
                    // largest.
                    detail.CustomAssistantUnits = _dbContext.Query<Models.Bill.Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", dbParameters).ToList();
                    // For example, MUnit "box", MUnitRate 12.50 and Unit "pcs" give
                    // "1box=12.5pcs"; the "0.########" format drops trailing zeros and keeps up to
                    // 8 decimals.
                    detail.ConverSionreLationShip = string.Format("1{0}={1}{2}", detail.MUnit, Convert.ToDecimal(detail.MUnitRate).ToString("0.########"), detail.Unit);

                    // Only rows that pass every check reach the list returned by GetBillList.
                    details.Add(detail);
                }
            }
        }


        /// <summary>
        /// 单据价格计算等内容
        /// </summary>
        /// <typeparam name="U">detail表体类型</typeparam>
        /// <param name="detail"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            // Runs the checks in order and returns the first error; an empty string means the row
            // passed.
            string result = string.Empty;
            //最低售价客户级别判断 _Btype

            EmployeeProcess employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            result = employeeProcess.CheckBuyOrSaleMinDiscount(detail);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            NewPtypeProcess bodyptypeprocess = new NewPtypeProcess(_dbContext, configInfo);
            Result write_result = bodyptypeprocess.PtypeInfo(detail);
            // When serial checking is off, the serial and remark fields are cleared right after
            // product lookup, even if that lookup returned an error.
            if (!configInfo.IfSerialCheck)
            {
                detail.SetPropertyValue("Serial", "");
                detail.SetPropertyValue("Remarks1", "");
                detail.SetPropertyValue("Remarks2", "");

            }
            if (write_result != null && !string.IsNullOrEmpty(write_result.errorMsg))
            {
                return write_result.errorMsg;
            }

            DateProcess dateProcess = new DateProcess(_dbContext, configInfo);
            result = dateProcess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            var mulKtypeName = detail.GetStringValue("KTypeInfo");
            // A per-row warehouse is used only when multi-stock is on for this bill type and the
            // row names a warehouse; otherwise the head warehouse from configInfo is copied in.
            if (MulStockSetting.GetIsMulStock(billtype) && !string.IsNullOrEmpty(mulKtypeName))
            {
                KtypeProcess ktypeProcess = new KtypeProcess(_dbContext, configInfo);
                result = ktypeProcess.Process(detail, StockType.Detail, 2, false);
                if (!string.IsNullOrEmpty(result)) return result;
            }
            else
            {
                detail.SetPropertyValue("KID", configInfo.HeadKid);
                detail.SetPropertyValue("KFullName", configInfo.HeadKFullName);
            }

            

            int? kid = detail.GetIntValue("KID");
            // A warehouse id of 0 sets CargoID to 0; any other id is used to resolve the cargo for
            // that warehouse.
            if (kid == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                result = new CargoDetailProcess(_dbContext, configInfo).Process<U>(kid.Value, detail, CargoType.Sale);
                if (!string.IsNullOrEmpty(result)) return result;
            }


            bodyptypeprocess.GoodsNumDetail(detail);

            
            CalculationProcess calcuProcess = new CalculationProcess(_dbContext, configInfo);
            // The rate is copied from configInfo before either calculation runs.
            detail.Rate = configInfo.Rate;
            // Gift rows use the gift currency calculation, which returns no error; all other rows
            // use the full calculation, which can fail.
            if (detail.GetStringValue("State") == "赠品")
            {
                calcuProcess.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                result = calcuProcess.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(result)) return result;
            }
            return string.Empty;
        }
       

        /// <summary>
        /// After ImportBill has run, this list holds the pre-check errors followed by the
        /// import-phase errors.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        /// <summary>
        /// The explicit interface member forwards to the base class implementation.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData,  config, IsMaterial, IsProcedure);
        }
    }
}
