/*
 * Imports purchase order and purchase-in detail rows from Excel in two phases.
 * PreCheckAndDataTableToBillList validates a DataTable, turns error-free rows into
 * BuyBillDetailModel objects and caches those models and the error results under keys from
 * configInfo. ImportBill later reads both lists back from the cache, so the pre-check has to run
 * first with the same keys. Each cached row then goes through custom header handling, BodyProcess,
 * a serial duplicate check and an auxiliary-unit query. Passing rows land in details and failing
 * rows in resultData, which callers read through GetBillList and GetResultList.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.Buy;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Buy;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using TelriDor.Web.CommonModules.EntityHelper;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 采购订单 和 采购入库 明细表导入
    /// </summary>
    [IocServiceNamed("BuyBillDetailImport")]
    public class BuyBillDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Shared cache manager. It carries the row models and the results from
        /// PreCheckAndDataTableToBillList to ImportBill, because ImportBill replaces both fields
        /// with the cached values.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// 需要保存到缓存的单据明细数据
        /// </summary>
        private List<BuyBillDetailModel> _importBillList = null;
        /// <summary>
        /// 单据结果集
        /// </summary>
        List<ResultData> resultData { get; set; } = new List<ResultData>();
        /// <summary>
        /// 实际返回的单据明细数据
        /// </summary>
        List<Object> details = new List<Object>();
        
        /// <summary>
        /// Filled by the constructor. It supplies the cache keys, bill type, head warehouse and
        /// rate used across both import phases.
        /// </summary>
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        ICreateMapper mapper { get; set; }

        /// <summary>
        /// 明细单数据集和
        /// </summary>
        /// <returns></returns>
        public List<Object> GetBillList()
        {
            // Before ImportBill runs this is empty. Afterwards it holds only rows that passed
            // every check, in cached order.
            return details;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="param"></param>
        public BuyBillDetailImport(ImportPageParams param)
        {
            // AutoMapper is resolved from the container to copy the page parameters onto
            // ConfigInfo. The following lines set the values the mapping does not cover, casting
            // the integer parameters to their enums.
            mapper = Manger.Resolve<ICreateMapper>();
            this.configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;

            configInfo.PriceSelect = (PriceSelect)param.PriceMode;

            // Each flag is true only when the parameter is exactly 1. Values such as 0 or 2 give
            // false.
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
        }

        #region 验证导入数据
        /// <summary>
        /// 验证datatable 数据正确性，并返回符合数据列格式的list集合
        /// </summary>
        /// <param name="excelData">需要验证的数据</param>
        /// <param name="columns">excel配置文件映射字段</param>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            // A fresh list per call, so models from an earlier pre-check are not carried into this
            // one.
            _importBillList = new List<BuyBillDetailModel>();
            //处理初步检查结果，将错误的Excel行举例存放到resultData
            DataPreCheck(excelData, columns);

            // DataPreCheck leaves its findings in each row's ErrMsg column. Rows with an empty
            // message become models; the rest become results with ReturnID -1, which marks a
            // pre-check failure.
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow row = excelData.Rows[i];
                //没有错误只加入导入集合中
                if (string.IsNullOrEmpty(row["ErrMsg"].ToString()))
                {
                    BuyBillDetailModel buyBillDetailModel = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<BuyBillDetailModel>(row);
                    _importBillList.Add(buyBillDetailModel);
                }
                else
                {
                    ResultData result = new ResultData
                    {
                        RowID = (int)row["RowId"],
                        ReturnID = -1,
                        ErrMsg = row["ErrMsg"].ToString()
                    };
                    resultData.Add(result);
                }
            }
            //记录导入检查通过的数据保存到缓存中
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="billListData"></param>
        public void HashObjectListToBillList(List<Galbenia.Web.Script.HashObject> billListData)
        {
           
        }
        #endregion

        #region 导入采购订单/采购入库单单据
        /// <summary>
        /// 导入采购订单
        /// </summary>
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<List<BuyBillDetailModel>>(configInfo.ModelKeyId);
            // The cached results are extended below. Pre-check failures (-1) and import failures
            // (-2) therefore end up in one list.
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);

            List<string> serialList = new List<string>();
            // The context is also stored in base._dbContext so BodyProcess and the processors it
            // builds use it. It is disposed when the loop ends.
            using (IDbContext _dbContextTemp = base._dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    BuyBillDetailModel modelTemp = _importBillList[i];
                    // Each row defaults to purchase-in with code "134" and switches to purchase
                    // order with "133" when the Excel type is the order detail. The string is
                    // passed to CustomDataDeal unchanged.
                    modelTemp.BillType = BillType.BUY_VCHTYPE;
                    string BillTypeStr = "134";

                    if (configInfo.billtype == ExcelType.BUYORDER_VCHTYPE_DETAIL)
                    {
                        modelTemp.BillType = BillType.BUYORDER_VCHTYPE;
                        BillTypeStr = "133";
                        // Arrival date is checked only for orders, and an empty value is skipped.
                        // An unparsable date rejects the row with -2. A valid one is rewritten
                        // through Convert.ToDateTime and ToShortDateString, so its stored form
                        // follows the current culture.
                        if (!string.IsNullOrEmpty(modelTemp.ReachDate))
                        {
                            if (!base.IsDate(modelTemp.ReachDate))
                            {
                                ResultData result2 = new ResultData
                                {
                                    RowID = modelTemp.RowId,
                                    ReturnID = -2,
                                    ErrMsg = "验证失败：到货时间填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入"
                                };
                                resultData.Add(result2);
                                continue;
                            }
                            else
                            {
                                modelTemp.ReachDate = Convert.ToDateTime(modelTemp.ReachDate).ToShortDateString();
                            }
                        }
                    }

                    //自定义表头处理
                    IExcelUserDefineDetailsAgreeOn newModel = base.CustomDataDeal(modelTemp, configInfo, BillTypeStr);
                    if (!string.IsNullOrEmpty(newModel.ErrMsg))
                    {
                        ResultData result2 = new ResultData
                        {
                            RowID = newModel.RowId,
                            ReturnID = -2,
                            ErrMsg = newModel.ErrMsg
                        };
                        resultData.Add(result2);
                        continue;
                    }

                    //表身处理－以具体的实体作为引用，返回信息
                    string bodyProcessMessage = BodyProcess(modelTemp, modelTemp.BillType);
                    if (!string.IsNullOrEmpty(bodyProcessMessage))
                    {
                        modelTemp.ErrMsg = bodyProcessMessage;
                        ResultData result2 = new ResultData
                        {
                            RowID = modelTemp.RowId,
                            ReturnID = -2,
                            ErrMsg = modelTemp.ErrMsg
                        };
                        resultData.Add(result2);
                        continue;
                    }

                    //检查序列号重复
                    if (modelTemp.Serial != null)
                    {
                        // Serials in one cell are separated by 'я'. The same serialList is passed
                        // for every row of this import, so serialRepeatCheck can compare against
                        // serials from earlier rows.
                        List<string> serialInfo = modelTemp.Serial.Split('я').ToList();
                        bodyProcessMessage = serialRepeatCheck(serialList, serialInfo);
                        if (!string.IsNullOrEmpty(bodyProcessMessage))
                        {
                            modelTemp.ErrMsg = bodyProcessMessage;
                            ResultData result2 = new ResultData
                            {
                                RowID = modelTemp.RowId,
                                ReturnID = -2,
                                ErrMsg = modelTemp.ErrMsg
                            };
                            resultData.Add(result2);
                            continue;
                        }
                    }
                    //辅助单位处理
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@PID", modelTemp.PID);
                    // Loads the product's auxiliary units with their rate, ordered by UnitRate
                    // ascending, through a parameterized PID.
                    modelTemp.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameter).ToList();

                    details.Add(modelTemp);
                }
            }
        }

        /// <summary>
        /// 导入采购单单明细--表身处理
        /// </summary>
        /// <typeparam name="U">明细实体</typeparam>
        /// <param name="detail">明细</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        private string BodyProcess<U>(U detail, BillType billtype) where U : TelriDor.Web.Core.NumericCalculator.GridRowDataEntity
        {
            // Runs the row through a fixed chain of processors: employee discount, product info,
            // validity date, service fee, warehouse, cargo, order quantity ratio and price
            // calculation. The first non-empty message stops the chain and is returned; an empty
            // string means the row passed.
            string returnMessage = String.Empty;

            //处理业务员处理
            var _employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            returnMessage = _employeeProcess.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(returnMessage))
            {
                return returnMessage;
            }

            //获取产品信息
            var newPtypeProcess = new NewPtypeProcess(_dbContext, configInfo);
            Result ProductinfoResult = newPtypeProcess.PtypeInfo(detail);
            // A null result is treated as success, as is a result with an empty errorMsg.
            if (ProductinfoResult != null)
            {
                if (!string.IsNullOrEmpty(ProductinfoResult.errorMsg))
                {
                    return ProductinfoResult.errorMsg;
                }
            }

            //处理日期
            var dateProcess = new DateProcess(_dbContext, configInfo);
            returnMessage = dateProcess.ProduceValidDateProcess(detail);//先处理下效期，后面有与原价是否一致检验的地方会用到detail.Mod属性
            if (!string.IsNullOrEmpty(returnMessage))
            {
                return returnMessage;
            }
            
            //服务商品不能填写费用
            if (detail.GetIntValue("IsService") == 1 && detail.GetDecimalValue("NFeeTotal") > 0)
            {
                return "服务商品不支持费用成本分摊，不能填写费用金额！";
            }
            //处理仓库
            string KTypeInfo = detail.GetStringValue("KTypeInfo");
            // When multi-warehouse mode is on and the row names a warehouse, KtypeProcess resolves
            // it. Otherwise, in single-warehouse mode, or in multi-warehouse mode with KID at 0 or
            // below, the header warehouse from configInfo is used. In multi-warehouse mode with a
            // positive KID already set, that KID is kept.
            bool isMulstock = MulStockSetting.GetIsMulStock(billtype);
            if (isMulstock && !string.IsNullOrEmpty(KTypeInfo))//多仓模式并且填写了仓库信息，根据信息赋值
            {
                var ktypeProcess = new KtypeProcess(_dbContext, configInfo);
                returnMessage = ktypeProcess.Process(detail, StockType.Detail, 2);
                if (!string.IsNullOrEmpty(returnMessage))
                {
                    return returnMessage;
                }
            }
            else if (!isMulstock || (isMulstock && detail.GetIntValue("KID") <= 0))//单仓模式或者多仓但没有填写仓库字段
            {
                detail.SetPropertyValue("KID", configInfo.HeadKid);
                detail.SetPropertyValue("KFullName", configInfo.HeadKFullName);
            }
            //将kid的值赋给局部变量，因为calculationProcess中缺少对热区参数的认知，故此运行调用的时候中需要使用本次导入的仓库主键
            var kId = detail.GetIntValue("KID").Value;
            //处理货位
            if (kId == 0)//不存在仓库信息的情况下，不做任何处理
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else if (detail.GetIntValue("CargoID") <= 0)//传入了货位
            {
                var cargoDetailProcess = new CargoDetailProcess(_dbContext, configInfo);
                returnMessage = cargoDetailProcess.Process(kId, detail, CargoType.None);
                if (!string.IsNullOrEmpty(returnMessage))
                {
                    return returnMessage;
                }
            }

            //检查关联出库数量
            if (billtype == BillType.BUYORDER_VCHTYPE)
            {
                var procProcess = new ProcProcess(_dbContext, configInfo);
                returnMessage = procProcess.CheckPQtypeOrPQRatio(detail);
                if (!string.IsNullOrEmpty(returnMessage))
                {
                    return returnMessage;
                }
            }

            //处理计算公式
            var calculationProcess = new CalculationProcess(_dbContext, configInfo);
            // The exchange rate is copied before calculation. Rows whose State is "赠品" use the
            // gift calculation, whose outcome is not checked. All other rows can fail through
            // CalculaDetailProcess.
            detail.Rate = configInfo.Rate;
            bool isGift = detail.GetStringValue("State") == "赠品";
            if (isGift)
            {
                calculationProcess.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                returnMessage =
                calculationProcess.CalculaDetailProcess(detail);
                if (!string.IsNullOrEmpty(returnMessage))
                {
                    return returnMessage;
                }
            }
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// 获取导入结果集
        /// </summary>
        /// <returns></returns>
        public List<ResultData> GetResultList()
        {
            // After ImportBill this list holds both the pre-check errors restored from the cache
            // and the errors added during import.
            return resultData;
        }

        /// <summary>
        /// Calls through IBill with an XMLConfig go straight to the base class overload. They do
        /// not reach the public column-list overload above.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }

    }

}
