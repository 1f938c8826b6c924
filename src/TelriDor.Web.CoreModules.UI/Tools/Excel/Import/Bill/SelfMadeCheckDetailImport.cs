/*
 * Imports detail lines for self-made or subcontract stock check bills in two calls that share
 * state through a cache. PreCheckAndDataTableToBillList converts rows that pass the base pre-check
 * into StockCheckDetailModel objects, records the failed rows as results with ReturnID -1, and
 * caches both lists under keys from configInfo. ImportBill later reloads both lists and runs each
 * detail through CustomDataDeal, the product and date checks, and the serial duplicate check,
 * recording failures with ReturnID -2. It then adds auxiliary units and a unit conversion text to
 * each passing detail and appends it to the list returned by GetBillList, with the results
 * returned by GetResultList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;

using Galbenia.Dependency;
using Galbenia.AutoMappers;

using JalviTec.ORM;

using TelriDor.DbConnection;


using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other;
using TelriDor.Web.CoreModules.Application;
using System.Data.SqlClient;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 自制成品单明细导入 PType_ConMade
    /// </summary>
    [IocServiceNamed("SelfMadeCheckDetailImport")]
    public class SelfMadeCheckDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Filled with detail rows that passed the pre-check, and stored in and read back from the
        /// import cache under configInfo.ModelKeyId.
        /// </summary>
        private List<StockCheckDetailModel> _importBillList;

        private StockCheckBillAppService ptypeAsBillApp;


        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Failed rows from both stages collect here, and the list is cached under
        /// configInfo.ResultKeyId between stages.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();

        /// <summary>
        /// Details that passed every check. The list is never cleared, so repeated ImportBill calls
        /// on one instance keep adding to it.
        /// </summary>
        private List<object> details = new List<object>();

        public ConfigInfo configInfo { get; set; } = new ConfigInfo();

        public SelfMadeCheckDetailImport(ImportPageParams param)
        {
            // The page parameters are mapped into the config first, and the enum and flag fields
            // are then overwritten with explicit conversions; for example, ByBtypeMulticode is
            // true only when it equals 1.
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1;
            ptypeAsBillApp = Manger.Resolve<StockCheckBillAppService>();
        }

        /// <summary>
        /// 返回执行的结果集
        /// </summary>
        /// <returns></returns>
        public List<object> GetBillList()
        {
            return details;
        }

        /// <summary>
        /// 返回执行的结果集
        /// </summary>
        /// <returns></returns>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        public void HashObjectListToBillList(List<Galbenia.Web.Script.HashObject> billListData)
        {

        }

        /// <summary>
        /// The shared ExcelImportManger instance lets ImportBill read lists cached by an earlier
        /// PreCheckAndDataTableToBillList call.
        /// </summary>
        TelriDor.Web.CommonModules.Import.Common.ExcelImportManger import_manger = TelriDor.Web.CommonModules.Import.Common.ExcelImportManger.Instance;

        /// <summary>自制件明细导入</summary>
        public void ImportBill()
        {
            // PreCheckAndDataTableToBillList must have cached this key already, or there is no
            // list to loop over.
            _importBillList = import_manger.getCacheValue<List<StockCheckDetailModel>>(configInfo.ModelKeyId);

            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);

            // The same list is passed to serialRepeatCheck for every detail, so serials can be
            // compared across rows of this import.
            List<string> serialList = new List<string>();

            using (var dbContext = this._dbContext = this.DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    var detail = _importBillList[i];
                    string returnID = "0";
                    //单据头尾的自身属性
                    if (configInfo.billtype == ExcelType.SelfMadeCheck_VCHTYPE)
                    {
                        detail.BillType = BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE;
                        returnID = "442";
                    }
                    else
                    {
                        detail.BillType = BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE;
                        returnID = "448";
                    }
                    //数据处理
                    var Model = CustomDataDeal(detail, configInfo, returnID);
                    //错误处理
                    if (!string.IsNullOrEmpty(Model.ErrMsg))
                    {
                        var r = new ResultData
                        {
                            RowID = Model.RowId,
                            ReturnID = -2,
                            ErrMsg = Model.ErrMsg
                        };
                        resultData.Add(r);
                        // Details that fail are skipped, so details holds only lines that passed
                        // every check.
                        continue;
                    }
                    //自制成品单表体处理
                    var errorMsg = BodyProcess(detail, detail.BillType);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        detail.ErrMsg = errorMsg;
                        var r = new ResultData
                        {
                            RowID = detail.RowId,
                            ReturnID = -2,
                            ErrMsg = detail.ErrMsg
                        };
                        resultData.Add(r);
                        continue;
                    }
                    if (detail.Serial != null)
                    {
                        // Several serials in one cell are separated by the character 'я'.
                        var _serialList = detail.Serial.Split(new char[] { 'я' }).ToList();
                        errorMsg = serialRepeatCheck(serialList, _serialList);
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            detail.ErrMsg = errorMsg;
                            var r = new ResultData
                            {
                                RowID = detail.RowId,
                                ReturnID = -2,
                                ErrMsg = detail.ErrMsg
                            };
                            resultData.Add(r);
                            continue;
                        }
                    }
                    //已检查通过的数据进行处理
                    //自定义辅助属性
                    SqlDbParameters sqlparams1 = new SqlDbParameters();
                    sqlparams1.Add("@PID", detail.PID);
                    // Auxiliary units of the product are loaded in ascending UnitRate order.
                    detail.CustomAssistantUnits = _dbContext.Query<TelriDor.Web.Models.Bill.Assistant>("SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU\r\n                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", sqlparams1, null, true).ToList();
                    // This builds text such as "1box=12.5pcs" from MUnit, MUnitRate and Unit. The
                    // "0.########" format drops trailing zeros and keeps up to eight decimals, so
                    // 12.50000 prints as 12.5.
                    detail.ConverSionreLationShip = string.Format("1{0}={1}{2}", detail.MUnit, Convert.ToDecimal(detail.MUnitRate).ToString("0.########"), detail.Unit);
                    //汇总到单据明细集合
                    details.Add(detail);
                }
            }
        }

        /// <summary>
        /// 表体公共检查处理
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            string errMsg = string.Empty;
            //0.物料处理
            var _ptypeProcess = new NewPtypeProcess(this._dbContext, configInfo);
            var result = _ptypeProcess.PtypeInfo(detail);

            // With serial checking off, the serial and both remarks fields are cleared before the
            // product result is looked at, so they are cleared even when the row then fails.
            if (!configInfo.IfSerialCheck)
            {
                detail.SetPropertyValue("Serial", "");
                detail.SetPropertyValue("Remarks1", "");
                detail.SetPropertyValue("Remarks2", "");
            }

            if (result != null && !string.IsNullOrEmpty(result.errorMsg))
            {
                return result.errorMsg;
            }

            //6.有效日期检查
            var _dateProcess = new TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.DateProcess(_dbContext, configInfo);
            // This runs only after the product check passes.
            errMsg = _dateProcess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(errMsg)) return errMsg;
            return string.Empty;
        }



        /// <summary>
        /// 预检,并转换成billList集合
        /// 检查错误,按照行的标找到是哪一个Excel所有行数据有错误
        /// </summary>
        public void PreCheckAndDataTableToBillList(System.Data.DataTable excelData, List<Column> columns)
        {
            //初始化
            this._importBillList = new List<StockCheckDetailModel>();

            //检查错误,按照行的标找到是哪一个Excel所有行数据有错误
            base.DataPreCheck(excelData, columns);
            // ErrMsg and RowId are read from each row, so the DataTable must have both columns
            // after DataPreCheck.
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow dr = excelData.Rows[i];
                //有错误的存到resultData,没有的存到detailList

                if (string.IsNullOrEmpty(dr["ErrMsg"].ToString()))
                {
                    var detail = TelriDor.Web.CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<StockCheckDetailModel>(dr);

                    _importBillList.Add(detail);

                }
                else
                {

                    // Pre-check failures get ReturnID -1, which tells them apart from the -2
                    // failures recorded later in ImportBill.
                    var r = new ResultData
                    {
                        RowID = (int)dr["RowId"],
                        ReturnID = -1,
                        ErrMsg = dr["ErrMsg"].ToString()
                    };
                    resultData.Add(r);
                }
            }
            // Both lists are cached so that ImportBill can continue from this state.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        /// <summary>
        /// The interface overload that takes an XMLConfig goes to the base class version, not to
        /// the overload above that takes a column list.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(System.Data.DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }

    }



}
