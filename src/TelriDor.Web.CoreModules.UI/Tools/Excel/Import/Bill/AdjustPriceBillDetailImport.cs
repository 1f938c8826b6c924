/*
 * Imports the detail rows of a price-adjustment bill from an Excel sheet in two stages, which
 * share state only through a cache. PreCheckAndDataTableToBillList runs the base pre-check and
 * turns each row that has no error into an AdjustPriceDetailModel. It stores the models and the
 * per-row errors in ExcelImportManger under keys taken from the config. ImportBill reloads both
 * lists and checks and fills each model against the database through BodyProcess and the helper
 * process classes. It keeps the rows that pass, and GetBillList and GetResultList then return the
 * accepted rows and the collected errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.AutoMappers;
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    using TelriDor.Web.CommonModules;
    using TelriDor.Web.CommonModules.Import.Common;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Import.Model;
    using TelriDor.Web.Core.NumericCalculator;
    using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.AdPrice;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using System.Web;
    using Galbenia;
    using Galbenia.AutoMappers;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.DbConnection;
    using DigitType = TelriDor.DigitType;

    /// <summary>
    /// Registered under a name in the IoC container and resolved as a transient, so each import
    /// gets a new instance; the work still spans instances through the shared cache.
    /// </summary>
    [IocServiceNamed("AdjustPriceBillDetailImport")]
    public class AdjustPriceBillDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Used only in the constructor, to copy the page parameters into configInfo.
        /// </summary>
        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Models for the rows that passed the pre-check; ImportBill reloads this list from the
        /// cache instead of relying on the one set in the first stage.
        /// </summary>
        protected List<AdjustPriceDetailModel> _importBillList;//所有数据
        /// <summary>
        /// Shared singleton cache that carries the row list and the error list from the pre-check
        /// stage to the import stage.
        /// </summary>
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Per-row outcomes: ReturnID -1 marks a pre-check rejection and -2 a rejection during
        /// ImportBill.
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();
        /// <summary>
        /// Rows that got through every check in ImportBill, in sheet order; GetBillList exposes
        /// this list.
        /// </summary>
        private List<object> details = new List<object>();
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Builds the import configuration from the page parameters: AutoMapper copies the matching
        /// members, then the enum-typed and flag settings are set by hand.
        /// </summary>
        public AdjustPriceBillDetailImport(ImportPageParams param)
        {
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);

            // The integer ExcelType from the page is cast to the enum that picks the bill type.
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;

            // The two 0/1 integers become booleans; any value other than 1 counts as false.
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }
        /// <summary>
        /// 进销存单或扩展进销存单导入前置
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            // Reset so that a repeated call does not append to the rows of an earlier sheet.
            _importBillList = new List<AdjustPriceDetailModel>();
            // Base pre-check; the loop below reads the ErrMsg and RowId columns, so they must
            // exist in the table after this call.
            DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow dr = excelData.Rows[i];
                if (string.IsNullOrEmpty(dr["ErrMsg"].ToString()))
                {
                    AdjustPriceDetailModel model = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<AdjustPriceDetailModel>(dr);
                    _importBillList.Add(model);
                }
                else
                {
                    ResultData data = new ResultData
                    {
                        RowID = (int)dr["RowId"],
                        ReturnID = -1,
                        ErrMsg = dr["ErrMsg"].ToString()
                    };
                    resultData.Add(data);
                }
            }
            // Both lists are cached so that ImportBill, possibly on a different instance, can find
            // them with the same config keys.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }
        /// <summary>
        /// Must run after the pre-check has filled the cache. Each row is validated in order; the
        /// first failing check adds a -2 result and skips the row, and only rows that pass every
        /// check reach details.
        /// </summary>
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<List<AdjustPriceDetailModel>>(configInfo.ModelKeyId);
            // The pre-check errors are reloaded here, so the -2 entries added below are appended
            // after them in the same list.
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // Collects the serial numbers seen across all rows, so a number repeated on a later
            // row is caught by serialRepeatCheck.
            List<string> cheakSeiral = new List<string>();
            // The context is also stored in the inherited _dbContext, which BodyProcess and the
            // process helpers use; they only work while this using block keeps it open.
            using (IDbContext dbContext = _dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    AdjustPriceDetailModel detail = _importBillList[i];
                    // Every imported row is forced to the price-change bill type, whatever the
                    // sheet said.
                    detail.BillType = BillType.CHANGE_PRICE_VCHTYPE;
                    string ct = "194";
                    var detail1 = CustomDataDeal(detail, configInfo, ct, "");
                    if (!string.IsNullOrEmpty(detail1.ErrMsg))
                    {
                        ResultData data = new ResultData
                        {
                            RowID = detail1.RowId,
                            ReturnID = -2,
                            ErrMsg = detail1.ErrMsg
                        };
                        resultData.Add(data);
                        continue;
                    }
                    string result = BodyProcess(detail, detail.BillType);
                    if (!string.IsNullOrEmpty(result))
                    {
                        detail.ErrMsg = result;
                        ResultData data = new ResultData
                        {
                            RowID = detail.RowId,
                            ReturnID = -2,
                            ErrMsg = detail.ErrMsg
                        };
                        resultData.Add(data);
                        continue;
                    }
                    if (detail.Serial != null)
                    {
                        // The Serial cell holds several serial numbers joined by the character
                        // 'я'.
                        List<string> ststringList = detail.Serial.Split('я').ToList();
                        result = serialRepeatCheck(cheakSeiral, ststringList);
                        if (!string.IsNullOrEmpty(result))
                        {
                            detail.ErrMsg = result;
                            ResultData data = new ResultData
                            {
                                RowID = detail.RowId,
                                ReturnID = -2,
                                ErrMsg = detail.ErrMsg
                            };
                            resultData.Add(data);
                            continue;
                        }
                    }
                    // When prices are adjusted by after-price (RulePrice 0) and the row gives no
                    // after-price, the stored price record for this product and unit is loaded as
                    // the row's previous price model. QueryFirstOrDefault leaves it null when no
                    // record matches.
                    if (configInfo.RulePrice == 0 && !detail.afterprice.HasValue)
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@pid", detail.PID);
                        param.Add("@uid", detail.UID);
                        detail.Prepricemodel = _dbContext.QueryFirstOrDefault<PrePriceDto>("select *,RecAmgSTypeBuyPrice as recprice,RecAmgSTypeSalePrice as recsaleprice from Bas_PType_Price where pid=@pid and uid=@uid", param);
                    }
                    details.Add(detail);
                }
            }
        }

        /// <summary>
        /// Checks and fills one row and returns its first error message, or an empty string on
        /// success. Order matters: the product and stock data set by the early steps (KID,
        /// CostingMethod, PID) are read by the later cargo, date, price and cost steps.
        /// </summary>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            // -1 is the sentinel cost price that the costing-method-3 branch below tests for and
            // writes back.
            int minusRowCounter = -1;
            string result = string.Empty;
            EmployeeProcess employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            result = employeeProcess.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            NewPtypeProcess entityExtProcess = new NewPtypeProcess(_dbContext, configInfo);
            Result entityResult = entityExtProcess.PtypeInfo(detail);
            if (entityResult != null && !string.IsNullOrEmpty(entityResult.errorMsg))
            {
                return entityResult.errorMsg;
            }
            string kInfo = detail.GetStringValue("KTypeInfo");
            bool isMulStock = MulStockSetting.GetIsMulStock(billtype);
            // With multi-stock enabled and a stock given on the row, the row's stock is resolved.
            // Otherwise the bill-head stock is used when multi-stock is off or the row has no KID
            // yet.
            if(isMulStock && !string.IsNullOrEmpty(kInfo))
            {
                KtypeProcess ktypeProcess = new KtypeProcess(_dbContext, configInfo);
                result = ktypeProcess.Process(detail, StockType.Detail, 2, false);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            else
            {
                if (!isMulStock || detail.GetIntValue("KID") <= 0)
                {
                    detail.SetPropertyValue("KID", configInfo.HeadKid);
                    detail.SetPropertyValue("KFullName", configInfo.HeadKFullName);
                }
            }
            // Despite its name, pid holds the stock KID; with KID 0, or a costing method other
            // than "3", the row gets no cargo.
            int pid = detail.GetIntValue("KID").Value;
            if (pid == 0 || detail.GetStringValue("CostingMethod") != "3")
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else if (detail.GetIntValue("CargoID") <= 0)
            {
                CargoDetailProcess cargoDetailProcess = new CargoDetailProcess(_dbContext, configInfo);
                result = cargoDetailProcess.Process(pid, detail, CargoType.Detail);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            // Production and expiry dates only apply to costing method "3". Each is checked only
            // when the user setting enables it and is blanked otherwise; an empty value passes the
            // format check.
            if (detail.GetStringValue("CostingMethod") == "3")
            {
                if (TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate)
                {
                    string procTime = detail.GetStringValue("ProduceDate");
                    if (!IsDate(procTime) && !string.IsNullOrEmpty(procTime))
                    {
                        return "验证失败：生产日期填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入";
                    }
                }
                else
                {
                    detail.SetPropertyValue("ProduceDate", string.Empty);
                }
                if (TelriDor.Web.Config.UserConfigSetting.IfUseValidDate)
                {
                    string validDate = detail.GetStringValue("ValidDate");
                    if (!IsDate(validDate) && !string.IsNullOrEmpty(validDate))
                    {
                        return "验证失败：效期至填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入";
                    }
                }
                else
                {
                    detail.SetPropertyValue("ValidDate", string.Empty);
                }
                DateProcess dateProcess = new DateProcess(_dbContext, configInfo);
                result = dateProcess.ProduceValidDateProcess(detail);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            else
            {
                detail.SetPropertyValue("ProduceDate", string.Empty);
                detail.SetPropertyValue("ValidDate", string.Empty);
            }
            string inPrice = string.Empty;
            int ruleType = configInfo.RulePrice;
            var Exvlaue = "";
            DigitType digitType = DigitType.Price;
            var costingmethod = detail.GetStringValue("costingmethod");
            // For costing methods "0" and "2" the adjustment type decides which column is read.
            // AdjustType 0, or method "2" with AdjustType 1, reads the change total as rule 3.
            // Method "0" with AdjustType 1 reads the after-price as rule 1. For any other
            // AdjustType, inPrice stays empty and no value is parsed.
            if (costingmethod == "0" || costingmethod == "2")
            {
                if (configInfo.AdJustType == 0 || (costingmethod == "2" &&
                    configInfo.AdJustType == 1))
                {
                    ruleType = 3;
                    digitType = DigitType.Total;
                    Exvlaue = "调整金额";
                    inPrice = detail.GetStringValue("changetotal");
                }
                else if (configInfo.AdJustType == 1)
                {
                    ruleType = 1;
                    Exvlaue = "调后单价";
                    inPrice = detail.GetStringValue("afterprice");
                }
            }
            else
            {
                // For other costing methods the configured rule picks the column and the rounding
                // digits: 0 after-price, 1 rate (percentage digits), 2 after-total, and anything
                // else the change total.
                ruleType = configInfo.RulePrice;
                if (ruleType == 0)
                {
                    Exvlaue = "调后单价";
                    inPrice = detail.GetStringValue("afterprice");
                }
                else if (ruleType == 1)
                {
                    digitType = DigitType.Percentage;
                    Exvlaue = "调价比率";
                    inPrice = detail.GetStringValue("adrate");
                }
                else if (ruleType == 2)
                {
                    digitType = DigitType.Total;
                    Exvlaue = "调后金额";
                    inPrice = detail.GetStringValue("aftertotal");
                }
                else
                {
                    digitType = DigitType.Total;
                    Exvlaue = "调整金额";
                    inPrice = detail.GetStringValue("changetotal");
                }
            }
            // An empty cell is not an error; it is just left unset. Exvlaue is the column label
            // used in the error messages.
            if (!string.IsNullOrEmpty(inPrice))
            {
                if (!IsNumeric(inPrice))
                {
                    return Exvlaue + "的值【" + inPrice + "】必须为数值类型，请确认后重试！";
                }
                decimal priceValue = Convert.ToDecimal(inPrice);
                // The digit limit comes from the rounding setting for the chosen value kind
                // (price, percentage or total).
                var reValue = new CalculationProcess(_dbContext, configInfo).CheckNumberLength(priceValue.ToString(), DigitConfigSetting.GetRountDigit(digitType));
                if (!reValue)
                {
                    return Exvlaue + "小数位数不能大于" + DigitConfigSetting.GetRountDigit(digitType) + "位!";
                }
                // The parsed decimal is written to the property that matches ruleType.
                if (ruleType == 0)
                {
                    detail.SetPropertyValue("afterprice", priceValue);
                }
                else if (ruleType == 1)
                {
                    detail.SetPropertyValue("adrate", priceValue);
                }
                else if (ruleType == 2)
                {
                    detail.SetPropertyValue("aftertotal", priceValue);
                }
                else
                {
                    detail.SetPropertyValue("changetotal", priceValue);
                }
            }
            // Batch-costed products (method "3") take their previous cost from the batch found by
            // GoodsNumDetail. Other products ask the database cost function.
            if (detail.GetStringValue("CostingMethod") == "3")
            {
                entityExtProcess.GoodsNumDetail(detail);
                decimal? costprice = detail.GetDecimalValue("GoodsCostPrice");
                decimal? beforeprice = detail.GetDecimalValue("GoodsCostPrice");
                // A null cost price also differs from -1, so it takes this branch and gives a null
                // beforetotal. For example, a cost price of 2.5 and a Qty of 4 give a beforetotal
                // of 10.
                if (beforeprice != minusRowCounter)
                {
                    detail.SetPropertyValue("beforeprice", costprice);
                    beforeprice = costprice;
                    decimal qty = Convert.ToDecimal(detail.GetStringValue("Qty"));
                    decimal? beforetotal = beforeprice == null ? (decimal?)null : beforeprice * qty;
                    detail.SetPropertyValue("beforetotal", beforetotal);
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", detail.GetIntValue("PID"));
                    param.Add("@KID", detail.GetIntValue("KID"));
                    param.Add("@GoodsNumber", detail.GetStringValue("GoodsNumber"));
                    param.Add("@ProduceDate", detail.GetStringValue("ProduceDate"));
                    param.Add("@ValidDate", detail.GetStringValue("ValidDate"));
                    param.Add("@costprice", costprice);
                    // Finds the order of the stock batch with the same product, stock, batch
                    // number, dates and cost price that still has quantity. FirstOrDefault yields
                    // 0 when no batch matches.
                    int goodsCostOrder = _dbContext.Query<int>(@"select goodsorder from Main_GoodsStocks where 
                pid = @pid and  KID = @KID and  GoodsNumber = @GoodsNumber and  ProduceDate = @ProduceDate
                and  ValidDate = @ValidDate and costprice = @costprice and qty>0", param).FirstOrDefault();
                    detail.SetPropertyValue("GoodsCostOrder", goodsCostOrder);
                }
                else
                {
                    // Sentinel case: the -1 cost price is kept, and the before values are zeroed.
                    detail.SetPropertyValue("GoodsCostPrice", minusRowCounter);
                    detail.SetPropertyValue("beforeprice", 0);
                    detail.SetPropertyValue("beforetotal", 0);
                }
            }
            else
            {
                //获取商品当前成本价
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", detail.GetIntValue("PID"));
                param.Add("@KID", detail.GetIntValue("KID"));
                param.Add("@Qty", detail.GetStringValue("Qty"));
                // A null result or a null costprice leaves the before values at 0. Otherwise, for
                // example, a cost of 3 with a Qty of 5 gives a beforetotal of 15.
                dynamic db = _dbContext.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", param).FirstOrDefault();
                if (db != null && db.costprice != null)
                {
                    detail.SetPropertyValue("beforeprice", ((decimal)db.costprice));
                    detail.SetPropertyValue("beforetotal", (decimal)(db.costprice) * Convert.ToDecimal(detail.GetStringValue("Qty")));
                }
                else
                {
                    detail.SetPropertyValue("beforeprice", 0);
                    detail.SetPropertyValue("beforetotal", 0);
                }
            }
            // The configured RulePrice is stored here, not the local ruleType chosen above.
            detail.SetPropertyValue("ruleprice", configInfo.RulePrice);
            detail.SetPropertyValue("adjusttype", configInfo.AdJustType);
            return string.Empty;
        }

        /// <summary>
        /// Holds the pre-check errors and the ImportBill errors together, each tagged with its
        /// sheet row ID.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }
        /// <summary>
        /// The IBill overload with an XML config goes straight to the base class; the models and
        /// cache keys of this class are filled only by the public overload.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
        /// <summary>
        /// Returns the accepted rows as objects; the list is empty until ImportBill has run on this
        /// instance.
        /// </summary>
        public List<object> GetBillList()
        {
            return details;
        }
    }
}
