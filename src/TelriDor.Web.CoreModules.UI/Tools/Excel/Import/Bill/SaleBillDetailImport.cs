/*
 * Imports sale bill detail rows from an Excel sheet in two passes joined by a shared cache.
 * PreCheckAndDataTableToBillList runs the pre-check, turns rows with no error into
 * SaleBillDetailModel entries, records the failed rows as results and caches both lists under keys
 * held in configInfo. ImportBill reads both lists back and validates each model in turn: BOM state
 * and arrival date for sale orders, custom fields, BodyProcess and serial duplicates. It adds
 * rejected rows to the results and accepted rows to details, which GetBillList and GetResultList
 * then return. The pre-check pass has to run first, with the same cache keys, for ImportBill to
 * find its data.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    [IocServiceNamed("SaleBillDetailImport")]
    public class SaleBillDetailImport : Bill, IBill, ITransientDependency
    {
       /// <summary>
       /// Shared manager whose cache carries the model and result lists from the pre-check pass to
       /// the import pass.
       /// </summary>
       private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Per-row outcomes: ReturnID -1 marks rows rejected at pre-check and -2 marks rows
        /// rejected during import. ImportBill replaces this list with the cached one before adding
        /// to it.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();

        /// <summary>
        /// Models that passed every import check; only ImportBill adds to it and GetBillList
        /// returns it as is.
        /// </summary>
        private List<object> details = new List<object>();
       private List<SaleBillDetailModel> _importBillList;

        private PTypeAsBillAppService ptypeAsBillApp;

        private ICreateMapper mapper { get; set; }

        public List<object> GetBillList()
        {
            return details;
        }

        public ConfigInfo configInfo { get; set; } = new ConfigInfo();

        /// <summary>
        /// Copies the page parameters into configInfo and then casts the raw integer codes to their
        /// enums. Each By* flag is true only when its parameter equals 1, so 0 or 2 both give
        /// false.
        /// </summary>
        public SaleBillDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// 预检查，并把DataTable转为List
        /// </summary>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            // A new list on each call keeps models from an earlier call from carrying over.
            _importBillList = new List<SaleBillDetailModel>();

            // The loop below splits rows by the ErrMsg column, so it reads whatever this check
            // leaves there.
            DataPreCheck(excelData, columns);//预检查

            //上面验证之后都没有错误
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                var r = excelData.Rows[i];
                // A row with an empty ErrMsg becomes a model. Any other row is kept only as a
                // result entry. The unboxing cast of RowId needs that column to hold an int.
                if (string.IsNullOrEmpty(r["ErrMsg"].ToString()))
                {
                    var m = DataAssembly.DataRowConvertEntity<SaleBillDetailModel>(r);
                    _importBillList.Add(m);
                }
                else
                {
                    var rd = new ResultData
                    {
                        RowID = (int)r["RowId"],
                        ReturnID = -1,
                        ErrMsg = r["ErrMsg"].ToString()
                    };
                    resultData.Add(rd);
                }
            }

            // Both lists are cached so ImportBill, running later, can pick them up by the same
            // keys.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {
            
        }

        public void ImportBill()
        {
            // Reloads the state cached by the pre-check pass; without that pass these keys hold
            // nothing for this import.
            _importBillList = import_manger.getCacheValue<List<SaleBillDetailModel>>(configInfo.ModelKeyId);
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Collects serial numbers across all rows of this import, so serialRepeatCheck can
            // compare each row's serials with those already seen.
            var serials = new List<string>();
            // The context is also stored in _dbContext because BodyProcess and the process helpers
            // it creates use that field. It is disposed when the row loop ends.
            using (var dbContext = _dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    var model = _importBillList[i];
                    // Sale is the default: bill type SALE_VCHTYPE with module id 118. Sale orders
                    // switch to 117, and CustomDataDeal receives whichever id is chosen.
                    model.BillType = BillType.SALE_VCHTYPE;//销货采购专用
                    string loadMoudleId = "118";
                    if (configInfo.billtype == ExcelType.SALEORDER_VCHTYPE_DETAIL)//销售订单
                    {
                        model.BillType = BillType.SALEORDER_VCHTYPE;//销售订单体
                        loadMoudleId = "117";

                        // The BOM checks below run only for sale orders and only when
                        // ProdcutClassify is "1" or "999".
                        if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                        {
                            //通过bom类型进来的 先默认它的类型是标准bom
                            model.BomType = 1;
                            if (!string.IsNullOrEmpty(model.BomState))
                            {
                                // ToUpper only affects Latin letters. "订单bom" becomes "订单BOM" and
                                // passes, while any other Chinese wording is rejected.
                                if (model.BomState.ToUpper() != "订单BOM" && model.BomState.ToUpper() != "标准BOM") {
                                    var resultData = new ResultData
                                    {
                                        RowID = model.RowId,
                                        ReturnID = -2,
                                        ErrMsg = "验证失败：BOM类型必须是标准BOM 或 订单BOM"
                                    };
                                    this.resultData.Add(resultData);
                                    continue;

                                }

                                if (model.BomState.ToUpper() == "订单BOM")
                                {
                                    //如果是订单bom辣么明细的类型就是订单bom类型了
                                    model.BomType = 2;
                                }

                                // This date check is nested inside the BomState check, so the
                                // arrival date is validated and normalised only when BomState is
                                // filled.
                                if (!string.IsNullOrEmpty(model.ReachDate))
                                {
                                    if (!IsDate(model.ReachDate))
                                    {
                                        var resultData = new ResultData
                                        {
                                            RowID = model.RowId,
                                            ReturnID = -2,
                                            ErrMsg = "验证失败：到货时间填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入"
                                        };
                                        this.resultData.Add(resultData);
                                        continue;
                                    }
                                    else
                                    {
                                        // Rewrites a valid date in the current culture's short
                                        // date form, so an input of "2023.1.5" that IsDate accepts
                                        // is stored in that standard form.
                                        model.ReachDate = Convert.ToDateTime(model.ReachDate).ToShortDateString();
                                    }
                                }
                            }
                        }
                    }


                    //自定义字段处理
                    var udfdetail = CustomDataDeal(model, configInfo, loadMoudleId);

                    //终止标志
                    if (!string.IsNullOrEmpty(udfdetail.ErrMsg))
                    {
                        // The result takes its row id from the custom field result rather than
                        // from the model.
                        var resultData = new ResultData
                        {
                            RowID = udfdetail.RowId,
                            ReturnID = -2,
                            ErrMsg = udfdetail.ErrMsg

                        };

                        this.resultData.Add(resultData);

                        continue;
                    }

                    #region 明细表处理

                    // Returns the first error met, or an empty string when the row passes; a
                    // non-empty result skips the row.
                    var bodyResult = BodyProcess(model, model.BillType);

                    if (!string.IsNullOrEmpty(bodyResult))
                    {
                        model.ErrMsg = bodyResult;
                        var resultData = new ResultData
                        {
                            RowID = model.RowId,
                            ReturnID = -2,
                            ErrMsg = model.ErrMsg
                        };

                        this.resultData.Add(resultData);

                        continue;
                    }
                    else
                    {
                        //流水号去重查询 赋值
                        if (model.Serial != null)
                        {
                            // The serial field can hold several numbers separated by the character
                            // я, and each one is checked for repeats.
                            List <string> serialList= model.Serial.Split('я').ToList();

                            bodyResult = serialRepeatCheck(serials, serialList);
                            if (!string.IsNullOrEmpty(bodyResult))
                            {
                                model.ErrMsg = bodyResult;
                                var resultData = new ResultData
                                {
                                    RowID = model.RowId,
                                    ReturnID = -2,
                                    ErrMsg = model.ErrMsg
                                };

                                this.resultData.Add(resultData);

                                continue;
                            }
                        }

                        
                        //辅单位
                        SqlDbParameters dicParams = new SqlDbParameters();
                        dicParams.Add("@PID", model.PID);
                        // Loads the product's auxiliary units ordered by ascending unit rate,
                        // keyed by the row's PID.
                        model.CustomAssistantUnits = _dbContext.Query<Assistant>("SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU\r\n                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", dicParams).ToList();


                        // Rows that reach this point have passed every check; rejected rows were
                        // skipped by continue before it.
                        details.Add(model);
                    }

                    #endregion

                }





            }
        }

        /// <summary>
        /// Runs the row checks in a fixed order: salesperson discount, product record, validity
        /// dates, warehouse, cargo slot, order quantity and price calculation. It stops at the
        /// first error. The shared _dbContext must already be set, as ImportBill does.
        /// </summary>
        private string BodyProcess<U>(U detail,BillType billtype) where U:GridRowDataEntity
        {
            var errResultString = string.Empty;

            //营业员
            var employee = new EmployeeProcess(_dbContext, configInfo);
            errResultString = employee.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(errResultString))
            {
                return errResultString;
            }

            //商品档案字段验证
            var PtypeProcess = new NewPtypeProcess(_dbContext, configInfo);
            var ptypeInfo = PtypeProcess.PtypeInfo(detail);
            // A null product result does not stop the row; only a filled errorMsg does.
            if (ptypeInfo != null && !string.IsNullOrEmpty(ptypeInfo.errorMsg))
            {
                return ptypeInfo.errorMsg;
            }

            //有效日期处理
            var validDate = new DateProcess(_dbContext, configInfo);
            errResultString = validDate.ProduceValidDateProcess<U>(detail);
            if (!string.IsNullOrEmpty(errResultString))
            {
                return errResultString;
            }

            //isMutStock开启了 并且前端需要改仓库才进
            var ktypeName = detail.GetStringValue("KTypeInfo");
            var isMutStock = MulStockSetting.GetIsMulStock(billtype);
            // With multi-warehouse on and KTypeInfo filled, the row's own warehouse is resolved.
            // With multi-warehouse on, no KTypeInfo and KID 5, the row keeps 5; with KID 0, or
            // with multi-warehouse off, it gets the header warehouse.
            if (isMutStock && !string.IsNullOrEmpty(ktypeName))
            {
                var ktype = new KtypeProcess(_dbContext, configInfo);
                errResultString = ktype.Process(detail, StockType.Detail, 2);
                if (!string.IsNullOrEmpty(errResultString))
                {
                    return errResultString;
                }
            }
            else
            {
                //如果没开启多仓库，或者明细的仓库ID没有填，那么就需要给赋值表头的仓库
                if (!isMutStock || detail.GetIntValue("KID") <= 0)
                {
                    detail.SetPropertyValue("KID", configInfo.HeadKid);
                    detail.SetPropertyValue("KFullName", configInfo.HeadKFullName);
                }
            }

            int storeHouseId = (int)detail.GetIntValue("KID");

            //赋值第一个货位
            if (storeHouseId == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else if (detail.GetIntValue("CargoID") <= 0)
            {
                errResultString = new CargoDetailProcess(_dbContext, configInfo).Process(storeHouseId, detail, CargoType.Detail);
                if (!string.IsNullOrEmpty(errResultString))
                {
                    return errResultString;
                }
            }

            //订货商品数量
            PtypeProcess.GoodsNumDetail(detail);

            //计算器
            var Calculation = new CalculationProcess(_dbContext, configInfo);
            // The header rate is copied onto the row before any amount is calculated.
            detail.Rate = configInfo.Rate;
            // Rows whose State is 赠品 go through the gift calculation, which returns no error text.
            // All other rows use the normal calculation and can fail here.
            if (detail.GetStringValue("State") == "赠品")
            {
                Calculation.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                errResultString = Calculation.CalculaDetailProcess(detail);

                //终止标志
                if (!string.IsNullOrEmpty(errResultString))
                {
                    return errResultString;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// After ImportBill this holds the cached pre-check failures followed by the import
        /// failures.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        /// <summary>
        /// The interface version forwards to the base overload that takes an XMLConfig; it differs
        /// from the public method that takes a column list.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
    }
}
