/*
 * Imports whole self-made task bills from spreadsheet models, where each bill has product,
 * material and procedure rows plus custom-field rows. Verify checks each bill's product rows, then
 * its material rows, against the goods validator. It writes the first failure into the model's
 * ErrMsg and ErrNum and emits one ResultData per detail row. SaveExcelData skips any bill whose
 * ErrMsg is set, so when the same list is passed to both, failures found by Verify carry over. The
 * other bills are turned into a save DTO by PackageModel and its Package and Convert helpers, and
 * then submitted through ImportBill.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// Spreadsheet import provider for self-made task bills, built on the shared whole-bill import
    /// base, whose dbContext it uses for validation and saving.
    /// </summary>
    [IocServiceNamedAttribute("SelfMadeTaskBillImportProvider")]
    public class SelfMadeTaskBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Application service whose ImportBill persists one packaged bill and reports success or a
        /// message.
        /// </summary>
        private ISelfMadeTaskAppService domainService;
        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Both dependencies are injected; the constructor only stores them.
        /// </summary>
        public SelfMadeTaskBillImportProvider(ISelfMadeTaskAppService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // One DTO instance is reused for every bill. PackageModel overwrites the header and
            // replaces each detail list, and UserDefineIndex is cleared when the source has none,
            // so a bill without header custom fields does not keep the previous bill's values.
            SelfMadeTaskOrderIndex_SaveDto bill = new SelfMadeTaskOrderIndex_SaveDto();
            // The caller must pass a List of WholeSelfMadeTaskIndexModel, because any other type
            // makes dataList null.
            var dataList = data as List<WholeSelfMadeTaskIndexModel>;
            // rowid is the running index into resultList across all bills. Bill k's rows start at
            // the sum of DetailNum for bills 0 to k-1, so resultList must already hold at least
            // the total DetailNum entries.
            int rowid = 0;
            for (int i = 0; i < dataList.Count; i++)
            {
                var item = dataList[i];
                // A bill rejected earlier still advances rowid by its DetailNum, so later bills
                // write to their own slots. Its slots are left as they were.
                if (!string.IsNullOrEmpty(item.ErrMsg)) { rowid += item.DetailNum; continue; }
                string errmsg = "";
                // Overwrites the shared DTO with this bill's header and rows before it is
                // submitted.
                PackageModel(bill, item);
                bool success = false;
                //验证是否成功
                if (string.IsNullOrEmpty(errmsg))
                {
                    // The generic failure text is preset and is cleared only if ImportBill
                    // succeeds. A failed result replaces it with the service's own message.
                    errmsg = "导入验证失败!";
                    // Uses the inherited dbContext, so every bill in the loop is saved through the
                    // same context.
                    var result = domainService.ImportBill(dbContext, bill);
                    if (result.IsSuccess())
                    {
                        errmsg = "";
                        success = true;
                    }
                    else
                        errmsg = result.Msg;
                }
                //保存并填充结果集
                for (int p = 0; p < item.DetailNum; p++)
                {
                    // Every detail row of a bill gets the same outcome. ReturnID is 0 on success
                    // and -2 on failure, and RowID equals the slot index.
                    resultList[rowid] = new ResultData()
                    {
                        ErrMsg = errmsg,
                        ReturnID = success ? 0 : -2,
                        RowID = rowid,
                    };
                    rowid++;
                }
            }
        }
        #region 保存数据
        /// <summary>
        /// Fills the header and every detail list of the shared DTO from one bill model, in this
        /// order: products, materials, procedures, then custom-field rows. Procedures look up the
        /// products built just before them, so the products section must run first. A null model
        /// returns at once and leaves the DTO unchanged.
        /// </summary>
        public void PackageModel(SelfMadeTaskOrderIndex_SaveDto bill, WholeSelfMadeTaskIndexModel billdata)
        {
            if (billdata == null) return;
            // A BillNumberID of -1 is always sent for imported bills, and the bill type is fixed
            // to the self-made task type.
            bill.BillNumberID = -1;
            bill.BillDate = billdata.BillDate;
            bill.BillCode = billdata.BillCode;
            bill.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
            // Missing warehouse, employee and department IDs are sent as 0.
            bill.WID = billdata.WID ?? 0;
            bill.EID = billdata.EID ?? 0;
            bill.DID = billdata.DID ?? 0;
            bill.Explain = billdata.Explain;
            bill.Comment = billdata.Comment;
            // Imported bills are saved as unaudited drafts, with the maker taken from the session
            // employee and SID from the current user settings.
            bill.Draft = true; //保存为草稿
          
            bill.Maker = SessionManager.EID;
            bill.IfAudit = 0;//未审核
            bill.SID = UserInfoSetting.SID; //帐套 注意大小写         
            #region 表体
            // New lists replace the previous bill's rows, since the DTO is shared across the
            // import loop.
            bill.Products = new List<SelfMadeTaskBill_Product_SaveDto>();
            bill.Details = new List<SelfMadeTaskBillDetail_SaveDto>();
            bill.Procedure = new List<SelfMadeTaskBillProcedure_SaveDto>();
            bill.UserDefineDetail = new List<UserDefineBillDetailDto>();
            #endregion
            #region 表头自定义

            bill.UserDefineIndex = null;
            if (billdata.UserDefineIndex != null)
            {
                UserDefineBillIndexDto userdefind = new UserDefineBillIndexDto();
                userdefind.BillDIY_Ud1 = billdata.UserDefineIndex.BillDIY_Ud1 ?? "";
                userdefind.BillDIY_Ud2 = billdata.UserDefineIndex.BillDIY_Ud2 ?? "";
                userdefind.BillDIY_Ud3 = billdata.UserDefineIndex.BillDIY_Ud3 ?? "";
                userdefind.BillDIY_Ud4 = billdata.UserDefineIndex.BillDIY_Ud4 ?? "";
                userdefind.BillDIY_Ud5 = billdata.UserDefineIndex.BillDIY_Ud5 ?? "";
                userdefind.BillDIY_Ud6 = billdata.UserDefineIndex.BillDIY_Ud6 ?? "";
                userdefind.BillDIY_Ud7 = billdata.UserDefineIndex.BillDIY_Ud7 ?? "";
                userdefind.BillDIY_Ud8 = billdata.UserDefineIndex.BillDIY_Ud8 ?? "";
                userdefind.BillDIY_Ud9 = billdata.UserDefineIndex.BillDIY_Ud9 ?? "";
                userdefind.BillDIY_Ud10 = billdata.UserDefineIndex.BillDIY_Ud10 ?? "";
                userdefind.BillDIY_Ud11 = billdata.UserDefineIndex.BillDIY_Ud11 ?? "";
                userdefind.BillDIY_Ud12 = billdata.UserDefineIndex.BillDIY_Ud12 ?? "";
                userdefind.BillDIY_Ud13 = billdata.UserDefineIndex.BillDIY_Ud13 ?? "";
                userdefind.BillDIY_Ud14 = billdata.UserDefineIndex.BillDIY_Ud14 ?? "";
                userdefind.BillDIY_Ud15 = billdata.UserDefineIndex.BillDIY_Ud15 ?? "";
                // Numeric custom fields keep null when the source value is null; they are not
                // turned into zero.
                userdefind.BillDIY_Ud16 = billdata.UserDefineIndex.BillDIY_Ud16 ?? default(decimal?);
                userdefind.BillDIY_Ud17 = billdata.UserDefineIndex.BillDIY_Ud17 ?? default(decimal?);
                userdefind.BillDIY_Ud18 = billdata.UserDefineIndex.BillDIY_Ud18 ?? default(decimal?);
                userdefind.BillDIY_Ud19 = billdata.UserDefineIndex.BillDIY_Ud19 ?? default(decimal?);
                userdefind.BillDIY_Ud20 = billdata.UserDefineIndex.BillDIY_Ud20 ?? default(decimal?);
                userdefind.BillDIY_Ud21 = billdata.UserDefineIndex.BillDIY_Ud21 ?? default(decimal?);
                userdefind.BillDIY_Ud22 = billdata.UserDefineIndex.BillDIY_Ud22 ?? default(decimal?);
                userdefind.BillDIY_Ud23 = billdata.UserDefineIndex.BillDIY_Ud23 ?? default(decimal?);
                userdefind.BillDIY_Ud24 = billdata.UserDefineIndex.BillDIY_Ud24 ?? default(decimal?);
                userdefind.BillDIY_Ud25 = billdata.UserDefineIndex.BillDIY_Ud25 ?? default(decimal?);
                // The casts to int? drop the fractional part of decimals, so 7.9 becomes 7. A null
                // stays null, and a value beyond int range throws an OverflowException.
                userdefind.BillDIY_Ud26 = (int?)(billdata.UserDefineIndex.BillDIY_Ud26 ?? default(decimal?));
                userdefind.BillDIY_Ud27 = (int?)(billdata.UserDefineIndex.BillDIY_Ud27 ?? default(decimal?));
                userdefind.BillDIY_Ud28 = (int?)(billdata.UserDefineIndex.BillDIY_Ud28 ?? default(decimal?));
                userdefind.BillDIY_Ud29 = (int?)(billdata.UserDefineIndex.BillDIY_Ud29 ?? default(decimal?));
                userdefind.BillDIY_Ud30 = (int?)(billdata.UserDefineIndex.BillDIY_Ud30 ?? default(decimal?));
                userdefind.BillDIY_Ud32 = billdata.UserDefineIndex.BillDIY_Ud32 ?? default(string);
                bill.UserDefineIndex = userdefind;
            }
            #endregion
            #region 生产明细
            var index = 0;
            // Product rows with PID of 0 or less are skipped. __RowIndex counts only kept rows, so
            // with PIDs 5, 0 and 8 the indices are 0 and 1.
            foreach (var detail in billdata.Details)
            {
                if (detail.PID <= 0) continue;
                SelfMadeTaskBill_Product_SaveDto p = new SelfMadeTaskBill_Product_SaveDto();
                p.__RowIndex = index++;
                PackageProductData(p, detail);
                bill.Products.Add(p);
            }
            #endregion
            #region 表体
            index = 0;
            // Materials are sorted by their product link before they are numbered. OrderBy is
            // stable, so rows of one product keep their spreadsheet order. Rows with PID of 0 or
            // less are skipped without using an index.
            foreach (var detail in billdata.Material.OrderBy(s => s.RelativeProductRowID))
            {
                if (detail.PID <= 0) continue;
                SelfMadeTaskBillDetail_SaveDto m = new SelfMadeTaskBillDetail_SaveDto();
                m.__RowIndex = index++;
                PackageDetailData(m, detail);
                bill.Details.Add(m);
            }
            #endregion
            #region 工序
            index = 0;
            // Procedure rows need a positive ProcedureID. They are sorted by product link like
            // materials.
            foreach (var detail in billdata.Procedure.OrderBy(s => s.RelativeProductRowID))
            {
                if (detail.ProcedureID <= 0) continue;
                SelfMadeTaskBillProcedure_SaveDto pro = new SelfMadeTaskBillProcedure_SaveDto();
                pro.__RowIndex = index++;
                // The product is found among the rows kept above. If its row was skipped for PID
                // of 0 or less, or no link matches, p is null and PID and ProductQty stay unset on
                // the procedure.
                var p = bill.Products.FirstOrDefault(s => s.RelativeProductRowID == detail.RelativeProductRowID);
                PackageProcedureData(pro, detail, p);
                bill.Procedure.Add(pro);
            }
            #endregion

            #region 表头自定义子表
            // Custom-field rows are split by InOrOut: 0 for product rows, 1 for material rows, 2
            // for procedure rows. Each group numbers its __RowIndex from 0, and all three groups
            // go into the one UserDefineDetail list.
            int __indexUserDefineProduct = 0;
            foreach (var userDefine in billdata.UserDefineDetail.Where(t => t.InOrOut == 0))
            {
                var detail = new UserDefineBillDetailDto();
                detail.__RowIndex = __indexUserDefineProduct;
                __indexUserDefineProduct++;
                this.ConvertUserDefine(detail, userDefine);
                bill.UserDefineDetail.Add(detail);
            }

            int __indexUserDefineDetail = 0;
            // Only rows with InOrOut of 1 are read from the material custom-field list. Rows in
            // this list with any other value are dropped.
            foreach (var userDefine in billdata.MaterialUserDefineDetail.Where(t => t.InOrOut == 1))
            {
                var detail = new UserDefineBillDetailDto();
                detail.__RowIndex = __indexUserDefineDetail;
                __indexUserDefineDetail++;
                this.ConvertUserDefine(detail, userDefine);
                bill.UserDefineDetail.Add(detail);
            }

            int __indexUserDefineProcedure = 0;
            // Only rows with InOrOut of 2 are read from the procedure custom-field list.
            foreach (var userDefine in billdata.ProcedureUserDefineDetail.Where(t => t.InOrOut == 2))
            {
                var detail = new UserDefineBillDetailDto();
                detail.__RowIndex = __indexUserDefineProcedure;
                __indexUserDefineProcedure++;
                this.ConvertUserDefine(detail, userDefine);
                bill.UserDefineDetail.Add(detail);
            }
            #endregion
        }

        /// <summary>
        /// Copies one product row into its save DTO. A missing FloatUID defaults to -1, while a
        /// missing quantity, float quantity, float rate or PQ ratio defaults to 0.
        /// </summary>
        public void PackageProductData(SelfMadeTaskBill_Product_SaveDto Product, WholeSelfMadeTaskProductBillModel detail)
        {
            Product.WID = detail.WID;
            Product.PID = detail.PID;
            Product.UID = detail.UID ?? 0;
            Product.FloatUID = detail.FloatUID ?? -1;
            Product.FloatQty = detail.FloatQty ?? 0;
            Product.FloatUnitRate = detail.FloatUnitRate ?? 0;
            Product.SelfMadeType = detail.SelfMadeTypeID;
            Product.ProcedureType = detail.ProcedureType;
            Product.EID = detail.EID;
            Product.ItemID = detail.ItemID;
            Product.GoodsNumber = detail.GoodsNumber;
            Product.Qty = detail.Qty ?? 0;
            Product.ClientBID = detail.BID;
            Product.PQType = detail.PQType;
            Product.PQRatio = detail.PQRatio ?? 0;
            // Dates arrive as text and are parsed only when they are non-empty. Convert.ToDateTime
            // uses the current culture and throws a FormatException on text it cannot parse, and
            // this method does not catch it.
            if (!string.IsNullOrEmpty(detail.StartDate))
                Product.StartDate = Convert.ToDateTime(detail.StartDate);
            if (!string.IsNullOrEmpty(detail.EndDate))
                Product.EndDate = Convert.ToDateTime(detail.EndDate);
            Product.TaskTime = detail.TaskTime;
            Product.Remarks = detail.Remarks;
            // RelativeProductRowID is what PackageModel uses to match procedures to this product.
            Product.RelativeProductRowID = detail.RelativeProductRowID; 
        }
        /// <summary>
        /// Copies one material row. A missing MUnitRate defaults to 1, while other missing numbers
        /// default to 0 and FloatUID to -1.
        /// </summary>
        public void PackageDetailData(SelfMadeTaskBillDetail_SaveDto material, WholeSelfMadeTaskMaterialBillModel detail)
        {
            material.PID = detail.PID;
            material.KID = detail.KID;
            material.CargoID = detail.CargoID;
            material.WID = detail.WID;
            material.ItemID = detail.ItemID;
            material.FloatUID = detail.FloatUID ?? -1;
            material.FloatQty = detail.FloatQty ?? 0;
            material.FloatUnitRate = detail.FloatUnitRate ?? 0;
            material.ProcedureID = detail.ProcedureID;
            material.ProduceDate = detail.ProduceDate;
            material.ValidDate = detail.ValidDate;
            // Goods number and remarks come from the material-specific columns, not from the
            // product ones.
            material.GoodsNumber = detail.GoodsNumber_Material;
            material.MUnitRate = detail.MUnitRate ?? 1;
            material.UID = detail.UID ?? 0;
            material.MUID = detail.MUID ?? 0;

            material.Qty = detail.Qty ?? 0;
            material.MQty = detail.MQty ?? 0;
            material.Remarks = detail.Remarks_Material;
            material.RelativeProductRowID = detail.RelativeProductRowID;
            // A fixed source label marks the row as coming from a whole-bill spreadsheet import.
            material.MaterialSource = "excel整单导入";
        }
        /// <summary>
        /// Copies one procedure row. PID and ProductQty come from the linked product, if there is
        /// one, and not from the procedure's own columns.
        /// </summary>
        public void PackageProcedureData(SelfMadeTaskBillProcedure_SaveDto Procedure, WholeSelfMadeTaskProcedureBillModel detail, SelfMadeTaskBill_Product_SaveDto ProductList)
        {
            if (ProductList != null)
            {
                Procedure.PID = ProductList.PID;
                Procedure.ProductQty = ProductList.Qty; //数量取生产明细数量 
            }
            Procedure.ProcedureID = detail.ProcedureID;
            Procedure.NextProcedureID = detail.NextProcedureID;
            Procedure.WorkGroupID = detail.WorkGroupID;
            Procedure.EID = detail.EID;
            Procedure.WID = detail.WID;
            Procedure.EquipmentID = detail.EquipmentID;
            if (!string.IsNullOrEmpty(detail.StartDate_Procedure))
                Procedure.StartDate = Convert.ToDateTime(detail.StartDate_Procedure);
            if (!string.IsNullOrEmpty(detail.EndDate_Procedure))
                Procedure.EndDate = Convert.ToDateTime(detail.EndDate_Procedure);
            Procedure.PricingType = detail.PricingType;
            // Only an exact match with the fixed literal gives 1. Any other text, including null
            // or extra spaces, gives 0.
            Procedure.AllowOverMove = detail.AllowOverMove == "是" ? 1 : 0;
            Procedure.ProcedureSource = "excel整单导入";
            Procedure.Salary = detail.Salary;
            Procedure.SalaryHor = detail.SalaryHor;
            Procedure.Remarks = detail.Remarks_Procedure;
            Procedure.RelativeProductRowID = detail.RelativeProductRowID;
        }

        /// <summary>
        /// Copies a custom-field row with the same defaults and int truncation as the header custom
        /// fields. It also copies InOrOut, which keeps the three kinds of row apart in the shared
        /// list.
        /// </summary>
        public void ConvertUserDefine(UserDefineBillDetailDto define, WholeUserDefineIndex model)
        {
            define.BillDIY_Ud1 = model.BillDIY_Ud1 ?? "";
            define.BillDIY_Ud2 = model.BillDIY_Ud2 ?? "";
            define.BillDIY_Ud3 = model.BillDIY_Ud3 ?? "";
            define.BillDIY_Ud4 = model.BillDIY_Ud4 ?? "";
            define.BillDIY_Ud5 = model.BillDIY_Ud5 ?? "";
            define.BillDIY_Ud6 = model.BillDIY_Ud6 ?? "";
            define.BillDIY_Ud7 = model.BillDIY_Ud7 ?? "";
            define.BillDIY_Ud8 = model.BillDIY_Ud8 ?? "";
            define.BillDIY_Ud9 = model.BillDIY_Ud9 ?? "";
            define.BillDIY_Ud10 = model.BillDIY_Ud10 ?? "";
            define.BillDIY_Ud11 = model.BillDIY_Ud11 ?? "";
            define.BillDIY_Ud12 = model.BillDIY_Ud12 ?? "";
            define.BillDIY_Ud13 = model.BillDIY_Ud13 ?? "";
            define.BillDIY_Ud14 = model.BillDIY_Ud14 ?? "";
            define.BillDIY_Ud15 = model.BillDIY_Ud15 ?? "";
            define.BillDIY_Ud16 = model.BillDIY_Ud16 ?? default(decimal?);
            define.BillDIY_Ud17 = model.BillDIY_Ud17 ?? default(decimal?);
            define.BillDIY_Ud18 = model.BillDIY_Ud18 ?? default(decimal?);
            define.BillDIY_Ud19 = model.BillDIY_Ud19 ?? default(decimal?);
            define.BillDIY_Ud20 = model.BillDIY_Ud20 ?? default(decimal?);
            define.BillDIY_Ud21 = model.BillDIY_Ud21 ?? default(decimal?);
            define.BillDIY_Ud22 = model.BillDIY_Ud22 ?? default(decimal?);
            define.BillDIY_Ud23 = model.BillDIY_Ud23 ?? default(decimal?);
            define.BillDIY_Ud24 = model.BillDIY_Ud24 ?? default(decimal?);
            define.BillDIY_Ud25 = model.BillDIY_Ud25 ?? default(decimal?);
            define.BillDIY_Ud26 = (int?)(model.BillDIY_Ud26 ?? default(decimal?));
            define.BillDIY_Ud27 = (int?)(model.BillDIY_Ud27 ?? default(decimal?));
            define.BillDIY_Ud28 = (int?)(model.BillDIY_Ud28 ?? default(decimal?));
            define.BillDIY_Ud29 = (int?)(model.BillDIY_Ud29 ?? default(decimal?));
            define.BillDIY_Ud30 = (int?)(model.BillDIY_Ud30 ?? default(decimal?));
            define.BillDIY_Ud32 = model.BillDIY_Ud32 ?? default(string);
            define.InOrOut = model.InOrOut;
        }
        #endregion
        /// <summary>
        /// Returns the default cargo type for warehouse kid, using a parameterised query. It
        /// returns null when that warehouse has no default cargo type.
        /// </summary>
        public CargoStockDto GetDefaultCargo(int kid, IDbContext db)
        {
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            return db.Query<CargoStockDto>(
                    sql,
                     new
                     {
                         kid = kid
                     }
                ).FirstOrDefault();
        }

        /// <summary>
        /// Produces one ResultData per detail row of each bill, with the bill's 1-based position as
        /// RowID, so a bill with DetailNum 3 at position 2 gives three entries with RowID 2. Verify
        /// writes ErrMsg and ErrNum back into the models.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            var output = new List<ResultData>();
            var dtoList = data as List<WholeSelfMadeTaskIndexModel>;
            int rowIndex = 1;
            foreach (WholeSelfMadeTaskIndexModel dto in dtoList)
            {
                // Materials are checked only when the products pass, so each bill reports at most
                // one failure.
                if (string.IsNullOrEmpty(dto.ErrMsg))
                {
                    //表体自建检测
                    var orderDetail = VerifyDetaiData(dto.Details, dto);
                    dto.ErrMsg = orderDetail == null ? "" : orderDetail.ErrorMessage;
                    // AddValidResult first removes this RowID's entries, so the material check
                    // below replaces the product check's results and does not add to them.
                    AddValidResult(output, orderDetail, rowIndex, dto.DetailNum, dto.ErrNum);
                    if (string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        //表体指定检测
                        var materialDetail = VerifyMaterialDetaiData(dto.Material, dto);
                        dto.ErrMsg = materialDetail == null ? "" : materialDetail.ErrorMessage;
                        AddValidResult(output, materialDetail, rowIndex, dto.DetailNum, dto.ErrNum);
                    }
                }
                else
                {
                    for (int i = 0; i < dto.DetailNum; i++)
                    {
                        // For a bill already marked in error, when ErrNum is set only the entry at
                        // position ErrNum carries the specific message, and the rest get the
                        // generic one. With DetailNum 3 and ErrNum 1 the result is generic,
                        // specific, generic.
                        var msg = dto.ErrNum!=null?"导入验证失败!" : dto.ErrMsg; ;
                        if (dto.ErrNum != null && i == dto.ErrNum)
                        {
                            msg = dto.ErrMsg;
                        }

                        var item = new ResultData(rowIndex, -2, msg);
                        output.Add(item);
                    }
                }

                rowIndex++;
            }

            return output;
        }


        /// <summary>
        /// Checks each product row with a positive PID. It stops at the first row with an error,
        /// stores that row's 0-based index in ErrNum, and returns the first non-empty error
        /// message. It returns null when every row passes.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeSelfMadeTaskProductBillModel> list, WholeSelfMadeTaskIndexModel dto)
        {
            int rowIndex = 0;
            foreach (var productItem in list)
            {
                if (productItem.PID > 0)
                {
                    // Skipped rows with PID of 0 or less still advance rowIndex, so the 1-based
                    // row number passed here matches the row's place in the spreadsheet list.
                    // Product rows send no production or expiry date.
                    var checkResult = CommonAppValidator.CheckProduceValiGoods(this.dbContext, productItem.PID, "", productItem.GoodsNumber, "", rowIndex + 1);
                    if (checkResult.HasError())
                    {
                        dto.ErrNum = rowIndex;
                        return checkResult.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage)); ;
                    }
                }
                rowIndex++;
            }

            return null;
        }

        /// <summary>
        /// Does the same as the product check for material rows, and also passes the production and
        /// expiry dates with the material goods number.
        /// </summary>
        public ValidationResult VerifyMaterialDetaiData(List<WholeSelfMadeTaskMaterialBillModel> list, WholeSelfMadeTaskIndexModel dto)
        {
            int rowIndex = 0;
            foreach (var productItem in list)
            {
                if (productItem.PID > 0)
                {
                    var checkResult = CommonAppValidator.CheckProduceValiGoods(this.dbContext, productItem.PID, productItem.ProduceDate, productItem.GoodsNumber_Material, productItem.ValidDate, rowIndex + 1);
                    if (checkResult.HasError())
                    {
                        dto.ErrNum = rowIndex;
                        return checkResult.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                    }
                }
                rowIndex++;
            }

            return null;
        }
        /// <summary>
        /// Replaces any earlier entries for rowId with detailNum new ones: code 0 and no message
        /// when input is null, otherwise code -2. When errorNum is set, only position errorNum gets
        /// input's message and the rest get the generic text. When errorNum is null, all of them
        /// get input's message.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum,int? errorNum)
        {
            foreach (var item in output.Where(s => s.RowID == rowId).ToList())
                output.Remove(item);
            if (input == null)
            { for (int k = 0; k < detailNum; k++) output.Add(new ResultData(rowId, 0, "")); }
            else
            {
                for (int k = 0; k < detailNum; k++) output.Add(new ResultData(rowId, -2,
                    errorNum!=null? (k == errorNum ? input.ErrorMessage : "导入验证失败") : input.ErrorMessage));
            }
        }
    }
}
