/*
 * Imports subcontract task detail rows from an Excel sheet in two phases.
 * PreCheckAndDataTableToBillList turns the pre-checked DataTable into product rows and their
 * material rows, linked by RelativeProductRowID, and caches both the model and the row errors
 * under keys from configInfo. ImportBill must run afterwards: it reloads that cache, validates
 * each product and then each material against the database, and fills the flattened list that
 * GetBillList returns. Materials come from the sheet or, when BOM import is on, from each
 * product's BOM scaled to the product quantity. Every rejected row becomes a ResultData entry,
 * read through GetResultList.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.SelfMade;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Import.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    [IocServiceNamed("SubcontractTaskDetailImport")]
    public class SubcontractTaskDetailImport : Bill, ITransientDependency, IBill
    {
        /// <summary>
        /// Holds the product and material rows between the two phases;
        /// PreCheckAndDataTableToBillList rebuilds it and ImportBill replaces it with the cached
        /// copy.
        /// </summary>
        SubcontractTaskDetailModel _importBillList;
        ICreateMapper mapper { get; set; }
        /// <summary>
        /// Output of ImportBill: each accepted product followed directly by its materials, as plain
        /// objects. ImportBill appends without clearing, so a second call adds to the existing
        /// entries.
        /// </summary>
        List<object> details = new List<object>();

        public List<object> GetBillList()
        {
            return details;
        }

        /// <summary>
        /// Shared singleton cache. The model and the results are stored here under configInfo keys,
        /// and ImportBill reloads them from here instead of using fields set by the first phase.
        /// </summary>
        ExcelImportManger import_manger = ExcelImportManger.Instance;
        /// <summary>
        /// Row errors: ReturnID -1 marks rows rejected by the pre-check, -2 marks rows rejected
        /// inside ImportBill.
        /// </summary>
        List<ResultData> resultData { get; set; } = new List<ResultData>();
        protected BillUISearchUtil billUISearchUtils;

        public ConfigInfo configInfo { get; set; } = new ConfigInfo();
        /// <summary>
        /// Builds configInfo from the page parameters. The mapper is resolved first because it
        /// performs the initial copy. Each integer flag equal to 1 becomes true and any other value
        /// becomes false.
        /// </summary>
        public SubcontractTaskDetailImport(Web.CoreModules.UI.Tools.Excel.Import.ProduceImportPageParams param)
        {
            this.mapper = Manger.Resolve<ICreateMapper>();
            configInfo = mapper.Map<ConfigInfo>(param);

            configInfo.SetBillType((ExcelType)param.ExcelType);
            configInfo.IsDetail = true;
            configInfo.BaseInfoKey = (Process.BaseInfoCheckerKey)param.BaseInfoKey;
            configInfo.PriceSelect = (Process.PriceSelect)param.PriceMode;
            configInfo.IsMaterialBomImport = param.IsMaterialBomImport == 1 ? true : false;
            configInfo.IsProcedureBomImport = param.IsProcedureBomImport == 1 ? true : false;
            configInfo.Bybtypemulticode = param.ByBtypeMulticode == 1 ? true : false;
            configInfo.Bybtypeentrycode = param.ByBtypeEntrycode == 1 ? true : false;
            configInfo.ischeckservice = true;
            configInfo.BaseqtyType = (int)0;

            this.billUISearchUtils = new BillUISearchUtil();
        }

        /// <summary>
        /// Groups consecutive valid rows into product entries. A row equal to the last accepted
        /// product starts no new entry, so its material line attaches to that product through the
        /// shared ProductRowID. Example: rows A, A, B give product A with ID 0 and B with ID 1, and
        /// the materials of the first two rows go under 0. Rows that already carry ErrMsg are
        /// recorded with ReturnID -1 and skipped, so the next valid row is compared with the last
        /// accepted product.
        /// </summary>
        public void PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig Config, bool IsMaterial, bool IsProcedure)
        {
            _importBillList = new SubcontractTaskDetailModel();
            // With materials, blank product cells are first filled from the row above, so a
            // product written once can cover several material rows.
            if (IsMaterial) { this.CopyDataTable(excelData, Config.TableColumn); }
            // The pre-check runs against the product and material column definitions together.
            var dt = Config.TableColumn.Union(Config.TableColumn1).ToList();
            this.SelfDataPreCheck(excelData, dt);
            var ProductRowID = 0;
            for (int i = 0; i < excelData.Rows.Count; i++)
            {
                var dr = excelData.Rows[i];
                if (string.IsNullOrEmpty(dr["ErrMsg"].ToString()))
                {
                    bool index = false;
                    var productModel = dr.DataRowConvertEntity<SubcontractTaskProductDetailModel>();
                    var producetModels = _importBillList.SubcontractTaskProductDetailList;
                    if (producetModels.Count > 0 && !ExcelDataConvert.ImportModelEqualModel(productModel, producetModels[producetModels.Count - 1]))
                    {
                        index = true;
                        ProductRowID++;
                    }
                    if (producetModels.Count == 0 || index)
                    {
                        productModel.RelativeProductRowID = ProductRowID;
                        producetModels.Add(productModel);
                    }
                    // A material is taken only when its product cell is filled, and it belongs to
                    // whichever product is current.
                    if (IsMaterial && !string.IsNullOrEmpty(dr["WPtypeInfo"].ToString()))
                    {
                        var materialModel = dr.DataRowConvertEntity<SubcontractTaskMaterialDetailModel>();
                        materialModel.RelativeProductRowID = ProductRowID;
                        _importBillList.SubcontractTaskMaterialDetailList.Add(materialModel);
                    }
                }
                else
                {
                    ResultData _resultData = new ResultData() { RowID = (Int32)dr["RowId"], ReturnID = -1, ErrMsg = dr["ErrMsg"].ToString() };
                    resultData.Add(_resultData);
                }
            }

            // Both values are cached for ImportBill; without this the second phase has nothing to
            // load.
            import_manger.setCacheValue(configInfo.ModelKeyId, _importBillList);
            import_manger.setCacheValue(configInfo.ResultKeyId, resultData);
        }

        /// <summary>
        /// Must follow PreCheckAndDataTableToBillList with the same configInfo keys. Validates the
        /// products first, then the materials against the accepted products. Finally it drops every
        /// product that has a rejected material, so a product is kept only together with its
        /// complete material set.
        /// </summary>
        public void ImportBill()
        {
            _importBillList = import_manger.getCacheValue<SubcontractTaskDetailModel>(configInfo.ModelKeyId);
            resultData = import_manger.getCacheValue<System.Collections.Generic.List<ResultData>>(configInfo.ResultKeyId);
            // _dbContext is the context handed to every process helper in BodyProcess and
            // BodyMaterialProcess; it is valid only inside this using block.
            using (_dbContext = DbContextFacotry.Create())
            {
                // This local list shadows the details field and holds the products that passed
                // validation until the final merge.
                var details = new List<SubcontractTaskProductDetailModel>();
                var Materialdetails = new List<SubcontractTaskMaterialDetailModel>();
                // Product row IDs with at least one rejected material; those products are dropped
                // in the merge step.
                var relativeProductRowIds = new List<int>();
                for (int i = 0; i < _importBillList.SubcontractTaskProductDetailList.Count; i++)
                {

                    var bill = _importBillList.SubcontractTaskProductDetailList[i];
                    //商品信息验证
                    bill.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                    // Module ID passed to CustomDataDeal for product rows; material rows use 484
                    // instead.
                    string moduleId = "472";
                    var result = CustomDataDeal(bill, configInfo, moduleId, string.Empty);
                    //检验失败
                    if (!string.IsNullOrEmpty(result.ErrMsg))
                    {
                        ResultData _resultData = new ResultData() { RowID = result.RowId, ReturnID = -2, ErrMsg = result.ErrMsg };
                        resultData.Add(_resultData);
                    }
                    else
                    {
                        //商品行相同字段检验
                        var err_msg = BodyProcess(bill, bill.BillType);
                        if (!string.IsNullOrEmpty(err_msg))
                        {
                            bill.ErrMsg = err_msg;
                            ResultData _resultData = new ResultData() { RowID = bill.RowId, ReturnID = -2, ErrMsg = bill.ErrMsg };
                            resultData.Add(_resultData);
                        }
                        else
                        {
                            var parameters = new SqlDbParameters();
                            parameters.Add("@PID", bill.PID);
                            // Loads the product's auxiliary units, ordered by UnitRate ascending.
                            bill.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameters).ToList();//辅助单位

                            details.Add(bill);
                            // In BOM mode the sheet's material rows are never read; materials are
                            // built from the product's BOM instead.
                            if (configInfo.IsMaterialBomImport)
                            {
                                Materialdetails.AddRange(GetBomToMaterial(_dbContext, bill.PID, bill.RelativeProductRowID, bill.Qty, bill.UserCode, bill.FullName));
                            }
                        }
                    }
                }
                if (!configInfo.IsMaterialBomImport)
                {
                    for (int i = 0; i < _importBillList.SubcontractTaskMaterialDetailList.Count; i++)
                    {
                        var bill = _importBillList.SubcontractTaskMaterialDetailList[i];
                        //检验商品是否存在
                        var product = details.Where(s => s.RelativeProductRowID == bill.RelativeProductRowID).FirstOrDefault();
                        if (product == null)
                        {
                            relativeProductRowIds.Add(bill.RelativeProductRowID);
                            ResultData _resultData = new ResultData() { RowID = bill.RowId, ReturnID = -2, ErrMsg = "导入验证失败!" };
                            resultData.Add(_resultData);
                            continue;
                        }
                        //物料信息验证
                        bill.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                        string moduleId = "484";
                        var result = CustomDataDeal(bill, configInfo, moduleId, "w");
                        //检验失败
                        if (!string.IsNullOrEmpty(result.ErrMsg))
                        {
                            relativeProductRowIds.Add(bill.RelativeProductRowID);
                            ResultData _resultData = new ResultData() { RowID = result.RowId, ReturnID = -2, ErrMsg = result.ErrMsg };
                            resultData.Add(_resultData);
                        }
                        else
                        {
                            product = details.Where(s => s.RelativeProductRowID == bill.RelativeProductRowID).FirstOrDefault();
                            if (product != null)
                            {
                                //物料行相同字段检验
                                var err_msg = BodyMaterialProcess(bill, product.PID, product.MQty, product.SubcontractType, bill.BillType);
                                if (!string.IsNullOrEmpty(err_msg))
                                {
                                    relativeProductRowIds.Add(bill.RelativeProductRowID);
                                    bill.ErrMsg = err_msg;
                                    ResultData _resultData = new ResultData() { RowID = bill.RowId, ReturnID = -2, ErrMsg = bill.ErrMsg };
                                    resultData.Add(_resultData);
                                    continue;
                                }
                                else
                                {
                                    // Remarks come from the W-prefixed column, and the product
                                    // code and name are copied onto the material.
                                    bill.Remarks = bill.WRemarks;
                                    bill.pusercode = product.UserCode;
                                    bill.pfullname = product.FullName;
                                    // Only in 正常 mode (SubcontractType 1, set by BodyProcess) is a
                                    // material with the product's own PID rejected; for 返工 and
                                    // 工序加工 it is allowed.
                                    if (bill.PID == product.PID && product.SubcontractType == 1)
                                    {
                                        relativeProductRowIds.Add(bill.RelativeProductRowID);
                                        bill.ErrMsg = bill.FullName + "商品已作为产成品，系统不允许产成品和物料相同！";
                                        ResultData _resultData = new ResultData() { RowID = bill.RowId, ReturnID = -2, ErrMsg = bill.ErrMsg };
                                        resultData.Add(_resultData);
                                        continue;
                                    };
                                }
                            }
                            var parameters = new SqlDbParameters();
                            parameters.Add("@PID", bill.PID);
                            bill.CustomAssistantUnits = _dbContext.Query<Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", parameters).ToList();//辅助单位
                            Materialdetails.Add(bill);
                        }
                    }
                }
                // Merge step. Products marked as having a failed material are dropped, and each of
                // their surviving materials gets a generic error row; the product itself gets no
                // result row here. Every other product is emitted, followed by its materials.
                foreach (var item in details)
                {
                    var materialdetails = Materialdetails.Where(s => s.RelativeProductRowID == item.RelativeProductRowID).ToList();
                    if (relativeProductRowIds.Contains(item.RelativeProductRowID))
                    {
                        foreach (var add in materialdetails)
                        {
                            ResultData _resultData = new ResultData() { RowID = add.RowId, ReturnID = -2, ErrMsg = "导入验证失败！" };
                            resultData.Add(_resultData);
                        }
                        continue;
                    }
                    // When a product that is not in 正常 mode also appears among its own materials,
                    // IsAppendMaterial is cleared.
                    if (materialdetails.Any(s => s.PID == item.PID) && item.SubcontractType != 1)
                    {
                        item.IsAppendMaterial = false;
                    }
                    this.details.Add(item);
                    if (materialdetails.Count > 0) this.details.AddRange(materialdetails);
                }
            }

        }

        /// <summary>
        /// Validates one product row and writes derived values back onto it. Returns the first
        /// error message, or an empty string when every step passes. Steps run in order and stop at
        /// the first failure. It changes DesignaTion on the shared configInfo object.
        /// </summary>
        string BodyProcess<U>(U detail, BillType billtype) where U : GridRowDataEntity
        {
            string errMsg = string.Empty;
            #region 产成品
            this.configInfo.DesignaTion = "产成品";
            var productPtype = new ProductPtypeProcess(_dbContext, configInfo);
            U productPtypeInfo = detail;
            long kid = 0;

            // The product lookup passes zero for the related ID, quantity and type, while the
            // material path passes the owning product's values.
            var ps = productPtype.PtypeInfo<U>(productPtypeInfo, kid, (decimal?)0, 0);

            if (ps != null && !string.IsNullOrEmpty(ps.errorMsg))
                return ps.errorMsg;

            #region 生产类型
            var selfMedeTypeInfo = detail.GetStringValue("SelfMadeTypeInfo");
            var selfMedeType = 0;
            // Maps the production type text: empty or 正常 gives 1, 返工 gives 2, 工序加工 gives 3, and
            // any other text is rejected.
            if (string.IsNullOrEmpty(selfMedeTypeInfo) || selfMedeTypeInfo == "正常")
            {
                selfMedeType = 1;
            }
            else if (selfMedeTypeInfo == "返工")
            {
                selfMedeType = 2;
            }
            else if (selfMedeTypeInfo == "工序加工")
            {
                selfMedeType = 3;
            }
            else
            {
                return "生产类型必须为“正常、工序加工、返工”其中一种，请确认后重试！";
            }
            detail.SetPropertyValue("SubcontractType", selfMedeType);
            #endregion

            #region 客户/供应商
            var BTypeInfo = detail.GetStringValue("BTypeInfo");
            // The customer is resolved through DealBInfo, and its dealbid and DealBname are copied
            // to the client fields here. This happens before the outsourcing-unit block fills
            // DealBInfo again and runs a second lookup.
            if (!string.IsNullOrEmpty(BTypeInfo))
            {
                detail.SetPropertyValue("DealBInfo", BTypeInfo);
                errMsg = new BtypeDetailProcess(_dbContext, configInfo)
                    .Process<U>(detail, BtypeDetailProcess.bType.All, (int)0);//客户/供应商
                if (!string.IsNullOrEmpty(errMsg)) return errMsg;

                detail.SetPropertyValue("clientbid", detail.GetStringValue("dealbid"));
                detail.SetPropertyValue("clientbfullname", detail.GetStringValue("DealBname"));
            }
            #endregion

            #region 委外加工单位
            var DealTypeInfo = detail.GetStringValue("DealTypeInfo");
            if (!string.IsNullOrEmpty(DealTypeInfo))
            {
                this.configInfo.DesignaTion = "委外加工单位";
                detail.SetPropertyValue("DealBInfo", DealTypeInfo);
                errMsg = new BtypeDetailProcess(_dbContext, configInfo)
                    .Process<U>(detail, BtypeDetailProcess.bType.Supply, (int)0);//客户/供应商
                if (!string.IsNullOrEmpty(errMsg)) return errMsg;
            }
            else { detail.SetPropertyValue("dealbid", 0); detail.SetPropertyValue("DealBname", ""); }
            #endregion

            DateProcess dateProcess = new DateProcess(_dbContext, configInfo);
            errMsg = dateProcess.StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(errMsg)) return errMsg;

            var GetCalculationProcess = new CalculationProcess(_dbContext, configInfo);

            #region 任务工时
            var tasktime = detail.GetStringValue("TaskTime");
            // Task time is optional. When given, it must be numeric and not negative (-1 fails, 0
            // passes), and CheckNumberLength with 4 limits its decimal places.
            if (!string.IsNullOrEmpty(tasktime))
            {
                if (!IsNumeric(tasktime) || Convert.ToDecimal(tasktime) < 0)
                {
                    return "计划耗用工时必须为大于等于0的数值类型，请确认后重试！";
                }
                var tasktimes = Convert.ToDecimal(tasktime);
                if (!GetCalculationProcess.CheckNumberLength(tasktimes.ToString(), 4))
                {
                    return "计划耗用工时小数位数不能大于4位!";
                }
            }
            #endregion

            // The rate is taken from config before the calculation step runs.
            detail.Rate = configInfo.Rate;
            errMsg = GetCalculationProcess.CalculaDetailProcess<U>(detail);
            if (!string.IsNullOrEmpty(errMsg)) return errMsg;

            errMsg = new ProcProcess(_dbContext, configInfo).CheckPQtypeOrPQRatio<U>(detail);
            if (!string.IsNullOrEmpty(errMsg)) return errMsg;
            #endregion
            return string.Empty;
        }

        /// <summary>
        /// Validates one material row against its owning product. Returns the first error, or an
        /// empty string when every step passes.
        /// </summary>
        string BodyMaterialProcess<U>(U detail, int ProductPID, decimal? ProductQty, int SelfMadeType, BillType billtype) where U : GridRowDataEntity
        {
            string errMsg = string.Empty;
            #region 物料
            this.configInfo.DesignaTion = "物料";
            var productPtype = new ProductPtypeProcess(_dbContext, configInfo);

            string productPtypeInfo = detail.GetStringValue("WPtypeInfo");
            // Material values sit in W-prefixed columns; they are copied into the property names
            // the product path uses before PtypeInfo runs.
            if (!string.IsNullOrEmpty(productPtypeInfo))
            {
                detail.SetPropertyValue("PtypeInfo", productPtypeInfo);//WPtypeInfo
                detail.SetPropertyValue("MQty", detail.GetStringValue("WMQty"));
                detail.SetPropertyValue("ItemInfo", detail.GetStringValue("WItemInfo"));
                detail.SetPropertyValue("MUnitInfo", detail.GetStringValue("WMUnitInfo"));
                detail.SetPropertyValue("GoodsNumber", detail.GetStringValue("WGoodsNumber"));
                var ps = productPtype.PtypeInfo<U>(detail, ProductPID, ProductQty, SelfMadeType);
                if (ps != null && !string.IsNullOrEmpty(ps.errorMsg))
                    return ps.errorMsg;
            }
            #endregion

            #region Detail生产日期和有效期至
            var dateProcess = new DateProcess(_dbContext, configInfo);
            errMsg = dateProcess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(errMsg)) return errMsg;

            #endregion

            detail.GetIntValue("IsService");
            var KTypeInfo = detail.GetStringValue("KTypeInfo");
            MulStockSetting.GetIsMulStock(billtype);
            // The warehouse is checked only when the row names one.
            if (!string.IsNullOrEmpty(KTypeInfo))
            {
                var productKType = new KtypeProcess(_dbContext, configInfo);
                errMsg = productKType.Process<U>(detail, StockType.Detail, 2, false);
                if (!string.IsNullOrEmpty(errMsg)) return errMsg;
            }

            #region 仓位检查
            // The warehouse ID read from KID decides the cargo step: 0 clears CargoID, and any
            // other value has CargoDetailProcess check the cargo against that warehouse.
            int cargoid = detail.GetIntValue("KID").Value;
            if (cargoid == 0)
            {
                detail.SetPropertyValue("CargoID", 0);
            }
            else
            {
                CargoDetailProcess cagocss = new CargoDetailProcess(_dbContext, configInfo);
                errMsg = cagocss.Process<U>(cargoid, detail, CargoType.None);
                if (!string.IsNullOrEmpty(errMsg)) return errMsg;
            }
            #endregion
            return string.Empty;
        }

        /// <summary>
        /// After ImportBill, this holds the cached pre-check errors plus the errors added during
        /// import.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return resultData;
        }

        public void HashObjectListToBillList(List<HashObject> billListData)
        {

        }

        /// <summary>
        /// Replaces the whole material list with a single default-constructed material.
        /// </summary>
        public void PacketMaterialDetail(SubcontractTaskProductDetailModel Product)
        {
            var materialdetails = new List<SubcontractTaskMaterialDetailModel>();
            var materialdetail = new SubcontractTaskMaterialDetailModel();
            materialdetails.Add(materialdetail);
            this._importBillList.SubcontractTaskMaterialDetailList = materialdetails;
        }

        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns) { }

        /// <summary>
        /// Builds material rows from the product's BOM, scaled to the product quantity. Example:
        /// Qty 50 and ParBomQty 10 give proportion 5. BomQty 3 then gives MQty 15, MunitRate 2
        /// gives Qty 30, and FloatUnitRate 4 gives FloatQty 7.5. MQty and FloatQty are each rounded
        /// by ToQty.
        /// </summary>
        List<SubcontractTaskMaterialDetailModel> GetBomToMaterial(IDbContext _dbContext, int PID, int RelativeProductRowID, decimal? Qty, string UserCode, string FullName)
        {
            var dtos = new List<InSearchPtypeMaterialDto>();
            dtos.Add(new InSearchPtypeMaterialDto { PID = PID, RelativeProductRowID = RelativeProductRowID });

            var materials = new List<SubcontractTaskMaterialDetailModel>();
            foreach (var map in billUISearchUtils.GetPTypeMaterials(BillType.SUBCONTRACT_TASKBILL_VCHTYPE, configInfo.ifGetLastMatr, dtos))
            {
                var model = new SubcontractTaskMaterialDetailModel();
                // Copies the matching fields from the BOM DTO into the model, configuring the map
                // inline.
                mapper.Map<OutSearchPtypeMaterialDto, SubcontractTaskMaterialDetailModel>(map, model, (ex) =>
                {
                    ex.CreateMap<OutSearchPtypeMaterialDto, SubcontractTaskMaterialDetailModel>();
                });
                decimal? proportion = Qty / map.ParBomQty;
                model.MQty = (map.BomQty * proportion).ToQty();
                model.BomrefQty = Convert.ToDecimal((map.BomQty * proportion).ToQty());
                model.Qty = (model.MQty * map.MunitRate);
                // A zero float rate yields FloatQty 0 instead of dividing.
                model.FloatQty = model.FloatUnitRate != 0 ? (model.Qty / model.FloatUnitRate).ToQty() : 0;
                model.pusercode = UserCode;
                model.pfullname = FullName;
                // When the BOM supplies a warehouse but no cargo, the warehouse's default cargo is
                // filled in if one exists.
                if (model.CargoID == 0 && model.KID > 0)
                {
                    var cargo = GetCargoInfo(map.KID, _dbContext);
                    if (cargo != null)
                    {
                        model.CargoID = cargo.GetValue<int>("cargoid", 0);
                        model.CargoFullName = cargo.GetValue<string>("fullname", "");
                    }
                }
                materials.Add(model);
            }
            return materials;
        }

        /// <summary>
        /// Returns the first default-cargo row (CargoID, FullName) for the warehouse, as given by
        /// SelectFirstRow; the caller checks the result for null.
        /// </summary>
        public IHashObject GetCargoInfo(int KID, IDbContext db)
        {
            string sql = "";
            var parameters = new SqlDbParameters();
            parameters.Add("@KID", KID);
            sql = "select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID";
            var cago = db.SelectFirstRow(sql, parameters);
            return cago;
        }

        /// <summary>
        /// Fills blank product cells from the row above so one product can span several material
        /// rows. Columns 1, 2 and 5 decide the mode: all blank means copy, all filled means a new
        /// product, and a mix is an error. Rows are processed top down, so a run of blank rows all
        /// inherit the nearest filled product above. Cells and column captions are matched by
        /// position.
        /// </summary>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            for (int r = 0; r < t.Rows.Count; r++)
            {
                int duplicated = -1;//-1=其它，0 = 相等，1 = 不相等
                // Only positions 1, 2 and 5 are tested here. Example: a blank column 1 sets
                // duplicated to 0, and a filled column 2 then stops with the mix error. A filled
                // column 1 sets duplicated to 1, and a blank column 2 or 5 then gives the mix
                // error.
                for (int i = 0; i < 6; i++)
                {
                    if (i != 3 && i != 4 && i != 0)
                    {
                        if (string.IsNullOrEmpty(t.Rows[r][i].ToString().Trim()))
                        {
                            var caption = columns[i].Caption;
                            // A blank key cell on the first row, or below a row that already
                            // failed, has nothing valid to copy from.
                            if (r == 0 || !string.IsNullOrEmpty(t.Rows[r - 1]["ErrMsg"].ToString()))
                            {
                                t.Rows[r]["ErrMsg"] = r == 0 ? string.Format("第一行导入{0}不能为空", caption) : "上一行数据不完整不能复制";
                                break;
                            }
                            else if (i == 1)
                            {
                                duplicated = 0;
                                continue;
                            }
                            else if (duplicated == 1)//之前的都有值
                            {
                                t.Rows[r]["ErrMsg"] = "每行的产成品或全填或全不填";
                                break;
                            }
                        }
                        else
                        {
                            if (duplicated == 0)
                            {
                                t.Rows[r]["ErrMsg"] = "每行的产成品或全填或全不填";
                                duplicated = -1;
                                break;
                            }
                            else if (duplicated == -1)
                            {
                                duplicated = 1;
                            }
                        }
                    }
                }
                // In copy mode, every other product column must also be blank. Each column is then
                // copied from the previous row unless an error was set.
                if (duplicated == 0)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (i != 1 && i != 2 && i != 5)
                        {
                            if (!string.IsNullOrEmpty(t.Rows[r][i].ToString().Trim()))
                            {
                                t.Rows[r]["ErrMsg"] = "每行的产成品或全填或全不填";
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[r]["ErrMsg"].ToString()))
                        {
                            break;
                        }
                        // The previous row may itself have been filled by this copy, which carries
                        // a product down through several rows.
                        t.Rows[r][i] = t.Rows[r - 1][i];
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Blanks ItemInfo when free items are off, and both date columns when valid dates are off,
        /// so those columns carry no values.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow dr in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    dr["ItemInfo"] = "";
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    dr["ProduceDate"] = "";
                    dr["ValidDate"] = "";
                }
            }
        }

    }
}
