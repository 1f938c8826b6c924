/*
 * Imports detail rows for a price response bill, or for a price query bill when the configured
 * Excel type is ASKPRICE_VCHTYPE_DETAIL. PreCheckAndDataTableToBillList converts each error-free
 * spreadsheet row into a PriceResponseDetailModel and caches the list and the row errors under
 * configInfo's keys. ImportBill reads them back, so it must follow the pre-check. Each row then
 * goes through custom-field handling, BodyProcess and a serial check, gets its auxiliary units
 * from the database and is added to details. Any failure becomes a ResultData entry with ReturnID
 * -2 instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BasicConfigModules.Domain;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    #region 报价响应单导入
    [IocServiceNamedAttribute("PriceResponseDetailImport")]
    public class PriceResponseDetailImport : Bill, IBill, ITransientDependency
    {
        private ICreateMapper mapper { get; set; }
        
        
        /// <summary>
        /// A flat list with no direction split, so every error-free row is kept.
        /// </summary>
        private List<PriceResponseDetailModel> _importBillList;
        
        private PTypeAsBillAppService ptypeAsBillApp;


        /// <summary>
        /// Returns the details list itself, which only ImportBill fills, with rows that passed
        /// every check.
        /// </summary>
        public List<object> GetBillList()
        {
            return details;
        }

    
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Pre-check errors carry ReturnID -1; ImportBill reloads this list from the cache and
        /// appends -2 entries.
        /// </summary>
        private List<ResultData> resultData {get; set;} = new List<ResultData>();

        /// <summary>
        /// 子表数据
        /// </summary>
        private List<object> details = new List<object>();


        /// <summary>
        /// 配置所需信息
        /// </summary>
        public ConfigInfo configInfo {get; set;} = new ConfigInfo();

        /// <summary>
        /// 构造方法
        /// </summary>
        public PriceResponseDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail =true;
            configInfo.BaseInfoKey=(BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            // Only the value 1 enables these options. Unlike the packing import, the
            // service-check, base-quantity and discount settings are left as mapped.
            configInfo.Bybtypemulticode= param.ByBtypeMulticode==1 ? true : false;
            configInfo.Bybtypeentrycode= param.ByBtypeEntrycode==1 ? true : false;
            
           
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();

        }

        #region 导入前检查
        /// <summary>
        /// 表头进行相应的处理
        /// </summary>
        public void PreCheckAndDataTableToBillList(DataTable excelData,  List<Column> columns)
        {
            // A fresh list on each call keeps rows from a previous pre-check out of the cache.
            _importBillList = new List<PriceResponseDetailModel>();
            DataPreCheck(excelData,columns);
            
            #region 数据预处理

            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow temData = excelData.Rows[i];
                #region 加载数据
                if (string.IsNullOrEmpty(temData["ErrMsg"].ToString()))
                {
                    PriceResponseDetailModel _inModel = DataAssembly.DataRowConvertEntity<PriceResponseDetailModel>(temData);
                    _importBillList.Add(_inModel);
                   
                }
                else
                {
                    // The RowId cell is cast straight to Int32, so errored rows need an int in
                    // that column.
                    ResultData result = new ResultData()
                    {
                        RowID = (Int32) temData["RowId"],
                        ReturnID = -1,
                        ErrMsg = temData["ErrMsg"].ToString()
                    };

                    resultData.Add(result);
                }
                #endregion
            }

            // ImportBill reads these cache entries later, not this instance's fields.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
            #endregion
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }

        #endregion


      
        #region 导入数据进入单据后的自动审核等相关操作
        public void ImportBill()
        {
            // Restores the rows and errors saved by the pre-check under the same keys, replacing
            // whatever this instance held.
            _importBillList = import_manger.getCacheValue<List<PriceResponseDetailModel>>(configInfo.ModelKeyId);

            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);

            // One serial list for all rows of this import, empty at the start of each call.
            List<string> comLoadSerial = new List<string>();
            using (var dbContext = _dbContext = DbContextFacotry.Create())
            {
                for (var i = 0; i < _importBillList.Count; i++)
                {
                    PriceResponseDetailModel temDetail = _importBillList[i];
                    // The default is the price response type with code "114". An
                    // ASKPRICE_VCHTYPE_DETAIL configuration switches this to the price query type
                    // and "132" before CustomDataDeal sees them.
                    temDetail.BillType = BillType.PRICERESPONSE_VCHTYPE;


                    var btypeknowledgetype = "114";

                    if (configInfo.billtype == ExcelType.ASKPRICE_VCHTYPE_DETAIL)
                    {
                        temDetail.BillType = BillType.PRICEQUERY_VCHTYPE;
                        btypeknowledgetype = "132";
                    }
                        

                    IExcelUserDefineDetailsAgreeOn temWhere = CustomDataDeal(temDetail, configInfo, btypeknowledgetype);

                    // Checks run in the order custom fields, BodyProcess, serials. The first
                    // failure records a -2 result and skips the row, so it gets no auxiliary units
                    // and never reaches details.
                    if (!string.IsNullOrEmpty(temWhere.ErrMsg))
                    {
                        ResultData result = new ResultData()
                        {
                            RowID = temWhere.RowId,
                            ReturnID = -2,
                            ErrMsg = temWhere.ErrMsg
                        };

                        resultData.Add(result);
                        continue;
                    }


                    var error = BodyProcess(temDetail, temDetail.BillType);

                    if (!string.IsNullOrEmpty(error))
                    {
                        temDetail.ErrMsg = error;

                        ResultData result = new ResultData()
                        {
                            RowID = temDetail.RowId,
                            ReturnID = -2,
                            ErrMsg = temDetail.ErrMsg
                        };

                        resultData.Add(result);
                        continue;
                    }

                    if (temDetail.Serial != null)
                    {
                        // A null Serial skips this; otherwise the text is split on 'я' and the
                        // parts are checked against the shared list.
                        var list = temDetail.Serial.Split('я').ToList();
                        error = serialRepeatCheck(comLoadSerial, list);
                        if (!string.IsNullOrEmpty(error))
                        {
                            temDetail.ErrMsg = error;
                            ResultData result = new ResultData()
                            {
                                RowID = temDetail.RowId,
                                ReturnID = -2,
                                ErrMsg = temDetail.ErrMsg
                            };

                            resultData.Add(result);
                            continue;

                        }
                    }


                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", temDetail.PID);

                    // Loads the product's auxiliary units with their unit names, ordered by
                    // ascending UnitRate; all rows use the same _dbContext, which is valid only
                    // inside the using block.
                    temDetail.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    details.Add(temDetail);
                }
            }
        }
        /// <summary>
        /// Unlike the packing version, there is no warehouse or cargo step. The employee
        /// minimum-discount check runs first, then product info, start and end dates, goods number
        /// and the amount calculation. It returns the first non-empty message, or an empty string.
        /// </summary>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            var error = string.Empty;

            EmployeeProcess employeeProcess = new EmployeeProcess(_dbContext,configInfo);
            error = employeeProcess.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(error))
                return error;

            NewPtypeProcess newptypeProcess = new NewPtypeProcess(_dbContext,configInfo);
            Result PtypeResult = newptypeProcess.PtypeInfo(detail);
            // A null result from PtypeInfo counts as success.
            if (PtypeResult != null && !string.IsNullOrEmpty(PtypeResult.errorMsg))
                return PtypeResult.errorMsg;
               
            DateProcess dateProcess = new DateProcess(_dbContext,configInfo);
            error = dateProcess.StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(error))
                return error;
            
            // Runs for every row here; the packing import runs it only for outbound rows.
            newptypeProcess.GoodsNumDetail(detail);
            
            CalculationProcess calProcess = new CalculationProcess(_dbContext,configInfo);
            
            // Rate is assigned before either calculation. Rows whose State is "赠品" use the gift
            // calculation, whose outcome is not checked.
            detail.Rate =configInfo.Rate;
            if (detail.GetStringValue("State") == "赠品")
            {
                calProcess.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                error = calProcess.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(error))
                    return error;
            }
            return string.Empty;
        }


        #endregion

        /// <summary>
        /// 获取返回结果集
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        /// <summary>
        /// This explicit IBill overload takes an XMLConfig and only forwards to the base
        /// implementation; the public overload that takes Column definitions is the one that fills
        /// the cache.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }

    }
    #endregion
}
