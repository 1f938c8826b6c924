/*
 * Imports purchase-request detail rows from an Excel sheet in two steps that share state through
 * the import manager's cache. PreCheckAndDataTableToBillList runs the base pre-check, turns clean
 * rows into BuyRequestDetailModel objects and caches them together with the rows' error results.
 * ImportBill later reads both cached lists back, checks and fills each row against the database
 * through BodyProcess and the process classes, and keeps the rows that pass in details. Rows that
 * fail at either step end up in resultData, which GetResultList returns.
 */
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Buy;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using StringExtensions = TelriDor.StringExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core.NumericCalculator;
using ObjectExtensions = TelriDor.ObjectExtensions;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 导入：请购单（明细）
    /// </summary>
    [IocServiceNamed("BuyRequestDetailImport")]
    public class BuyRequestDetailImport : Bill, IBill,ITransientDependency
    {
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Parsed rows waiting for import; ImportBill replaces it with the copy cached under
        /// configInfo.ModelKeyId.
        /// </summary>
        List<BuyRequestDetailModel> _importBillList;
        /// <summary>
        /// One entry per rejected row: ReturnID -1 marks a pre-check failure and -2 marks a failure
        /// during ImportBill.
        /// </summary>
        List<ResultData> resultData { get; set; } = new List<ResultData>();
        ExcelImportManger import_manger = ExcelImportManger.Instance;

        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        public List<object> GetBillList() { return details; }
        /// <summary>
        /// Only rows that pass every check in ImportBill are added here, and GetBillList hands this
        /// list out.
        /// </summary>
        List<object> details = new List<object>();

        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="param"></param>
        public BuyRequestDetailImport(ImportPageParams param)
        {
            // The mapper has to be resolved first, because configInfo is built by mapping the page
            // parameters.
            mapper = Manger.Resolve<ICreateMapper>();
            // Values with no direct mapping are set next: enum casts of the integer codes, and
            // IsDetail, which marks this import as detail rows.
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;

            // Only the value 1 turns the flag on; 0 or any other value leaves it off.
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// 预处理验证并转换为对象
        /// </summary>
        /// <param name="excelData"></param>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            // The row list starts empty on each call, but resultData is not cleared, so new errors
            // are appended to any already there.
            _importBillList = new List<BuyRequestDetailModel>();
            base.DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                var dataRow = excelData.Rows[i];
                // A DBNull ErrMsg cell also yields an empty string here, so such a row counts as
                // clean.
                if (String.IsNullOrEmpty(dataRow["ErrMsg"].ToString()))
                {
                    var entitys = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<BuyRequestDetailModel>(dataRow);
                    _importBillList.Add(entitys);
                }
                //如果有错误记录，判断返回
                else
                {
                    ResultData result = new ResultData
                    {
                        RowID = (int)dataRow["RowId"],
                        ReturnID = -1,
                        ErrMsg = dataRow["ErrMsg"].ToString()
                    };
                    resultData.Add(result);
                }
            }
            // Both lists are cached under keys from configInfo so that ImportBill can pick them up
            // later; this method must run before ImportBill.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {
        }

        /// <summary>
        /// 导入处理
        /// </summary>
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<List<BuyRequestDetailModel>>(configInfo.ModelKeyId);
            // The cached instance replaces the field, so errors added below extend the list that
            // the pre-check stored.
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Created once, outside the loop, so whatever serialRepeatCheck keeps in it carries
            // over from row to row.
            var columns = new List<string>();
            // BodyProcess and the queries below use _dbContext, so they must run inside this using
            // block before the context is disposed.
            using (_dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    #region 单据合法性验证
                    var excelData = _importBillList[i];
                    excelData.BillType = BillType.BUYREQUESTBILL_VCHTYPE;
                    //自定义字段的处理
                    string tableName = "131";
                    // The custom-field check runs first; a failing row is recorded with ReturnID
                    // -2 and skipped with continue.
                    var customEntity = CustomDataDeal(excelData, configInfo, tableName, "");
                    if (!String.IsNullOrEmpty(customEntity.ErrMsg) && customEntity.ErrMsg != "")
                    {
                        ResultData result = new ResultData
                        {
                            RowID = customEntity.RowId,
                            ReturnID = -2,
                            ErrMsg = customEntity.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }
                    // Returns the first error found; an empty string means the row was checked and
                    // filled in.
                    string error = BodyProcess(excelData, excelData.BillType);
                    if (!String.IsNullOrEmpty(error))
                    {
                        excelData.ErrMsg = error;
                        ResultData result = new ResultData
                        {
                            RowID = excelData.RowId,
                            ReturnID = -2,
                            ErrMsg = excelData.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }

                    //检测图号-流水账号重复性
                    if (excelData.Serial != null)
                    {
                        // The serial text is split on a fixed separator character, and each part
                        // is checked against the earlier rows.
                        var currColumns = excelData.Serial.Split(new[] { 'я' }).ToList();
                        error = serialRepeatCheck(columns, currColumns);
                        if (!String.IsNullOrEmpty(error))
                        {
                            excelData.ErrMsg = error;
                            ResultData result = new ResultData
                            {
                                RowID = excelData.RowId,
                                ReturnID = -2,
                                ErrMsg = excelData.ErrMsg
                            };
                            resultData.Add(result);
                            continue;
                        }
                    }
                    #endregion

                    var param = new SqlDbParameters();
                    param.Add("@PID", excelData.PID);
                    // The auxiliary units are loaded in ascending UnitRate order, so the smallest
                    // ratio comes first.
                    excelData.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    // The price record is loaded only when the row has no PriceInfo and a unit id
                    // is known; otherwise Prepricemodel is not set here.
                    if (!excelData.PriceInfo.HasValue&& excelData.MUID != null)
                    {
                        // The same parameter set, which already holds @PID, is reused with @uid
                        // added.
                        param.Add("@uid", excelData.MUID);
                        excelData.Prepricemodel = _dbContext.QueryFirstOrDefault<PrePriceDto>("select *,RecAmgSTypeBuyPrice as recprice,RecAmgSTypeSalePrice as recsaleprice from Bas_PType_Price where pid=@pid and uid=@uid", param);
                    }
                    

                   

                    // Only rows that reach this point are kept; any row that failed a check was
                    // skipped earlier with continue.
                    details.Add(excelData);
                }
            }
        }

        /// <summary>
        /// 单据明细处理
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="billtype"></param>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            // The steps below run in a fixed order, and each check returns at once on its first
            // error, so later steps never see a rejected row.
            var error = string.Empty;
            //最小优惠验证
            var employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            // The minimum-discount check runs before the product lookup, so a row can fail here
            // before its product is resolved.
            error = employeeProcess.CheckBuyOrSaleMinDiscount<U>(detail);
            if (!String.IsNullOrEmpty(error))
                return error;

            //人员字段导入不处理，赋值为0
            detail.SetPropertyValue("EID", 0);
            //商品信息处理
            NewPtypeProcess ptypeProcess = new NewPtypeProcess(_dbContext, configInfo);
            // A null result is treated as success; only a non-empty errorMsg rejects the row.
            var setPtypeResult = ptypeProcess.PtypeInfo<U>(detail);
            if (setPtypeResult != null && !String.IsNullOrEmpty(setPtypeResult.errorMsg))
                return setPtypeResult.errorMsg;

            //需求日期处理
            DateTime newRequestDate = DateTime.MinValue;
            // An empty cell takes the default request date from configInfo. A value that cannot be
            // parsed becomes DateTime.MinValue, which matches neither branch, so the cell is left
            // as it was. A parsed date earlier than DefaultNumberValue.MiniDateTime is rejected,
            // and any other date is rewritten through FormatDateCN.
            if (!string.IsNullOrEmpty(detail.GetStringValue("RequestDate")))
            {
                newRequestDate = detail.GetDateTimeValue("RequestDate") ?? DateTime.MinValue;
                if (newRequestDate != DateTime.MinValue && newRequestDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
                    return "需求日期不能小于1900-01-01" ;
                else if (newRequestDate != DateTime.MinValue)
                    detail.SetPropertyValue("RequestDate", newRequestDate.ToShortDateString().FormatDateCN());
            }
            else
                detail.SetPropertyValue("RequestDate", configInfo.RequestDate);

            //建议订货日期处理
            DateTime newSuggestorderDate = DateTime.MinValue;
            // Follows the same three cases as the request date, with configInfo.SuggestorderDate
            // as the default.
            if (!string.IsNullOrEmpty(detail.GetStringValue("SuggestorderDate")))
            {
                newSuggestorderDate = detail.GetDateTimeValue("SuggestorderDate") ?? DateTime.MinValue;
                if (newSuggestorderDate != DateTime.MinValue && newSuggestorderDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
                    return "建议订货日期不能小于1900-01-01";
                else if (newSuggestorderDate != DateTime.MinValue)
                    detail.SetPropertyValue("SuggestorderDate", newSuggestorderDate.ToShortDateString().FormatDateCN());
            }
            else
                detail.SetPropertyValue("SuggestorderDate", configInfo.SuggestorderDate);

            //处理业务往来单位
            if (!string.IsNullOrEmpty(detail.GetStringValue("DealBInfo")))
            {
                // A row that names its own business unit has it resolved with bType.All; rows
                // without one take the header unit's id and name from configInfo.
                error = new BtypeDetailProcess(_dbContext, configInfo).Process<U>(detail, BtypeDetailProcess.bType.All, 0);
                if (!String.IsNullOrEmpty(error))
                    return error;
            }
            else
            {
                detail.SetPropertyValue("DealBID", configInfo.DealBid);
                detail.SetPropertyValue("DealBname", configInfo.HeadDealBFullName);
            }
            
            ptypeProcess.GoodsNumDetail<U>(detail);
            //价格处理
            CalculationProcess calculationProcess = new CalculationProcess(_dbContext, configInfo);
            // The rate from configInfo is set before the price calculation so that the calculation
            // uses it.
            detail.Rate = configInfo.Rate;
            error = calculationProcess.CalculaDetailProcess<U>(detail);
            if (!String.IsNullOrEmpty(error))
                return error;
            return string.Empty;
        }

        /// <summary>
        /// Returns the combined pre-check and import errors for the caller to report.
        /// </summary>
        public List<ResultData> GetResultList() => resultData;

        /// <summary>
        /// The explicit interface version takes an XMLConfig and only calls the base class; it is
        /// separate from the public overload that takes a column list.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
    }


}
