/*
 * Turns a packing (装箱) spreadsheet into outbound and inbound detail rows for the packing bill
 * type. PreCheckAndDataTableToBillList runs the base pre-check and fills blank direction cells
 * from the row above. It converts each error-free row into one of two lists and stores them, with
 * the row errors, in the shared import cache. ImportBill reads both back by the same configInfo
 * keys, so it must follow the pre-check; it validates each row, queries its auxiliary units and
 * collects passing rows in details. Failures become ResultData entries, with ReturnID -1 from the
 * pre-check and -2 from the import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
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
using TelriDor.Web.Core.Import.Model.Packet;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    #region 装箱
    [IocServiceNamedAttribute("PacketDetailImport")]
    public class PacketDetailImport : Bill, IBill, ITransientDependency
    {
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// Holds the outbound and inbound lists; the pre-check builds it fresh and ImportBill
        /// replaces it from the cache at its start.
        /// </summary>
        private PacketDetailModel _importBillList;
        /// <summary>
        /// Returns the details list itself rather than a copy, so it reflects every row ImportBill
        /// has accepted so far, with outbound rows before inbound rows.
        /// </summary>
        public List<object> GetBillList()
        {
            return details;
        }

        /// <summary>
        /// Singleton cache that both import steps use to hand data to each other, keyed by
        /// configInfo.ModelKeyId and configInfo.ResultKeyId.
        /// </summary>
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Collects per-row failures: pre-check errors with ReturnID -1, then, after ImportBill
        /// reloads it from the cache, import errors with ReturnID -2.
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
        public PacketDetailImport(ImportPageParams param)
        {
            // The mapper copies matching fields from the page parameters first; the lines after it
            // override or add the values that need casting or fixed defaults.
            mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail =true;
            configInfo.BaseInfoKey=(BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            // Only the value 1 turns these options on; 0 or any other number leaves them false.
            configInfo.Bybtypemulticode= param.ByBtypeMulticode==1 ? true : false;
            configInfo.Bybtypeentrycode= param.ByBtypeEntrycode==1 ? true : false;
            // These three settings are fixed for packing imports rather than taken from the page:
            // service checking on, base quantity type 0 and discount 1.
            configInfo.ischeckservice = true;
            configInfo.BaseqtyType = 0;
            configInfo.Discount = 1;
        }
        #region 导入前检查
        /// <summary>
        /// 表头进行相应的处理
        /// </summary>
        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            #region 数据预处理
            // Starting from an empty model on every call keeps rows from an earlier pre-check out
            // of this one.
            _importBillList = new PacketDetailModel();
            // After the base pre-check, the loop reads the InOrOut, ErrMsg and RowId columns of
            // each excelData row.
            DataPreCheck(excelData, columns);
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                DataRow temData = excelData.Rows[i];

                // A blank direction cell inherits the value of the row above, so one direction
                // covers the rows beneath it. For example, rows "出库", "" and "" all become
                // outbound, because each row is updated in place before the next one reads it. The
                // first row has no predecessor and stays blank.
                if (string.IsNullOrEmpty(temData["InOrOut"].ToString()) && i > 0)
                {
                    temData["InOrOut"] = excelData.Rows[i - 1]["InOrOut"];
                }

                #region 加载数据
                // Only rows without a pre-check error are converted. A row whose direction is
                // neither "出库" nor "入库" is added to neither list and gets no result entry.
                if (string.IsNullOrEmpty(temData["ErrMsg"].ToString()))
                {

                    // Each row is converted to both model types, and the direction test below
                    // decides which one is kept.
                    PacketOutDetailModel OutModel = DataAssembly.DataRowConvertEntity<PacketOutDetailModel>(temData);//转为实体
                    PacketInDetailModel InModel = DataAssembly.DataRowConvertEntity<PacketInDetailModel>(temData);//转为实体
                    if (temData["InOrOut"].ToString() == "出库")
                    {
                        _importBillList.PacketOutDetailList.Add(OutModel);
                    }
                    else if (temData["InOrOut"].ToString() == "入库")
                    {
                        _importBillList.PacketInDetailList.Add(InModel);
                    }

                }
                else
                {
                    // The RowId cell is cast directly to Int32, so for errored rows that column
                    // must hold an int.
                    ResultData result = new ResultData()
                    {
                        RowID = (Int32)temData["RowId"],
                        ReturnID = -1,
                        ErrMsg = temData["ErrMsg"].ToString()
                    };

                    resultData.Add(result);
                }
                #endregion
            }

            // ImportBill later reads these two cache entries, not this instance's fields.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
            #endregion
        }

        #endregion
       
        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }


        #region 导入数据进入单据后的自动审核等相关操作
        public void ImportBill()
        {
            // Overwrites this instance's fields with the cached state, so the outcome depends only
            // on what the pre-check stored under these keys.
            _importBillList = import_manger.getCacheValue<PacketDetailModel>(configInfo.ModelKeyId);

            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);

            // Separate serial lists for each direction, so outbound serials are checked only
            // against outbound rows and inbound serials only against inbound rows; both start
            // empty on each call.
            List<string> outComLoadSerial = new List<string>();
            List<string> inComLoadSerial = new List<string>();

            // Every query and Process helper in this method and in BodyProcess uses _dbContext,
            // which is valid only inside this using block.
            using (var dbContext = _dbContext = DbContextFacotry.Create())
            {
                for (var i = 0; i < _importBillList.PacketOutDetailList.Count; i++)
                {
                    PacketOutDetailModel temDetail = _importBillList.PacketOutDetailList[i];
                    // Each row gets the packing bill type before validation; BodyProcess uses it
                    // to look up the multi-stock setting.
                    temDetail.BillType = BillType.PACKET_VCHTYPE;

                    var btypeknowledgetype = "156";
                    // The code passed to CustomDataDeal depends on direction: "156" for outbound
                    // rows and "226" for inbound rows.
                    IExcelUserDefineDetailsAgreeOn temWhere = CustomDataDeal(temDetail, configInfo, btypeknowledgetype);

                    // Checks run in the order custom fields, BodyProcess, serials, and the first
                    // failure wins. A failing row is recorded with ReturnID -2 and skipped, so it
                    // never gets auxiliary units or reaches details.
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

                    // A null Serial skips the check; otherwise the text is split on the 'я'
                    // character and the parts are checked against the outbound list.
                    if (temDetail.Serial != null)
                    {
                        var list = temDetail.Serial.Split('я').ToList();
                        error = serialRepeatCheck(outComLoadSerial, list);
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

                    // Attaches the product's auxiliary units, joined to their unit names and
                    // ordered by ascending UnitRate.
                    temDetail.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    details.Add(temDetail);
                }

                for (var i = 0; i < _importBillList.PacketInDetailList.Count; i++)
                {
                    PacketInDetailModel temDetail = _importBillList.PacketInDetailList[i];
                    temDetail.BillType = BillType.PACKET_VCHTYPE;

                    var btypeknowledgetype = "226";
                    IExcelUserDefineDetailsAgreeOn temWhere = CustomDataDeal(temDetail, configInfo, btypeknowledgetype);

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

                    // Inbound rows also need a non-negative Price, checked before BodyProcess: 0
                    // passes and -0.5 gives the cost-price error.
                    if (temDetail.Price < 0)
                    {
                        temDetail.ErrMsg = "基本单位成本价只能填写大于等于0的数字";

                        ResultData result = new ResultData()
                        {
                            RowID = temDetail.RowId,
                            ReturnID = -2,
                            ErrMsg = temDetail.ErrMsg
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
                        // Same split on 'я' as for outbound rows, but checked against the inbound
                        // list.
                        var list = temDetail.Serial.Split('я').ToList();
                        error = serialRepeatCheck(inComLoadSerial, list);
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

                    temDetail.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", param).ToList();

                    details.Add(temDetail);
                }
            }
        }
        /// <summary>
        /// Validates and completes one detail row in a fixed order and returns the first error
        /// message, or an empty string when every step passes.
        /// </summary>
        private string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            var error = string.Empty;


            NewPtypeProcess newptypeProcess = new NewPtypeProcess(_dbContext,configInfo);
            Result PtypeResult = newptypeProcess.PtypeInfo(detail);
            // A null result from PtypeInfo counts as success.
            if (PtypeResult != null && !string.IsNullOrEmpty(PtypeResult.errorMsg))
                return PtypeResult.errorMsg;

           
            DateProcess dateProcess = new DateProcess(_dbContext,configInfo);
            error = dateProcess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(error))
                return error;
            
            var ktype = detail.GetStringValue("KTypeInfo");

            var MulStock = MulStockSetting.GetIsMulStock(billtype);

            // When no warehouse is set, it comes from the row's own KTypeInfo text only if the
            // bill type allows multiple warehouses and the text is non-empty. Otherwise the header
            // warehouse id and name from configInfo are copied in.
            if (detail.GetIntValue("KID") == 0 || detail.GetIntValue("KID") == null)
            {
                if (MulStock && !string.IsNullOrEmpty(ktype))
                {
                    KtypeProcess ktypeProcess = new KtypeProcess(_dbContext, configInfo);
                    error = ktypeProcess.Process(detail, StockType.Detail);
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                else
                {
                    detail.SetPropertyValue("KID", configInfo.HeadKid);
                    detail.SetPropertyValue("KFullName", configInfo.HeadKFullName);
                }
            }


            // KID must be settled here because it chooses the cargo step below: 0 sets CargoID to
            // 0, and any other value runs CargoDetailProcess for that warehouse.
            var kid = detail.GetIntValue("KID").Value;

            if (kid == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                CargoDetailProcess cargoDetailProcess = new CargoDetailProcess(_dbContext,configInfo);
                error = cargoDetailProcess.Process(kid, detail);
                if (!string.IsNullOrEmpty(error))
                    return error;
            }

            CalculationProcess calProcess = new CalculationProcess(_dbContext, configInfo);

            // The configured Rate is assigned before either calculation runs.
            detail.Rate =configInfo.Rate;
            // Rows whose State is "赠品" use the gift calculation, whose outcome is not checked; all
            // other rows go through CalculaDetailProcess and can fail here.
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


            // Only outbound rows get GoodsNumDetail; inbound rows skip it.
            if (detail is PacketOutDetailModel)
            {
                newptypeProcess.GoodsNumDetail(detail);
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
        /// This explicit IBill overload takes an XMLConfig and forwards to the base implementation.
        /// The public overload above, which takes Column definitions, is the one that fills the
        /// cache.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }

    }
    #endregion
}
