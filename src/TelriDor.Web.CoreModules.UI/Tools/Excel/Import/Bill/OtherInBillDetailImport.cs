/*
 * Imports other-in and other-out bill detail rows from Excel in two phases.
 * PreCheckAndDataTableToBillList validates a DataTable, turns error-free rows into
 * OtherInBillDetailModel objects and caches them and the error results under keys from configInfo.
 * ImportBill reads both back, so it depends on the pre-check having run with the same keys. Each
 * cached row goes through custom header handling, BodyProcess, a serial duplicate check, an
 * auxiliary-unit query and building the unit conversion text. Passing rows go to details and
 * failures to resultData. Other-out rows also get a default price of 0 and a recomputed total.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Core.Import.Model.Buy;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 其他入库单 商品明细表导入
    /// </summary>
    [IocServiceNamed("OtherInBillDetailImport")]
    public class OtherInBillDetailImport : Bill, IBill, ITransientDependency
    {
        /// <summary>
        /// Shared cache manager. ImportBill replaces its own fields with the lists this cache holds
        /// from the pre-check.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// 需要保存到缓存的单据明细数据
        /// </summary>
        private List<OtherInBillDetailModel> _importBillList = null;
        /// <summary>
        /// 单据结果集
        /// </summary>
        List<ResultData> resultData { get; set; } = new List<ResultData>();
        /// <summary>
        /// 实际返回的单据明细数据
        /// </summary>
        List<Object> details = new List<Object>();

        /// <summary>
        /// Set up by the constructor. It provides cache keys, bill type, head warehouse and rate
        /// for both phases.
        /// </summary>
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        ICreateMapper mapper { get; set; }
        PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// 明细单数据集和
        /// </summary>
        /// <returns></returns>
        public List<Object> GetBillList()
        {
            return details;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="param"></param>
        public OtherInBillDetailImport(ImportPageParams param)
        {
            // AutoMapper copies the page parameters onto ConfigInfo. The lines after it fill the
            // values the mapping does not cover.
            this.mapper = Manger.Resolve<ICreateMapper>();
            this.configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;

            configInfo.PriceSelect = (PriceSelect)param.PriceMode;

            // Each flag is true only when the parameter equals 1; any other value gives false.
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;

            // Resolved from the dependency container when the instance is built.
            ptypeAsBillApp = Manger.Resolve<PTypeAsBillAppService>();
        }

        #region 验证导入数据
        /// <summary>
        /// 验证datatable 数据正确性，并返回符合数据列格式的list集合
        /// </summary>
        /// <param name="excelData">需要验证的数据</param>
        /// <param name="columns">excel配置文件映射字段</param>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            // A new list per call keeps earlier pre-check models out of this run.
            _importBillList = new List<OtherInBillDetailModel>();
            //处理初步检查结果，将错误的Excel行举例存放到resultData
            DataPreCheck(excelData, columns);

            // DataPreCheck marks bad rows in the ErrMsg column. Clean rows become models; the
            // others become results with ReturnID -1, where RowId must be a boxed int.
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow row = excelData.Rows[i];
                //没有错误只加入导入集合中
                if (string.IsNullOrEmpty(row["ErrMsg"].ToString()))
                {
                    OtherInBillDetailModel otherInBillDetailModel = CommonModules.EntityHelper.DataAssembly.DataRowConvertEntity<OtherInBillDetailModel>(row);

                    _importBillList.Add(otherInBillDetailModel);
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
        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }
        #endregion

        #region 导入其他入库单/其他出库单单据
        /// <summary>
        /// 导入其他入库单
        /// </summary>
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<List<OtherInBillDetailModel>>(configInfo.ModelKeyId);
            // Import errors are appended to the cached list, so pre-check (-1) and import (-2)
            // failures share it.
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            List<string> serialList = new List<string>();
            // Assigning the new context to base._dbContext lets BodyProcess and its processors use
            // it until the using block disposes it.
            using (IDbContext _dbContextTemp = base._dbContext = DbContextFacotry.Create())
            {
                for (int i = 0; i < _importBillList.Count; i++)
                {
                    OtherInBillDetailModel modelTemp = _importBillList[i];
                    string BillTypeStr = "0";
                    // Only the other-in Excel type gives other-in with code "148". Every other
                    // type is treated as other-out with "149", and the string is passed to
                    // CustomDataDeal as-is.
                    if (configInfo.billtype == ExcelType.OTHERINBILLL_VCHTYPE)
                    {
                        modelTemp.BillType = BillType.OTHERINBILLL_VCHTYPE;
                        BillTypeStr = "148";
                    }
                    else
                    {
                        modelTemp.BillType = BillType.OTHEROUTBILL_VCHTYPE;
                        BillTypeStr = "149";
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
                        // Serials are split on 'я'. serialList is shared by all rows of this
                        // import, so serialRepeatCheck can see serials from earlier rows.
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
                    // Auxiliary units for the product are loaded through a parameterized PID and
                    // ordered by UnitRate ascending.
                    modelTemp.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameter).ToList();
                   // Builds text such as "1box=12.5pcs" from MUnit, MUnitRate and Unit. The
                   // "0.########" format drops trailing zeros, so a rate of 12.5000 prints as
                   // 12.5.
                   modelTemp.ConverSionreLationShip= $"1{modelTemp.MUnit}={Convert.ToDecimal(modelTemp.MUnitRate).ToString("0.########")}{modelTemp.Unit}";

                    //如果是其他出库单且没有填写单价，则默认为0
                    //需同时处理赠品的总金额计算的情况，默认为0*数量
                    if (modelTemp.BillType == BillType.OTHEROUTBILL_VCHTYPE)
                    {
                        if (modelTemp.Price == null)
                            modelTemp.Price = 0;
                        modelTemp.Total = modelTemp.Price * modelTemp.Qty;
                    }
                    // Only rows that passed every step reach details.
                    details.Add(modelTemp);

                }
            }
        }


        /// <summary>
        /// 导入其他入库单明细--表身处理
        /// </summary>
        /// <typeparam name="U">明细实体</typeparam>
        /// <param name="detail">明细</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        private string BodyProcess<U>(U detail, BillType billtype) where U : TelriDor.Web.Core.NumericCalculator.GridRowDataEntity
        {
            // Runs a fixed chain: employee discount, product info, validity date, warehouse,
            // cargo, quantity handling and price calculation. The first non-empty message is
            // returned; an empty string means success.
            string returnMessage = String.Empty;

            //处理业务员处理
            var _employeeProcess = new EmployeeProcess(_dbContext, this.configInfo);
            returnMessage = _employeeProcess.CheckBuyOrSaleMinDiscount(detail);
            if (!string.IsNullOrEmpty(returnMessage))
            {
                return returnMessage;
            }

            //获取产品信息
            var newPtypeProcess = new NewPtypeProcess(_dbContext, configInfo);
            Result ProductinfoResult = newPtypeProcess.PtypeInfo(detail);
            // A null result or an empty errorMsg both count as success.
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
            //处理仓库
            string KTypeInfo = detail.GetStringValue("KTypeInfo");
            // When multi-warehouse mode is on and the row names a warehouse, KtypeProcess resolves
            // it. When the mode is off, or KID is 0 or below, the header warehouse is used. A
            // positive KID already set in multi-warehouse mode is kept.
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

            //处理数量检查，因为excelimport依赖与BillModel，所以无法新建部分处理类，故包含在NewPtypeProcess中
            newPtypeProcess.GoodsNumDetail(detail);


            //处理计算公式 
            var calculationProcess = new CalculationProcess(_dbContext, configInfo);
            // The rate is copied before calculation. Gift rows ("赠品") use the gift calculation
            // without an error check.
            detail.Rate = configInfo.Rate;
            bool isGift = detail.GetStringValue("State") == "赠品";
            if (isGift)
            {
                calculationProcess.Gift_CalculationDetailCurrency(detail);
            }
            else
            {
                // For other-out rows, PriceInfo is set from Price, or 0 when Price is null, before
                // CalculaDetailProcess runs.
                if (configInfo.billtype == ExcelType.OTHEROUTBILL_VCHTYPE)
                {
                    decimal price = detail.GetDecimalValue("Price") ?? 0;//如果没有赋值的话，默认为0
                    detail.SetPropertyValue("PriceInfo", price);
                }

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
            // After ImportBill this holds both the cached pre-check errors and the import errors.
            return resultData;
        }

        /// <summary>
        /// The IBill overload taking XMLConfig delegates to the base class. It is separate from the
        /// public column-list overload.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
    }
}
