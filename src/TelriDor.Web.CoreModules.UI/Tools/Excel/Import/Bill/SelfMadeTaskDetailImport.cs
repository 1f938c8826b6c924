/*
 * Imports self-made task report rows from an Excel sheet in two calls that must run in this order.
 * PreCheckAndDataTableToBillList may first fill blank product cells by copying the row above. It
 * then runs the pre-check and groups consecutive rows into products, linking material and
 * procedure rows to them by RelativeProductRowID. It caches the model and the row errors under
 * keys held in configInfo. ImportBill reads those caches back, checks and resolves every row
 * against the database, and adds BOM materials or procedures when configured; it also drops a
 * whole group when one of its materials or procedures fails. Accepted rows end up in details for
 * GetBillList, and errors in resultData for GetResultList.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.Import.Model.SelfMade;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 自制报工(明细)导入
    /// </summary>
    [IocServiceNamed("SelfMadeTaskDetailImport")]
    public class SelfMadeTaskDetailImport : Bill, IBill, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
		/// 导入订单列表集合
		/// </summary>
		private SelfMadeTaskDetailModel _importBillList;

        /// <summary>
        /// Looks up BOM materials and procedures for a product; it is created in the constructor
        /// and used only by GetBomToMaterial and GetBomToProcedure.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Resolved from the container in the constructor; it maps the page parameters into
        /// configInfo and the BOM search results onto detail models.
        /// </summary>
        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Returns the rows ImportBill accepted; the list stays empty until ImportBill has run.
        /// </summary>
        public List<object> GetBillList()
        {
            return details;
        }
        /// <summary>
        /// Excel管理单例
        /// </summary>
        private ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// 结果集
        /// </summary>
        private List<ResultData> resultData { get; set; } = new List<ResultData>();

        /// <summary>
        /// Flat output of ImportBill: each accepted product is followed by its own materials and
        /// then its procedures, so a reader finds a product's children in the entries after it.
        /// </summary>
        private List<object> details = new List<object>();
        /// <summary>
        /// 配置
        /// </summary>
        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        /// <summary>
        /// 构造
        /// </summary>
        public SelfMadeTaskDetailImport(ProduceImportPageParams param)
        {
            // The mapper must be resolved first because the next line uses it to build configInfo.
            mapper = Manger.Resolve<ICreateMapper>();
            // Copies matching parameter fields into a new ConfigInfo; the lines below then set the
            // fields that need a cast or a conversion from an integer switch.
            configInfo = mapper.Map<ConfigInfo>(param);
            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (PriceSelect)param.PriceMode;
            // The page sends these switches as integers and only the value 1 turns one on, so 0, 2
            // or any other number leaves it off.
            configInfo.IsMaterialBomImport = param.IsMaterialBomImport == 1 ? true : false;
            configInfo.ifGetLastMatr = param.ifGetLastMatr;
            configInfo.IsProcedureBomImport = param.IsProcedureBomImport == 1 ? true : false;
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            configInfo.ischeckservice = true;
            configInfo.BaseqtyType = 0;//自制报工星号不展示
            billUISearchUtils = new BillUISearchUtil();
        }


        /// <summary>
        /// 数据校验 Excel数据转为业务单据
        /// </summary>
        /// <param name="excelData">Excel原始数据表</param>
        /// <param name="Config">Excel对应配置</param>
        public void PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig Config, bool IsMaterial, bool IsProcedure)
        {
            // A new model is built on each call, so a second call discards the groups built by the
            // first; resultData is not reset here.
            _importBillList = new SelfMadeTaskDetailModel();
            // CopyDataTable edits the table it receives and returns that same table, so t_copy and
            // excelData refer to one table on either branch, and rows read from excelData below
            // include the copied values.
            DataTable t_copy = excelData;
            /*伪装excelxml数据给预校验*/
            if (IsMaterial || IsProcedure)
            {
                //添加伪装数据
                t_copy = CopyDataTable(excelData, Config.TableColumn);
            }
            // The pre-check gets the product, material and procedure columns together; Union drops
            // entries repeated across the three lists.
            var columns = Config.TableColumn.Union(Config.TableColumn1).Union(Config.TableColumn2).ToList();

            //数据预校验
            SelfDataPreCheck(t_copy, columns);

            //解析数据
            int index = 0;

            // Rows are read in sheet order, and the order matters: each material or procedure row
            // is attached to the product added most recently.
            for (int i = 0; i < t_copy.Rows.Count; i++)
            {
                DataRow row = excelData.Rows[i];

                #region 事务 :将合法数据转为业务单据
                // The loop treats a row with an empty ErrMsg after the pre-check as valid; any
                // other row only adds an entry to resultData.
                if (string.IsNullOrEmpty(row["ErrMsg"].ToString()))
                {
                    var isAdd = false;
                    //主数据
                    var productDetail = row.DataRowConvertEntity<SelfMadeTaskProductDetailModel>();


                    var prolist = _importBillList.SelfMadeTaskProductDetailList;

                    // A row starts a new product only when its product fields differ from the last
                    // product added, and index then goes up by one. Example: rows with products A,
                    // A, B get RelativeProductRowID 0, 0, 1, while A, B, A get 0, 1, 2, because
                    // the row is compared with the last product only and not with earlier ones.
                    if (prolist.Count > 0)
                    {
                        if (!ExcelDataConvert.ImportModelEqualModel(productDetail, prolist[prolist.Count - 1]))
                        {
                            isAdd = true;
                            index++;
                        }
                    }

                    // The first valid row always creates a product with index 0; a repeated
                    // product row adds nothing here but can still add its material or procedure
                    // below.
                    if (prolist.Count == 0 || isAdd)
                    {
                        productDetail.RelativeProductRowID = index;
                        prolist.Add(productDetail);
                    }

                    //物料明细
                    if (IsMaterial && !string.IsNullOrEmpty(row["WPtypeInfo"].ToString()))
                    {
                        // A material is taken only when material import is on and WPtypeInfo has
                        // text; it links to the current product through index.
                        var materialDetail = row.DataRowConvertEntity<SelfMadeTaskMaterialDetailModel>();
                        materialDetail.RelativeProductRowID = index;
                        _importBillList.SelfMadeTaskMaterialDetailList.Add(materialDetail);
                    }

                    //工序明细
                    if (UserConfigSetting.allowprocessfunction && IsProcedure && !string.IsNullOrEmpty(row["ProcedureInfo"].ToString()))
                    {
                        // Procedure rows also need the global process feature switched on; when it
                        // is off, their columns are ignored even if filled.
                        var procedureDetail = row.DataRowConvertEntity<SelfMadeTaskProcedureDetailModel>();
                        procedureDetail.RelativeProductRowID = index;
                        _importBillList.SelfMadeTaskProcedureDetailList.Add(procedureDetail);
                    }
                }
                #endregion
                #region 事务 :将错误数据转为错误数据
                else
                {
                    // Pre-check failures are reported with ReturnID -1, while failures found later
                    // in ImportBill use -2.
                    var result = new ResultData()
                    {
                        RowID = (int)row["RowId"],
                        ReturnID = -1,
                        ErrMsg = row["ErrMsg"].ToString()
                    };
                    resultData.Add(result);
                }
                #endregion
            }

            //临时缓存数据
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            // ImportBill reads both values back from these keys, so this method has to run before
            // it with the same configInfo.
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        /// <summary>
        /// 导入/保存 单据
        /// </summary>
        public void ImportBill()
        {
            // Reloads what PreCheckAndDataTableToBillList cached; resultData is replaced by the
            // cached list, so pre-check errors come before ImportBill errors in GetResultList.
            _importBillList = import_manger.getCacheValue<SelfMadeTaskDetailModel>(configInfo.ModelKeyId);
            resultData = import_manger.getCacheValue<List<ResultData>>(configInfo.ResultKeyId);
            // The base-class context is assigned before the using block because BodyProcess, the
            // other Body*Process helpers and the BOM lookups all read this._dbContext. The block
            // disposes it at its end, so those calls only work inside the block.
            _dbContext = DbContextFacotry.Create();
            using (IDbContext db = _dbContext)
            {

                // These lists hold the accepted rows of each kind. failKey collects the
                // RelativeProductRowID of any group in which a material or procedure row failed,
                // and the final loop drops such groups.
                var productSuccess = new List<SelfMadeTaskProductDetailModel>();
                var materialSuccess = new List<SelfMadeTaskMaterialDetailModel>();
                var procedureSuccess = new List<SelfMadeTaskProcedureDetailModel>();
                var failKey = new List<int>();

                //1. 明细（产成品）主表各种取数
                for (int i = 0; i < _importBillList.SelfMadeTaskProductDetailList.Count; i++)
                {
                    // Products are validated first because materials and procedures look up their
                    // parent in productSuccess.
                    var bill = _importBillList.SelfMadeTaskProductDetailList[i];

                    bill.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;

                    // The code string and prefix given to CustomDataDeal differ for each row kind;
                    // when it fails, the row is reported and BodyProcess is skipped.
                    var businessCheck = CustomDataDeal(bill, configInfo, "466");
                    if (!string.IsNullOrEmpty(businessCheck.ErrMsg))
                    {
                        var result = new ResultData()
                        {
                            RowID = businessCheck.RowId,
                            ReturnID = -2,
                            ErrMsg = businessCheck.ErrMsg
                        };
                        resultData.Add(result);
                        continue;
                    }

                    //1. 体数据赋值
                    string errmsg = BodyProcess(bill, bill.BillType);
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        bill.ErrMsg = errmsg;
                    }

                    //2. 数据检查
                    if (!string.IsNullOrEmpty(bill.ErrMsg))
                    {
                        var result = new ResultData()
                        {
                            RowID = bill.RowId,
                            ReturnID = -2,
                            ErrMsg = bill.ErrMsg
                        };
                        resultData.Add(result);
                    }
                    else
                    {
                        //返回给前端信息
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@PID", bill.PID);
                        // Attaches the product's auxiliary units for the front end, smallest
                        // UnitRate first; the PID is bound as a parameter instead of being pasted
                        // into the SQL.
                        bill.CustomAssistantUnits = db.Query<Assistant>($@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameters).ToList();

                        
                        // With BOM material import on, materials come from the product's BOM
                        // scaled by its Qty, and the sheet's material rows are not processed
                        // later.
                        if (configInfo.IsMaterialBomImport)
                        {
                            materialSuccess.AddRange(
                                GetBomToMaterial(
                                    _dbContext,
                                    bill.PID,
                                    bill.RelativeProductRowID,
                                    bill.Qty,
                                    bill.UserCode,
                                    bill.FullName,
                                    bill.ProcedureType
                                    )
                                );
                        }

                        // BOM procedures also need the global process feature. The first procedure
                        // returned passes its flow type and flow onto the product, so the final
                        // assembly filters procedures by the BOM's ProcedureType.
                        if (configInfo.IsProcedureBomImport && UserConfigSetting.allowprocessfunction)
                        {
                            var temp = GetBomToProcedure(
                                                    _dbContext,
                                                    bill.PID,
                                                    bill.RelativeProductRowID,
                                                    bill.Qty,
                                                    bill.UserCode,
                                                    bill.FullName
                                                    );
                            if (temp.Count > 0 && temp.Count > 0)
                            {
                                bill.ProcedureType = temp[0].ProcedureType;
                                bill.ProcedureFlowUsercode = temp[0].ProcedureFlowUsercode;
                                bill.ProcedureFlowID = temp[0].ProcedureFlowID;
                            }

                            procedureSuccess.AddRange(temp);
                        }

                        // Only products that pass every check enter productSuccess; a rejected
                        // product leaves its materials and procedures without a parent.
                        productSuccess.Add(bill);
                    }
                }

                //物料
                if (!configInfo.IsMaterialBomImport)
                {
                    // Sheet materials are processed only when BOM material import is off.
                    for (int i = 0; i < _importBillList.SelfMadeTaskMaterialDetailList.Count; i++)
                    {
                        var bill = _importBillList.SelfMadeTaskMaterialDetailList[i];

                        var parentProduct = productSuccess.Where(s => s.RelativeProductRowID == bill.RelativeProductRowID).FirstOrDefault();

                        // A material whose product failed is reported with a generic message. Its
                        // key also goes into failKey, but that product is not in productSuccess,
                        // so the key has no further effect for it.
                        if (parentProduct == null)
                        {
                            failKey.Add(bill.RelativeProductRowID);
                            var result = new ResultData()
                            {
                                RowID = bill.RowId,
                                ReturnID = -2,
                                ErrMsg = "导入验证失败!"
                            };
                            resultData.Add(result);
                            continue;
                        }

                        bill.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;

                        var businessCheck = CustomDataDeal(bill, configInfo, "479",Prefix: "w");
                        if (!string.IsNullOrEmpty(businessCheck.ErrMsg))
                        {
                            failKey.Add(bill.RelativeProductRowID);
                            var result = new ResultData()
                            {
                                RowID = businessCheck.RowId,
                                ReturnID = -2,
                                ErrMsg = businessCheck.ErrMsg
                            };
                            resultData.Add(result);
                            continue;
                        }

                        parentProduct = productSuccess.Where(s => s.RelativeProductRowID == bill.RelativeProductRowID).FirstOrDefault();

                        if (parentProduct != null)
                        {
                            //1. 体数据赋值
                            string errmsg = BodyMaterialProcess(bill, parentProduct.PID, parentProduct.MQty, parentProduct.SelfMadeType,
                                bill.BillType);
                            if (!string.IsNullOrEmpty(errmsg))
                            {
                                failKey.Add(bill.RelativeProductRowID);
                                bill.ErrMsg = errmsg;
                                var result = new ResultData()
                                {
                                    RowID = bill.RowId,
                                    ReturnID = -2,
                                    ErrMsg = bill.ErrMsg
                                };
                                resultData.Add(result);
                                continue;
                            }
                            // With SelfMadeType 1, which BodyProcess sets when the production type
                            // is empty or 正常, a material may not be the same goods as its product.
                            if (bill.PID == parentProduct.PID && parentProduct.SelfMadeType == 1)
                            {
                                failKey.Add(bill.RelativeProductRowID);
                                bill.ErrMsg = "物料" + bill.FullName + "已作为产成品，系统不允许产成品和物料相同！";
                                var result = new ResultData()
                                {
                                    RowID = bill.RowId,
                                    ReturnID = -2,
                                    ErrMsg = bill.ErrMsg
                                };
                                resultData.Add(result);
                                continue;
                            }

                            // With ProcedureType 1, which BodyProcess sets when the flow is empty
                            // or 无工序流程, a material may not carry a procedure.
                            if (parentProduct.ProcedureType == 1 && bill.ProcedureID > 0)
                            {
                                failKey.Add(bill.RelativeProductRowID);
                                bill.ErrMsg = "物料" + bill.FullName + "存在加工工序，“工序流程管理”请录入：严格工序流程 或者 非严格工序流程！";
                                var result = new ResultData()
                                {
                                    RowID = bill.RowId,
                                    ReturnID = -2,
                                    ErrMsg = bill.ErrMsg
                                };
                                resultData.Add(result);
                                continue;
                            }

                            //单据返回给前端
                            bill.pusercode = parentProduct.UserCode;
                            bill.pfullname = parentProduct.FullName;
                        }


                        // WRemarks is the sheet's material remark column; the source label marks
                        // the row as taken from the Excel file rather than from a BOM.
                        bill.Remarks = bill.WRemarks;
                        bill.MaterialSource = "excel导入";
                        //返回给前端信息
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@PID", bill.PID);
                        bill.CustomAssistantUnits = db.Query<Assistant>($@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameters).ToList();

                        materialSuccess.Add(bill);
                    }
                }




                //工序
                if (!configInfo.IsProcedureBomImport)
                {
                    // Sheet procedures are processed only when BOM procedure import is off.
                    for (int i = 0; i < _importBillList.SelfMadeTaskProcedureDetailList.Count; i++)
                    {
                        var bill = _importBillList.SelfMadeTaskProcedureDetailList[i];
                        var parentProduct = productSuccess.Where(s => s.RelativeProductRowID == bill.RelativeProductRowID).FirstOrDefault();

                        // A procedure without an accepted parent is not rejected here and still
                        // goes through validation, but the final loop only walks productSuccess,
                        // so it never reaches details.
                        if (parentProduct != null)
                        {
                            // A product with ProcedureType 1 may not have procedure rows, so its
                            // whole group fails.
                            if (parentProduct.ProcedureType == 1)
                            {
                                failKey.Add(bill.RelativeProductRowID);
                                bill.ErrMsg = "工序明细表存在加工工序，“工序流程管理”请录入：严格工序流程 或者 非严格工序流程！";
                                var result = new ResultData()
                                {
                                    RowID = bill.RowId,
                                    ReturnID = -2,
                                    ErrMsg = bill.ErrMsg
                                };
                                resultData.Add(result);
                                continue;
                            }
                            // The procedure takes its product's PID, code and name, and the
                            // product's MQty as its ProductQty.
                            bill.PID = parentProduct.PID;
                            bill.pusercode = parentProduct.UserCode;
                            bill.pfullname = parentProduct.FullName;
                            bill.ProductQty = parentProduct.MQty;
                        }


                        bill.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;

                        var businessCheck = CustomDataDeal(bill, configInfo, "4791",Prefix: "g");
                        if (!string.IsNullOrEmpty(businessCheck.ErrMsg))
                        {
                            failKey.Add(bill.RelativeProductRowID);
                            var result = new ResultData()
                            {
                                RowID = businessCheck.RowId,
                                ReturnID = -2,
                                ErrMsg = businessCheck.ErrMsg
                            };
                            resultData.Add(result);
                            continue;
                        }
                        //2. 体数据赋值
                        string errmsg = BodyProcedureProcess(bill, bill.BillType);
                        if (!string.IsNullOrEmpty(errmsg))
                        {
                            failKey.Add(bill.RelativeProductRowID);
                            bill.ErrMsg = errmsg;
                            var result = new ResultData()
                            {
                                RowID = bill.RowId,
                                ReturnID = -2,
                                ErrMsg = bill.ErrMsg
                            };
                            resultData.Add(result);
                        }
                        else
                        {
                            //赋值
                            bill.Remarks = bill.GRemarks;
                            bill.ProcedureSource = "excel导入";
                            procedureSuccess.Add(bill);
                        }
                    }
                }



                // Assembles the output, collecting each product's accepted materials and
                // procedures by RelativeProductRowID.
                foreach (var item in productSuccess)
                {
                    var sliceMaterial = materialSuccess.Where(s => s.RelativeProductRowID == item.RelativeProductRowID).ToList();
                    var sliceProcedure = procedureSuccess.Where(s => s.RelativeProductRowID == item.RelativeProductRowID).ToList();

                    // If any material or procedure in the group failed, the product and its
                    // accepted siblings are dropped, and each sibling row gets its own error entry
                    // while the product row gets none. Procedures are left out of this report when
                    // BOM procedure import is on.
                    if (failKey.Contains(item.RelativeProductRowID))
                    {
                        var reIds = sliceMaterial.Select(S => S.RowId).ToList();
                        if (!configInfo.IsProcedureBomImport)
                        {
                            reIds = reIds.Union(sliceProcedure.Select(S => S.RowId)).ToList();
                        }
                        foreach (var gr in reIds)
                        {
                            var result = new ResultData()
                            {
                                RowID = gr,
                                ReturnID = -2,
                                ErrMsg = "导入验证失败！"
                            };
                            resultData.Add(result);
                        }
                        continue;
                    }


                    // If a material has the same PID as its product and the product is not
                    // SelfMadeType 1, the product's IsAppendMaterial is set to false.
                    if (sliceMaterial.Any(s => s.PID == item.PID) && item.SelfMadeType != 1)
                    {
                        item.IsAppendMaterial = false;
                    }

                    // The product goes first, then its materials; its procedures follow only when
                    // ProcedureType is not 1.
                    details.Add(item);
                    if (sliceMaterial.Count > 0)
                    {
                        details.AddRange(sliceMaterial);
                    }
                    if (item.ProcedureType != 1)
                    {
                        details.AddRange(sliceProcedure);
                    }
                }
            }
        }

        /// <summary>
        /// 体数据处理
        /// </summary>
        /// <param name="detail">体数据</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        private string BodyProcess<U>(U detail, BillType billtype)
            where U : GridRowDataEntity
        {
            // Runs the checks in a fixed order and returns the first error message, or an empty
            // string when the row passes; resolved values are written back onto detail by property
            // name.
            string errmsg = string.Empty;
            #region 产成品
            //产品型号
            if (!string.IsNullOrEmpty(detail.GetStringValue("WTypeInfo")))
            {
                // The workshop is resolved only when WTypeInfo has text.
                errmsg = new WorkshopDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }

            //产成品
            var productProcess = new ProductPtypeProcess(this._dbContext, configInfo);
            // A null result from PtypeInfo counts as a pass.
            var r = productProcess.PtypeInfo(detail);
            if (r != null && !string.IsNullOrEmpty(r.errorMsg))
            {
                return r.errorMsg;
            }

            var selfMadeTypeInfo = detail.GetStringValue("SelfMadeTypeInfo");
            int selfMadeType = 0;
            // Maps the text to a code: empty or 正常 gives 1, 返工 gives 2 and 工序加工 gives 3, and any
            // other text is rejected, so an empty cell counts as 正常.
            if (string.IsNullOrEmpty(selfMadeTypeInfo) || selfMadeTypeInfo == "正常")
            {
                selfMadeType = 1;
            }
            else if (selfMadeTypeInfo == "返工")
            {
                selfMadeType = 2;
            }
            else if (selfMadeTypeInfo == "工序加工")
            {
                selfMadeType = 3;
            }
            else
            {
                return "生产类型必须为“正常、工序加工、返工”其中一种，请确认后重试！";
            }
            detail.SetPropertyValue("SelfMadeType", selfMadeType);


            var procedureTypeInfo = detail.GetStringValue("ProcedureTypeInfo");
            int procedureType = 0;
            // Same kind of mapping for the process flow: empty or 无工序流程 gives 1, 严格工序流程 gives 2
            // and 非严格工序流程 gives 3.
            if (string.IsNullOrEmpty(procedureTypeInfo) || procedureTypeInfo == "无工序流程")
            {
                procedureType = 1;
            }
            else if (procedureTypeInfo == "严格工序流程")
            {
                procedureType = 2;
            }
            else if (procedureTypeInfo == "非严格工序流程")
            {
                procedureType = 3;
            }
            else
            {
                return "工序流程管理须为“无工序流程、严格工序流程、非严格工序流程”其中一种，请确认后重试！";
            }
            detail.SetPropertyValue("ProcedureType", procedureType);
            #endregion

            #region 日期
            var date = new DateProcess(this._dbContext, configInfo);
            errmsg = date.StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }
            #endregion

            #region 往来单位
            var btypeInfo = detail.GetStringValue("BTypeInfo");
            if (!string.IsNullOrEmpty(btypeInfo))
            {
                // BtypeDetailProcess reads the unit from DealBInfo; the DealBID and DealBname it
                // resolves are then copied into the client fields.
                detail.SetPropertyValue("DealBInfo", btypeInfo);
                errmsg = new BtypeDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
                detail.SetPropertyValue("clientbid", detail.GetStringValue("DealBID"));
                detail.SetPropertyValue("clientbfullname", detail.GetStringValue("DealBname"));
            }
            #endregion

            #region 员工
            if (!string.IsNullOrEmpty(detail.GetStringValue("EtypeInfo")))
            {
                errmsg = new EmployeeDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }

            }

            var TaskTime = detail.GetStringValue("TaskTime");
            // Planned hours are optional; when given, they must be numeric and not negative (so -1
            // fails and 0 passes) and must pass CheckNumberLength with 4 digits.
            if (!string.IsNullOrEmpty(TaskTime))
            {
                //校验 号化转物料计划耗用工时
                if (!IsNumeric(TaskTime) || Convert.ToDecimal(TaskTime) < 0)
                {
                    return "计划耗用工时必须为大于等于0的数值类型，请确认后重试！";
                }
                decimal tempTaskTime = Convert.ToDecimal(TaskTime);
                if (!new CalculationProcess(this._dbContext, configInfo).CheckNumberLength(tempTaskTime.ToString(), 4))
                {
                    return "计划耗用工时小数位数不能大于4位!";
                }
            }
            #endregion

            #region 领料规则
            // The picking rule check runs on every product row, whether or not its cells are
            // filled.
            errmsg = new ProcProcess(this._dbContext, configInfo).CheckPQtypeOrPQRatio(detail);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }
            #endregion

            return string.Empty;
        }


        /// <summary>
        /// 体数据处理
        /// </summary>
        /// <param name="detail">体数据</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        private string BodyMaterialProcess<U>(U detail,int ProductPID, decimal? ProductQty, int SelfMadeType, BillType billtype)
            where U : GridRowDataEntity
        {
            // Returns the first error message or an empty string, writing resolved values onto
            // detail like BodyProcess.
            string errmsg = string.Empty;
            // DesignaTion is shared through configInfo and keeps this value after the method
            // returns, until BodyProcedureProcess sets another one.
            configInfo.DesignaTion = "物料";
            #region 物料
            var productProcess = new ProductPtypeProcess(this._dbContext, configInfo);
            var MPtypeinfo = detail.GetStringValue("WPtypeInfo");
            if (!string.IsNullOrEmpty(MPtypeinfo))
            {
                // Material columns carry a W prefix. They are copied onto the generic names that
                // the shared processes read, overwriting any values already held under those names
                // on the row.
                detail.SetPropertyValue("PtypeInfo", MPtypeinfo);
                detail.SetPropertyValue("MQty", detail.GetStringValue("WMQty"));
                detail.SetPropertyValue("ItemInfo", detail.GetStringValue("WItemInfo"));
                detail.SetPropertyValue("MUnitInfo", detail.GetStringValue("WMUnitInfo"));
                detail.SetPropertyValue("GoodsNumber", detail.GetStringValue("WGoodsNumber"));

                //校验 号化转物料数据校验
                var r = productProcess.PtypeInfo(detail, ProductPID, ProductQty, SelfMadeType);
                if (r != null && !string.IsNullOrEmpty(r.errorMsg))
                {
                    return r.errorMsg;
                }
            }
            #endregion

            #region 加工工序
            var Procedureinfo = detail.GetStringValue("WProcedureInfo");
            if (!string.IsNullOrEmpty(Procedureinfo))
            {
                // WProcedureInfo is copied into ProcedureInfo so the shared procedure lookup can
                // read it.
                detail.SetPropertyValue("ProcedureInfo", Procedureinfo);
                errmsg = new ProcedureDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            #endregion

            #region 日期
            var date = new DateProcess(this._dbContext, configInfo);
            errmsg = date.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }
            #endregion

            #region 仓库 & 货位 
            var KtypeInfo = detail.GetStringValue("KTypeInfo");
            MulStockSetting.GetIsMulStock(billtype);
            // The warehouse is resolved only when KTypeInfo has text.
            if (!string.IsNullOrEmpty(KtypeInfo))
            {
                var ktypeProcess = new KtypeProcess(this._dbContext, configInfo);
                errmsg = ktypeProcess.Process(detail, StockType.Detail, 2);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }

            var kid = detail.GetIntValue("KID").Value;

            // A KID of 0 clears the cargo to 0; any other KID has its cargo resolved for that
            // warehouse.
            if (kid == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                errmsg = new CargoDetailProcess(this._dbContext, configInfo).Process(kid, detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            #endregion


            #region 车间
            var WWtypeinfo = detail.GetStringValue("WWTypeInfo");
            if (!string.IsNullOrEmpty(WWtypeinfo))
            {
                // WWTypeInfo is the material's workshop column, copied into WTypeInfo for the
                // shared workshop lookup.
                detail.SetPropertyValue("WTypeInfo", WWtypeinfo);
                errmsg = new WorkshopDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            #endregion





            return string.Empty;
        }

        /// <summary>
        /// 工序-工序数据处理
        /// </summary>
        /// <param name="detail">体数据</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        private string BodyProcedureProcess<U>(U detail, BillType billtype)
            where U : GridRowDataEntity
        {
            string errmsg = string.Empty;
            // Sets the shared DesignaTion to 工序 for the lookups below; 下一道 is used only while the
            // next procedure is being resolved.
            configInfo.DesignaTion = "工序";
            #region 工序
            var Procedureinfo = detail.GetStringValue("ProcedureInfo");
            if (!string.IsNullOrEmpty(Procedureinfo))
            {
                errmsg = new ProcedureDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }

            //下一道工序
            var NextProcedureinfo = detail.GetStringValue("NextProcedureInfo");
            if (!string.IsNullOrEmpty(NextProcedureinfo))
            {
                configInfo.DesignaTion = "下一道";
                // ProcedureInfo is overwritten with the next procedure's text so the same lookup
                // can resolve it; the current procedure was already resolved above.
                detail.SetPropertyValue("ProcedureInfo", NextProcedureinfo);
                errmsg = new ProcedureDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }

            // Reset so the remaining checks, and later rows, see 工序 again.
            configInfo.DesignaTion = "工序";
            //班组
            if (!string.IsNullOrEmpty(detail.GetStringValue("WorkGroupInfo")))
            {
                errmsg = new WorkGroupDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            //工作中心
            var GWtypeinfo = detail.GetStringValue("GWTypeInfo");
            if (!string.IsNullOrEmpty(GWtypeinfo))
            {
                // G-prefixed columns hold the procedure's own work center and employee and are
                // copied onto the generic names the shared processes read.
                detail.SetPropertyValue("WTypeInfo", GWtypeinfo);
                errmsg = new WorkshopDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            //员工
            var gEtypeinfo = detail.GetStringValue("GEtypeInfo");
            if (!string.IsNullOrEmpty(gEtypeinfo))
            {
                detail.SetPropertyValue("EtypeInfo", gEtypeinfo);
                errmsg = new EmployeeDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }
            //设备
            if (!string.IsNullOrEmpty(detail.GetStringValue("EQtypeInfo")))
            {
                errmsg = new EquipmentDetailProcess(this._dbContext, configInfo).Process(detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    return errmsg;
                }
            }

            //计价方式
            var pricingTypeInfo = detail.GetStringValue("PricingTypeInfo");
            int pricingType = 0;
            // Empty or 計件 text, that is 计件, gives 0 and 计时 gives 1; any other text is rejected.
            if (string.IsNullOrEmpty(pricingTypeInfo) || pricingTypeInfo == "计件")
            {
                pricingType = 0;
            }
            else if (pricingTypeInfo == "计时")
            {
                pricingType = 1;
            }
            else
            {
                return "计价方式必须为“计件、计时”其中一种，请确认后重试！";
            }

            detail.SetPropertyValue("PricingType", pricingType);

            //单位工时工资，基本单位工资
            var Salaryhor = detail.GetStringValue("Salaryhor");
            // Both wages use the price digit setting, and an empty cell passes.
            errmsg = CheckData(Salaryhor, DigitType.Price, "单位工时工资");
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }
            //单位工时工资，基本单位工资
            var Salary = detail.GetStringValue("Salary");
            errmsg = CheckData(Salary, DigitType.Price, "基本单位工资");
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }

            #endregion




            #region 日期
            var date = new DateProcess(this._dbContext, configInfo);
            // GStartDate and GEndDate overwrite StartDate and EndDate, so StartDateEndDateProcess,
            // which products also use, checks the procedure's own dates.
            detail.SetPropertyValue("StartDate", detail.GetStringValue("GStartDate"));
            detail.SetPropertyValue("EndDate", detail.GetStringValue("GEndDate"));
            errmsg = date.StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(errmsg))
            {
                return errmsg;
            }
            #endregion


            return string.Empty;
        }

        /// <summary>
        /// 验证数据是否大于0
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public string CheckData(string data, DigitType type, string message)
        {
            // Empty input passes. Otherwise the text must be numeric and not negative, so 0 is
            // accepted and -1 is not, and it must pass CheckNumberLength with the digit count
            // configured for type. The same count appears in the error message.
            if (!string.IsNullOrEmpty(data))
            {
                //校验 号化转物料数据校验
                if (!IsNumeric(data) || Convert.ToDecimal(data) < 0)
                {
                    return message + "必须为大于0的数值类型，请确认后重试！";
                }
                var tempData = Convert.ToDecimal(data);
                if (!new CalculationProcess(this._dbContext, configInfo).CheckNumberLength(tempData.ToString(),
                    DigitConfigSetting.GetRountDigit(type)))
                {
                    return message + "小数位数不能大于" + DigitConfigSetting.GetRountDigit(type) + "位!";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取结果集
        /// </summary>
        /// <returns></returns>
        public List<ResultData> GetResultList()
        {
            // Once both steps have run, this holds the pre-check errors followed by the ImportBill
            // errors.
            return resultData;
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }

        public void PacketMaterialDetail(SelfMadeTaskProductDetailModel Product)
        {
            var tmp = new List<SelfMadeTaskMaterialDetailModel>();
            var item = new SelfMadeTaskMaterialDetailModel()
            {

            };
            tmp.Add(item);
            // Replaces the cached model's material list with one new, blank material.
            _importBillList.SelfMadeTaskMaterialDetailList = tmp;
        }

        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
        }

        /// <summary>
        /// 按BOM带出物料
        /// </summary>
        /// <param name="_dbContext"></param>
        /// <param name="PID"></param>
        /// <param name="RelativeProductRowID"></param>
        /// <param name="Qty"></param>
        /// <param name="UserCode"></param>
        /// <param name="FullName"></param>
        /// <param name="ProcedureType"></param>
        /// <returns></returns>
        private List<SelfMadeTaskMaterialDetailModel> GetBomToMaterial(IDbContext _dbContext, int PID, int RelativeProductRowID, decimal? Qty, string UserCode,
            string FullName, int ProcedureType)
        {
            // The search takes a list of queries; here it holds one entry with the product and its
            // group key.
            var query = new List<InSearchPtypeMaterialDto>();
            query.Add(new InSearchPtypeMaterialDto()
            {
                PID = PID,
                RelativeProductRowID = RelativeProductRowID
            });

            var materials = new List<SelfMadeTaskMaterialDetailModel>();

            // ifGetLastMatr from the page parameters is passed to the search as it is.
            foreach (var item in billUISearchUtils.GetPTypeMaterials(BillType.SELFMADE_TASKBILL_VCHTYPE, configInfo.ifGetLastMatr, query))
            {
                var detail = new SelfMadeTaskMaterialDetailModel();
                // Each search result is mapped field by field onto a new material, and its
                // quantities are then rescaled.
                this.mapper.Map<OutSearchPtypeMaterialDto, SelfMadeTaskMaterialDetailModel>(item, detail, new MapperconfigExpression(ex =>
                {
                    ex.CreateMap<OutSearchPtypeMaterialDto, SelfMadeTaskMaterialDetailModel>();
                }));
                // BOM quantities are scaled to the product amount. Example: Qty 10 and ParBomQty 2
                // give a ratio of 5, so BomQty 3 gives MQty and BomrefQty 15 after ToQty. With
                // MunitRate 2, Qty is 30, and with FloatUnitRate 3 FloatQty is 10 after ToQty; a
                // FloatUnitRate of 0 gives FloatQty 0.
                var bomrefQtyByProduct = Qty / item.ParBomQty;
                detail.MQty = (item.BomQty * bomrefQtyByProduct).ToQty();
                detail.BomrefQty = Convert.ToDecimal((item.BomQty * bomrefQtyByProduct).ToQty());
                detail.Qty = (detail.MQty * item.MunitRate);
                detail.FloatQty = (detail.FloatUnitRate == 0 ? 0 : detail.Qty / detail.FloatUnitRate).ToQty();
                detail.pusercode = UserCode;
                detail.pfullname = FullName;
                // Materials of a product without a process flow have any BOM procedure cleared.
                if (ProcedureType == 1)
                {
                    detail.ProcedureID = 0;
                    detail.ProcedureFullName = "";
                }

                // When the BOM gives a warehouse but no cargo, the warehouse's default cargo is
                // filled in; nothing changes if there is none.
                if (detail.CargoID == 0 && detail.KID > 0)
                {
                    var ct = GetCargoInfo(item.KID, _dbContext);
                    if (ct != null)
                    {
                        detail.CargoID = ct.GetValue("cargoid", 0);
                        detail.CargoFullName = ct.GetValue("fullname", "");
                    }
                }

                detail.MaterialSource = "excel导入取bom";
                materials.Add(detail);
            }
            return materials;
        }
        /// <summary>
        ///    按BOM带出工序
        /// </summary>
        private List<SelfMadeTaskProcedureDetailModel> GetBomToProcedure(IDbContext _dbContext, int PID, int RelativeProductRowID,
             decimal? Qty, string UserCode, string FullName)
        {
            var query = new List<InSearchPtypeMaterialDto>();
            query.Add(new InSearchPtypeMaterialDto()
            {
                PID = PID,
                RelativeProductRowID = RelativeProductRowID
            });

            var procedures = new List<SelfMadeTaskProcedureDetailModel>();

            foreach (OutSearchPtypeProcedureDto item in billUISearchUtils.GetPTypeProcedures(BillType.SELFMADE_TASKBILL_VCHTYPE, query))
            {
                var detail = new SelfMadeTaskProcedureDetailModel();
                mapper.Map<OutSearchPtypeProcedureDto, SelfMadeTaskProcedureDetailModel>(item, detail, new MapperconfigExpression(ex =>
                {
                    ex.CreateMap<OutSearchPtypeProcedureDto, SelfMadeTaskProcedureDetailModel>();
                }));
                // Each procedure records the product quantity it was taken for.
                detail.ProductQty = Qty;

                // Source 标准BOM becomes the Excel-from-BOM label; any other source, including none,
                // becomes the Excel-from-flow-setting label.
                detail.ProcedureSource = detail.ProcedureSource == "标准BOM" ? "excel导入取bom" : "excel导入取流程设置";

                procedures.Add(detail);
            }
            return procedures;
        }


        public IHashObject GetCargoInfo(int KID, IDbContext db)
        {
            string sql = "";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@KID", KID);
            // Reads the default cargo of a warehouse; GetBomToMaterial takes the first row's
            // cargoid and fullname values. KID is bound as a parameter.
            sql = string.Format(@"select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID");
            return db.SelectFirstRow(sql, parameters);
        }


        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // For each row, mark records the state of the cells at positions 1 and 2: -1 not yet
            // seen, 0 both empty, 1 filled. Position 0 is skipped, and only positions 1 and 2 pass
            // the tests inside the inner loop.
            for (int i = 0; i < t.Rows.Count; i++)
            {
                int mark = -1;
                for (int j = 0; j < 7; j++)
                {
                    if (j <= 2 || j >= 7)
                    {
                        if (j != 0)
                        {
                            if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                            {
                                // columns[j].Caption names the cell at position j, so columns must
                                // follow the order of the table's columns.
                                var name = columns[j].Caption;
                                // An empty cell on the first row, or below a row that already has
                                // an error, cannot be filled from above, so the row gets an error.
                                if (i == 0 || (!string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString())))
                                {
                                    t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行导入{0}不能为空", name) : "上一行数据不完整不能复制";
                                    break;
                                }
                                else
                                {
                                    // An empty position 1 sets mark 0. An empty position 2 after a
                                    // filled position 1 means half-filled product data. Example: 1
                                    // filled and 2 empty gives mark 1 and then this error; 1 empty
                                    // and 2 filled gives mark 0 and then the error below.
                                    if (j == 1)
                                    {
                                        mark = 0;
                                    }
                                    else
                                    {
                                        if (mark == 1)
                                        {
                                            t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (mark == 0)
                                {
                                    t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                                    mark = -1;
                                    break;
                                }
                                if (mark == -1)
                                {
                                    mark = 1;
                                }
                            }
                        }
                    }
                }
                // Both product cells are empty, so the row counts as a continuation. Every other
                // cell except position 6 must then be empty, or the row gets an error. If no error
                // is set, each position covered by columns is copied from the row above, so the
                // row takes the previous row's product values.
                if (mark == 0)
                {
                    for (int j = 0; j < columns.Count; j++)
                    {
                        if (j != 1 && j != 2 && j != 6)
                        {
                            if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                            {
                                t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                                break;
                            }
                        }
                    }
                    for (int j = 0; j < columns.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i]["ErrMsg"].ToString()))
                        {
                            break;
                        }
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
            }
            return t;
        }
        /// <summary>
        /// 按照全局参数更改excel
        /// </summary>
        /// <param name="t"></param>
        public void UpdateData(DataTable t)
        {
            // On every row, blanks ItemInfo when free items are off, and ProduceDate and ValidDate
            // when valid dates are off; the table must have those columns.
            foreach (DataRow row in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    row["ItemInfo"] = "";
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    row["ProduceDate"] = "";
                    row["ValidDate"] = "";
                }

            }
        }
    }
}
