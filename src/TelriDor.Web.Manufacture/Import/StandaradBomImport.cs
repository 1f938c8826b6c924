/*
 * Validates and saves standard bills of materials (BOMs) imported from an Excel sheet. LoadVerify
 * adds a RequireQtyStr column and runs shared and user-defined column checks. It then groups the
 * sheet into one hash per BOM, holding material, side-product and process lists plus a MaxRow
 * count. SaveExcelData walks those hashes inside one database context and checks each BOM in turn:
 * the header in HeadProcess, then material, side-product and process rows, process cycles and the
 * BOM type. It then hands the BOM to the domain service to save. Any failure is caught per BOM and
 * becomes error results for that BOM's sheet lines, so later BOMs still import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Import.Model;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using DbType = System.Data.DbType;





namespace TelriDor.Web.Manufacture.Import
{
    /// <summary>
    /// Registered with the container under this name. The base class receives the connection string
    /// and "-1".
    /// </summary>
    [IocServiceNamed("StandaradBomImport")]
    public class StandaradBomImport : BaseExcelTransfer, IExcelTransfer, ITransientDependency
    {

        /// <summary>
        /// 0 rejects any BOM whose code (or name) already exists. Any other value lets a row match
        /// one existing, unaudited BOM and copies its BomId onto the bill.
        /// </summary>
        private int importmode;
        /// <summary>
        /// Used only when importmode is not 0. 1 matches the existing BOM by BomName; any other
        /// value matches by BomCode.
        /// </summary>
        private int dropmode;
        /// <summary>
        /// BaseInfoKey chooses lookup by code or by name for every base-data query. The same
        /// instance is passed to the product lookup and number checks.
        /// </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();
        private readonly Galbenia.AutoMappers.ICreateMapper mapper;

        /// <summary>
        /// The three int arguments are stored as they are; baseinfokey is cast straight to the
        /// BaseInfoCheckerKey enum without a range check.
        /// </summary>
        public StandaradBomImport(string connectionString,int importmode,int dropmode,int baseinfokey)
            : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
            // The lookup SQL below sends this enum as @type. A value of 0 matches usercode and 1
            // matches fullname, so only those two values find anything.
            _configInfo.BaseInfoKey = (BaseInfoCheckerKey)baseinfokey;
            mapper = Manger.Resolve<Galbenia.AutoMappers.ICreateMapper>();
        }

        /// <summary>
        /// 导入后续操作
        /// </summary>
        public void AfterLoad()
        {
        }

        /// <summary>
        ///读取Excel源数据及验证
        /// </summary>
        /// <param name="excelData">excel</param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {

            // An empty or missing sheet yields null rather than an empty list, so callers must
            // handle null.
            if (excelData == null || excelData.Rows.Count <= 0)
            {
                return null;
            }

            // Added before the checks so that fillRowData has a RequireQtyStr cell to write on
            // every row.
            DataColumn dc = new DataColumn("RequireQtyStr", typeof(string));
            excelData.Columns.Add(dc);

            #region 公共检查

            // The shared pre-check result dt feeds only the user-defined field checks. The three
            // conversions below read excelData itself.
            DataTable dt = DataPreCheck( excelData, columns);
            CheckUserDefine(dt, columns, 800100, 0, "产成品", "ProductionCode");
            CheckUserDefine(dt, columns, 800100, 1, "副产品", "SideProductCode");
            CheckUserDefine(dt, columns, 800100, 2, "物料", "MaterialCode");

            CheckUserDefine(dt, columns, 800301, 0, "工序流程", "ProcedureInfo");
            #endregion


            // Each conversion yields one hash per BOM, with that BOM's rows gathered into a list
            // under the given key.
            List<IHashObject> resultList1 = ExcelDataConvert.MultiRowToSingleRowByNewRule<BomIndexTranferModel, BomDetailModel>(excelData, "DetailInfo", ExcelType.StandaradBom);

            #region 副产便利信息
            List<IHashObject> resultList2 = ExcelDataConvert.MultiRowToSingleRowByNewRule<BomIndexTranferModel, BomSideProductModel>(excelData, "SideProductInfo", ExcelType.StandaradBom);
            #endregion

            #region 工序信息
            List<IHashObject> resultList3 = ExcelDataConvert.MultiRowToSingleRowByNewRule<BomIndexTranferModel, BomProcedureModel>(excelData, "procedureinfo", ExcelType.StandaradBom);
            #endregion

            // This relies on all three conversions returning BOMs in the same order and count.
            // Index i must refer to the same BOM in resultList1, resultList2 and resultList3. The
            // side-product and process lists are copied under lower-case keys, because
            // SaveExcelData reads them by those keys.
            for (int i = 0; i < resultList1.Count; i++)
            {
                IHashObject mm1 = resultList1[i];
                List<BomDetailModel> v1 = mm1.GetValue<List<BomDetailModel>>("DetailInfo");
                List<BomSideProductModel> v2 = resultList2[i].GetValue<List<BomSideProductModel>>("SideProductInfo");
                List<BomProcedureModel> v3 = resultList3[i].GetValue<List<BomProcedureModel>>("procedureinfo");
                ((IDictionary<string, object>)mm1)["sideproductinfo"] = v2;
                ((IDictionary<string, object>)mm1)["procedureinfo"] = v3;

                // MaxRow is the largest of the three list lengths. For example, 3 materials, 1
                // side product and 2 processes give MaxRow 3, the number of sheet lines the BOM
                // spans.
                int max = 0;
                if (v1.Count >= v2.Count && v1.Count >= v3.Count)
                {
                    max = v1.Count;
                }
                else if (v2.Count >= v1.Count && v2.Count >= v3.Count)
                {
                    max = v2.Count;
                }
                else
                {
                    max = v3.Count;
                }
                ((IDictionary<string, object>)mm1)["MaxRow"] = max;
            }

            // Only resultList1 is returned; the other two lists live on as entries inside its
            // hashes.
            return resultList1;
        }

        /// <summary>
        /// Fills RequireQtyStr for display as quantity × (1 + loss rate / 100), rounded by the
        /// quantity digit setting. For example, quantity 10 with loss rate 5 gives 10.5. A
        /// non-numeric or empty loss rate leaves the cell empty, and a non-numeric quantity leaves
        /// it untouched.
        /// </summary>
        public override void fillRowData(DataRow dr)
        {
            // The pattern accepts an optional minus sign, digits, and an optional point with more
            // digits, such as "10", "-2.5" or "7.". It rejects ".5", "1e3" and blanks.
            string str = "^-?[0-9]+\\.?[0-9]*$";
            if (!string.IsNullOrEmpty(dr["MaterialQty"].ToString()) && Regex.IsMatch(dr["MaterialQty"].ToString(), str))
            {
                var qty = Convert.ToDecimal(dr["MaterialQty"].ToString());
                var lossratestr = dr["LossRateStr"].ToString();
                if (!string.IsNullOrEmpty(lossratestr))
                {
                    if (Regex.IsMatch(lossratestr, str))
                    {
                        decimal lossrate = Convert.ToDecimal(lossratestr);
                        decimal qtystr = DigitConfigSetting.FormattingData(qty * (decimal.One + lossrate / 100), DigitType.Qty);
                        dr["RequireQtyStr"] = qtystr;
                    }
                    else
                    {
                        dr["RequireQtyStr"] = "";
                    }
                }
                else
                {
                    lossratestr = "";
                    dr["RequireQtyStr"] = lossratestr;
                }
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Only failed BOMs add entries; a BOM that saves successfully adds nothing to the
            // result.
            List<ResultData> importResult = new List<ResultData>();
            _configInfo.SetBillType(ExcelType.StandaradBom);
            int row = 0;
            string mes = string.Empty;
            int resultid = 0;
            // errorcode, mes and resultid carry the outcome of the current BOM from its try or
            // catch block into its finally block.
            int errorcode = GlobalHandleResult.Success;

            // The new context is stored in the inherited IDbContext, so every helper below
            // (HeadProcess, lookups, doSaveBomType, the log) runs on this same connection.
            using (var db_this = IDbContext = DbContextFacotry.Create())
            {
                #region 保存数据
                foreach (IHashObject mm in excelData)
                {
                    // The header is mapped from the hash. Index-level user-defined fields are read
                    // from keys with the "BillDIY_" prefix.
                    BomIndexEntity bill = mm.HashObjectConvertEntity<BomIndexEntity>();
                    bill.UserDefineIndex = ExcelDataConvert.HashObjectToModelOther<UserDefineBillIndexEntity>(mm,"Index", "BillDIY_");
                    // The child lists start empty and are filled only by the sections below, so a
                    // BOM that fails part way keeps nothing from earlier BOMs.
                    bill.Detail = new List<BomDetailEntity>();
                    bill.SideProducts = new List<BomSideProductEntity>();
                    bill.Procedures = new List<BomProcedureEntity>();
                    bill.UserDefineDetail = new List<UserDefineBillDetailEntity>();
                    bill.UserDefineProcedures = new List<UserDefineBillDetailEntity>();
                    bill.UserDefineSideProducts = new List<UserDefineBillDetailEntity>();
                    try
                    {
                        // An error already attached during loading fails the whole BOM. Because it
                        // is a plain Exception, its message lands on the BOM's first line.
                        if (!string.IsNullOrEmpty(mm.GetValue<string>("ErrMsg", "")))
                        {
                            throw new Exception(mm.GetValue<string>("ErrMsg", ""));
                        }
                        // This resets errorcode after a previous BOM failed. It is reached only
                        // when the hash carries no load error; otherwise the catch sets the error
                        // code anyway.
                        errorcode = BillConst.State.Success;
                        #region 表头
                        // HeadProcess must run first. It sets PId, which BodyProcess and
                        // SideProductProcess compare against, and ProcedureType, which the detail
                        // and process steps branch on.
                        HeadProcess(mm, bill);
                        #endregion

                        #region 明细
                        List<BomDetailModel> details = mm.GetValue<List<BomDetailModel>>("DetailInfo").ToList<BomDetailModel>();
                        // At least one material line is required; a BOM with no materials fails
                        // here.
                        if (details == null || details.Count <= 0) throw new Exception("物料信息不能为空！");
                        int detailrow = 0;

                        foreach (BomDetailModel detail in details)
                        {
                            // Under "no process flow" (type 1), any process named on a material
                            // line is blanked. This way BodyProcess skips the process lookup, and
                            // CheckMaterProcedure never sees it.
                            if (bill.ProcedureType == 1)
                            {
                                detail.ProcedureFullName = "";
                            }
                            BodyProcess(detail, bill.PId);
                            // The same __RowIndex is set on the detail and on its user-defined
                            // twin, which pairs them by position when saved.
                            detail.__RowIndex = detailrow;
                            bill.Detail.Add(detail);
                            var udd = ExcelDataConvert.ModelToModelOther<BomDetailModel, Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>(detail, "Detail", "BillDIY_");
                            udd.__RowIndex = detailrow;
                            bill.UserDefineDetail.Add(udd);
                            detailrow++;
                        }
                        #endregion

                        #region 副产品
                        // Side products are processed only when the feature is enabled. Otherwise
                        // bill.SideProducts stays empty even if the sheet has side-product lines.
                        if (UserConfigSetting.allowsideproductfunction)
                        {
                            List<BomSideProductModel> sidedetails = mm.GetValue<List<BomSideProductModel>>("sideproductinfo").ToList<BomSideProductModel>();
                            detailrow = 0;
                            foreach (BomSideProductModel sideproduct in sidedetails)
                            {
                                SideProductProcess(sideproduct, bill.PId);
                                sideproduct.__RowIndex = detailrow;
                                bill.SideProducts.Add(sideproduct);
                                var udd = ExcelDataConvert.ModelToModelOther<BomSideProductModel, Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>(sideproduct, "SideProduct", "BillDIY_");
                                udd.__RowIndex = detailrow;
                                bill.UserDefineSideProducts.Add(udd);
                                detailrow++;
                            }

                            // Each rate is already limited to 0–100 by RateCheck, but the total
                            // must also stay in 0–100. For example, 60 and 50 each pass but sum to
                            // 110 and fail. Blank rates were set to "0" in SideProductProcess, so
                            // decimal.Parse sees a number.
                            if (sidedetails.Sum(a => decimal.Parse(a.SideProductShareRate)) > 100 || sidedetails.Sum(a => decimal.Parse(a.SideProductShareRate)) < 0)
                            {
                                throw new Exception("成本比例分摊之和应该为【0-100】！");
                            }
                        }
                        #endregion

                        #region 工序信息
                        if (UserConfigSetting.allowprocessfunction)
                        {
                            // Types 2 (strict) and 3 (non-strict) take process lines. Type 1 takes
                            // the else branch, where any process line is an error.
                            if (bill.ProcedureType != 1)
                            {
                                List<BomProcedureModel> procedures = mm.GetValue<List<BomProcedureModel>>("procedureinfo").ToList<BomProcedureModel>();

                                // Strict and non-strict modes need at least one line with a
                                // process name filled in.
                                if (!procedures.Any(a => !string.IsNullOrEmpty(a.ProcedureInfo)) && bill.ProcedureType > 1)
                                    throw new Exception("工序管理是【严格】或【非严格】必须要填写加工工序信息！");

                                //加工id不为空，下一道工序id没有的情况下自动将下一道工序补全
                                if (procedures.Count(t => string.IsNullOrEmpty(t.NextProcedureInfo)) != 1)
                                {
                                    // This step runs only when the number of lines with a blank
                                    // next process is not exactly one. Each blank next process
                                    // except the last line's is filled with the following line's
                                    // process. For example, lines A, B and C, all blank, become
                                    // A→B, B→C, and C stays last.
                                    for (int i = 0; i < procedures.Count; i++)
                                    {
                                        if (string.IsNullOrEmpty(procedures[i].NextProcedureInfo) && i != (procedures.Count - 1))
                                        {
                                            procedures[i].NextProcedureInfo = procedures[i + 1].ProcedureInfo;
                                        }
                                    }
                                }

                                // Process names must be unique within a BOM. Several lines with a
                                // blank name also count as duplicates of one another.
                                if (procedures.GroupBy(a => a.ProcedureInfo).Where(a => a.Count() > 1).Any())
                                {
                                    throw new Exception("“加工工序信息”在同一bom里面不允许重复！");
                                }

                                int procedurerow = 0;
                                foreach (var procedure in procedures)
                                {
                                    // The next process must name another line of this BOM, so the
                                    // chain cannot leave the BOM. A MessageException puts the
                                    // message on that line.
                                    if (!string.IsNullOrEmpty(procedure.NextProcedureInfo) && !procedures.Any(t => t.ProcedureInfo == procedure.NextProcedureInfo))
                                        throw new MessageException(procedure.RowId, "下一道工序必须存在于工序");
                                    ProcedureProcess(procedure);
                                    procedure.__RowIndex = procedurerow;
                                    bill.Procedures.Add(procedure);
                                    var udd = ExcelDataConvert.ModelToModelOther<BomProcedureModel, Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>(procedure, "Procedure", "BillDIY_");
                                    udd.__RowIndex = procedurerow;
                                    bill.UserDefineProcedures.Add(udd);
                                    procedurerow++;
                                }

                                // Each process is tried as a start point, with a fresh visited
                                // list. A single cycle anywhere rejects the BOM, because
                                // IsProcedureCircular returns false on a cycle.
                                if (bill.Procedures.Count > 1)
                                {
                                    //定义字典表，键为工序ID，值为集合，存放键为值的工序相关的工序）
                                    Dictionary<int, List<int>> procedures1 = bill.Procedures.ToDictionary(a => a.ProcedureID, a => new List<int>());

                                    //判断循环是否存在
                                    foreach (var item in procedures1)
                                    {
                                        //调用判断循环是否存在的方法
                                        if (!IsProcedureCircular(bill.Procedures, item.Key, item.Value))
                                        {
                                            throw new Exception("工序流程循环调用！无法保存！请重新更改流程调用");
                                        }
                                    }
                                }

                                //验证((物料和产成品)工序基础资料)
                                if (bill.ProcedureType == 2)
                                {
                                    CheckMaterProcedure(bill);//严格模式的工序必须在工序流程
                                }
                            }
                            else
                            {
                                List<BomProcedureModel> procedures = mm.GetValue<List<BomProcedureModel>>("procedureinfo").ToList<BomProcedureModel>();
                                // With "no process flow", even one process line fails the BOM
                                // instead of being ignored.
                                if (procedures.Any())
                                    throw new Exception("存在加工工序信息，工序流程管理必须选择【严格】或【非严格】工序流程管理！");
                            }
                        }
                        #endregion

                        #region BOM类型
                        // A blank BOM type defaults to BomTypeId 2. A filled one is looked up, or
                        // created, by its full name.
                        if (string.IsNullOrEmpty(mm.GetValue<string>("BomType")))
                            bill.BomTypeId = 2;
                        else
                        {
                            doSaveBomType(mm.GetValue<string>("BomType"), bill);
                        }
                        #endregion

                        #region 保存BOM明细
                        // The domain service does the actual save. A reply of type WithError is
                        // turned into an exception, so it is reported like any other failure of
                        // this BOM.
                        var result = Manger.Resolve<IBomDomainService>().Save(bill);
                        if (result.Type == MsgType.WithError)
                        {
                            throw new Exception(result.Message);
                        }
                        // The import is logged against the saved BomId on the same context.
                        BomOperationLogHandler.RecordBillOperationLog(new List<int>() { bill.BomId }, 0, BomOperationType.ExcelImport, IDbContext);
                        #endregion

                    }
                    catch (MessageException ex)
                    {
                        // resultid takes the exception's Code. The finally block compares it with
                        // the BOM's first sheet line to choose which line shows the message.
                        mes = "导入失败：" + ex.Message;
                        resultid = ex.Code;
                        errorcode = GlobalHandleResult.ImportDataValidationError;
                    }
                    catch (Exception ex)
                    {
                        mes = "导入失败：" + ex.Message;
                        // -1 marks a BOM-level failure, so the message goes on the BOM's first
                        // line.
                        resultid = -1;
                        errorcode = GlobalHandleResult.ImportDataValidationError;
                    }
                    finally
                    {
                        // Each BOM takes at least one sheet line. A MaxRow of 0 still counts as
                        // one line, so row stays in step with the sheet.
                        int linecount = bill.MaxRow == 0 ? 1 : bill.MaxRow;
                        if(errorcode==GlobalHandleResult.ImportDataValidationError)
                        {
                            for (int j = 0; j < linecount; j++)
                            {
                                string errormsg = "导入验证失败！";
                                // For example, a BOM starting at row 5 with MaxRow 3 whose
                                // MessageException has Code 6 gives j = 1 the message. Rows 5 and
                                // 7 get the generic "导入验证失败！". With resultid -1, only row 5 gets
                                // the message.
                                if (resultid == -1 && j == 0 || (j == resultid - row))
                                {
                                    errormsg = mes;
                                }
                                var errdata = new ResultData //错误数据
                                { RowID = row + j, ReturnID = GlobalHandleResult.ImportDataValidationError, ErrMsg = errormsg };
                                importResult.Add(errdata);


                            }
                        }
                        // This advances past this BOM's lines whether it succeeded or failed.
                        row += linecount;
                    }
                }
                #endregion
            }
            return importResult;
        }

        //处理BOM类型
        private void doSaveBomType(string BomType,BomIndexEntity bill)
        {
            //开始处理bom类型
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BomType", BomType);
            // Matching is by exact full name; the first row found wins.
            var bomtypekey = IDbContext.SelectFirstRow(@"SELECT BomTypeID, FullName FROM dbo.Bas_BomType WHERE FullName = @BomType", p);
            if (bomtypekey != null)
            {
                // An existing type reuses its id.
                bill.BomTypeId = bomtypekey.GetValue("bomtypeid", 0);
            }
            else
            {
                SqlDbParameters pa = new SqlDbParameters();
                pa.Add("@ParBomTypeId", 1);
                pa.Add("@FullName", BomType);
                pa.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                // An unknown type is created through the stored procedure, under parent type 1,
                // inside the context's current transaction. The new id comes back in the output
                // parameter @returnValue.
                IDbContext.Execute("GP_InsertBomType", pa, IDbContext.Transaction, null, CommandType.StoredProcedure);
                bill.BomTypeId = pa.Get<int>("@returnValue");
            }
        }

        //物料、产成品在严格工序流程管理下，相关的工序必须在工序流程列表里
        private void CheckMaterProcedure(BomIndexEntity bill)
        {
            // Only material lines that name a process are checked, each against the process IDs of
            // this BOM's flow. In type 1 these names were already blanked, and this method runs
            // only for type 2.
            foreach (var mater in bill.Detail.Where(t => !string.IsNullOrEmpty(t.ProcedureFullName)).ToList())
            {
                if (!bill.Procedures.Any(t => t.ProcedureID == mater.ProcedureID))
                {
                    throw new Exception("验证失败：严格工序流程管理模式下物料信息中的工序必须在工序流程中");
                }
            }
        }

        //表头处理
        private void HeadProcess(IHashObject row, BomIndexEntity bill)
        {
            string msg = string.Empty;
            // BomCode and BomName are both required, whatever the import mode.
            if (string.IsNullOrEmpty(row.GetValue<string>("BomCode", ""))) throw new Exception("验证失败：请录入BOM编号");
            if (string.IsNullOrEmpty(row.GetValue<string>("BomName", ""))) throw new Exception("验证失败：请录入BOM名称");
            //检查BOM是否已经存在
            if (importmode==0)
            {
                // New-only mode: an existing BOM with the same code blocks the import. Unless
                // EqualProName is set, an existing BOM with the same name blocks it too.
                SqlDbParameters paras = new SqlDbParameters();
                string strsql = string.Empty;
                if (TelriDor.Web.Config.UserConfigSetting.EqualProName)
                {
                    strsql = "SELECT BomID,BomCode FROM dbo.Bas_BomIndex WHERE BomCode = @BomCode";
                }
                else
                {
                    strsql = "SELECT BomID,BomCode,BomName FROM dbo.Bas_BomIndex WHERE BomCode = @BomCode or BomName = @BomName";
                    paras.Add("@BomName", row.GetValue<string>("BomName", ""));
                   
                }
                paras.Add("@BomCode", row.GetValue<string>("BomCode", ""));
                var bomisexist = IDbContext.SelectFirstRow(strsql, paras);
                if (bomisexist != null)
                {
                    // The message says 编号 (code) when the found row's code equals the input code;
                    // otherwise the clash must be on the name, so it says 名称 (name).
                    string tip = bomisexist.GetValue<string>("bomcode", "") == row.GetValue<string>("BomCode", "") ? "编号" : "名称";
                    throw new Exception($"验证失败：您填写的Bom{tip}已存在，不能导入！");
                }
            }
            else
            {
                SqlDbParameters paras = new SqlDbParameters();
                var strsql = "SELECT BomID,IfAudit FROM dbo.Bas_BomIndex WHERE BomCode = @BomCode";
                // In the reuse mode, the match column depends on dropmode; both parameters are
                // always added.
                if(dropmode==1)
                    strsql = "SELECT BomID,IfAudit FROM dbo.Bas_BomIndex WHERE BomName = @BomName";
                paras.Add("@BomCode", row.GetValue<string>("BomCode", ""));
                paras.Add("@BomName", row.GetValue<string>("BomName", ""));
                var bomisexist = IDbContext.Select(strsql, paras);
                if (bomisexist != null && bomisexist.Count > 0)
                {
                    // More than one match is ambiguous, so the BOM is rejected instead of picking
                    // one.
                    if (bomisexist.Count > 1)
                    {
                        throw new Exception($"验证失败：您填写的Bom{(dropmode==0?"编号":"名称")}存在多行重复，不能覆盖！");
                    }
                    // An audited BOM (IfAudit 1) cannot be replaced.
                    if (bomisexist.First().GetValue<int>("ifaudit", 0) == 1)
                    {
                        throw new Exception($"验证失败：您填写的Bom{(dropmode == 0 ? "编号" : "名称")}已被审核，不能覆盖！");
                    }
                    // A single unaudited match passes its BomId to the save; with no match, BomId
                    // stays as mapped from the hash.
                    bill.BomId = bomisexist.First().GetValue<int>("bomid", 0);
                }
            }

            // The product lookup fills PId and ItemId on idxmodel. It returns null on success and
            // an object carrying errorMsg on failure.
            BomIndexModel idxmodel = new BomIndexModel { ProductionCode= row.GetValue<string>("ProductionCode", ""), ItemCode= row.GetValue<string>("ItemCode", "") };
            ManufacturePtypeProcess productionprocess = new ManufacturePtypeProcess(IDbContext, _configInfo);
            var result = productionprocess.PtypeInfo(idxmodel, "ProductionCode", false);
            if (result != null)
            {
                throw new Exception($"产成品{result.errorMsg}");
            }
            bill.PId = idxmodel.PId;
            bill.ItemId = idxmodel.ItemId;

            //检查产成品数量
            if (!string.IsNullOrEmpty(row.GetValue<string>("ProductionQty", "")))
            {
                string pro = row.GetValue<string>("ProductionQty", "");
                // QtyCheck returns null when the value is valid. The quantity must be numeric,
                // greater than zero and within the configured digits and maximum.
                msg = QtyCheck(pro, "产成品数量");
                if (!string.IsNullOrEmpty(msg)) throw new Exception(msg);
                bill.Qty = Convert.ToDecimal(pro);
            }
            else
            {
                throw new Exception("验证失败：产成品数量为空，不能导入！！");
            }

            //检查定额工时
            if (!string.IsNullOrEmpty(row.GetValue<string>("FixedTimeStr", "")))
            {
                // Fixed hours must match the same numeric pattern, have at most 4 decimals and not
                // be negative; blank means 0.
                string str = "^-?[0-9]+\\.?[0-9]*$";
                if (!Regex.IsMatch(row.GetValue<string>("FixedTimeStr", ""), str))
                {
                    throw new Exception("“定额工时”必须为数字类型！");
                }
                decimal fixedTime = row.GetValue<decimal>("FixedTimeStr", 0);
                CalculationProcess calculationProcess = new CalculationProcess(IDbContext, null);
                CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Qty;
                if (!calculationProcess.CheckNumberLength(fixedTime, numberType, 4))
                {
                    throw new Exception("“定额工时”小数位数不能大于4位!");
                }
                if (fixedTime < 0)
                {
                    throw new Exception("“定额工时”必须是大于0的数字！");
                }
                bill.FixedTime = fixedTime;
            }
            else
            {
                bill.FixedTime = 0;
            }

            //检查工序流程管理
            if (!string.IsNullOrEmpty(row.GetValue<string>("ProcedureType", "")))
            {
                var tip = row.GetValue<string>("ProcedureType", "");
                // Only the three exact texts are accepted. They map to 1 (无), 2 (严格) and 3 (非严格);
                // blank means 1.
                if (tip != "无工序流程管理" && tip != "严格工序流程管理" && tip != "非严格工序流程管理")
                    throw new Exception("工序流程管理必须在‘无工序流程管理’、‘严格工序流程管理’、‘非严格工序流程管理’中选择！");
                bill.ProcedureType = tip == "无工序流程管理" ? 1 : tip == "严格工序流程管理" ? 2 : 3;
            }
            else
            {
                bill.ProcedureType = 1;
            }
        }
        /// <summary>
        /// Checks and fills one material line: the load error, the material lookup, self-reference,
        /// BOM cycles, quantity, process, loss rate and required quantity. It throws
        /// MessageException with the line's RowId so that the error lands on that line.
        /// </summary>
        private void BodyProcess(BomDetailModel detail, int ProductionPid)
        {
            // A load error on this line stops the whole BOM at this line.
            if (!string.IsNullOrEmpty(detail.ErrMsg))
            {
                throw new MessageException(detail.RowId, detail.ErrMsg);
            }
            string msg = string.Empty;

            //检查物料
            ManufacturePtypeProcess materialprocess = new ManufacturePtypeProcess(IDbContext, _configInfo);
            var result = materialprocess.PtypeInfo(detail, "MaterialCode", true);
            if (result != null)
            {
                throw new MessageException(detail.RowId, $"物料{result.errorMsg}");
            }

            // A material equal to the finished product is rejected at once; deeper loops are left
            // to CheckRepeat.
            if (detail.PId == ProductionPid)
            {
                throw new MessageException(detail.RowId, $"商品已作为物料，系统不允许产成品和物料相同。");
            }
            // This catches indirect loops, such as a material whose own BOM tree already contains
            // this finished product.
            if (CheckRepeat(detail.PId, ProductionPid))
            {
                throw new MessageException(detail.RowId, $"物料与产成品形成了循环调用。");
            }

            //检查物料数量
            msg = QtyCheck(detail.MaterialQty, "物料数量");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(detail.RowId, msg);
            }
            // QtyCheck has already confirmed the text is numeric and positive, so this conversion
            // cannot fail on format.
            detail.Qty = Convert.ToDecimal(detail.MaterialQty);

            //判断工序
            if (UserConfigSetting.allowprocessfunction && !string.IsNullOrEmpty(detail.ProcedureFullName))
            {

                // Only leaf processes (sonnum=0) match. Matching is by usercode or fullname, as
                // BaseInfoKey selects.
                var procedureresult = IDbContext.SelectFirstRow(@"select * from Bas_Procedure where sonnum=0 and ((usercode=@procedureinfo and @type=0) or (fullname=@procedureinfo and @type=1))", new
                {
                    procedureinfo = detail.ProcedureFullName,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(detail.RowId, (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode ? "按编号匹配导入情况下：" : "按名称匹配导入情况下：") +
                                                                "工序信息错误，请确认后重试！");
                }
                else
                {
                    detail.ProcedureID = procedureresult.GetValue<int>("procedureid", 0);
                }
            }
            //检查损耗率
            if (!string.IsNullOrEmpty(detail.LossRateStr))
            {
                // RegexLossrate throws for non-numeric or negative values and too many decimals,
                // so the conversion below sees a valid number.
                RegexLossrate(detail.LossRateStr, detail.RowId);//检查损耗率
                detail.LossRate = Convert.ToDecimal(detail.LossRateStr);
            }
            else
            {
                detail.LossRate = 0;
            }
            //计算需求数量
            detail.RequireQty = DigitConfigSetting.FormattingData(detail.Qty * (decimal.One + detail.LossRate / 100), DigitType.Qty);
            // Remarks never stay null; a missing remark becomes "".
            detail.Remarks = detail.MaterialRemarks ?? "";
        }
        /// <summary>
        /// Checks and fills one side-product line the same way as BodyProcess. It has no self or
        /// cycle checks and adds a share rate validated by RateCheck.
        /// </summary>
        private void SideProductProcess(BomSideProductModel sideProduct, int ProductionPid)
        {
            if (!string.IsNullOrEmpty(sideProduct.ErrMsg))
            {
                throw new MessageException(sideProduct.RowId, sideProduct.ErrMsg);
            }
            string msg = string.Empty;


            //检查副产品
            ManufacturePtypeProcess materialprocess = new ManufacturePtypeProcess(IDbContext, _configInfo);
            var result = materialprocess.PtypeInfo(sideProduct, "SideProductCode", true);
            if (result != null)
            {
                throw new MessageException(sideProduct.RowId, $"副产成品{result.errorMsg}");
            }

            //检查副产品数量
            msg = QtyCheck(sideProduct.SideProductQty, "副产成品数量");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(sideProduct.RowId, msg);
            }
            sideProduct.Qty = Convert.ToDecimal(sideProduct.SideProductQty);

            //检查成本分摊比例
            if (string.IsNullOrEmpty(sideProduct.SideProductShareRate))
            {
                // A blank share rate counts as 0%. This also lets the sum check in SaveExcelData
                // parse every rate.
                sideProduct.SideProductShareRate = "0";
            }
            msg = RateCheck(sideProduct.SideProductShareRate, "副产成品成本分摊比例");
            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(sideProduct.RowId, msg);
            }
            // RateCheck has confirmed a number from 0 to 100 within the percentage digits.
            sideProduct.ShareRate = Convert.ToDecimal(sideProduct.SideProductShareRate);
            sideProduct.Remarks = sideProduct.SideProductRemark ?? "";
        }
        /// <summary>
        /// 正则验证物料损耗率
        /// </summary>
        /// <param name="LossRateStr">损耗率原始字符串</param>
        public void RegexLossrate(string LossRateStr, int rowid)
        {
            // Same numeric pattern as the other checks. Zero is allowed, and decimals are limited
            // by the "比例" (percentage) digit setting.
            string str = "^-?[0-9]+\\.?[0-9]*$";
            if (!Regex.IsMatch(LossRateStr, str))
            {
                throw new MessageException(rowid, "损耗率必须为数字类型！");
            }
            if (Convert.ToDecimal(LossRateStr) < 0)
            {
                throw new MessageException(rowid, "损耗率不能为负数！");
            }
            CalculationProcess calculationProcess = new CalculationProcess(IDbContext, null);
            var digitType = DigitType.Percentage;
            if (!calculationProcess.CheckNumberLength(LossRateStr, DigitConfigSetting.GetRountDigit(digitType)))
            {
                throw new MessageException(rowid, "“损耗率”小数位数超过了“比例”设置的小数位数" + DigitConfigSetting.GetRountDigit(digitType) + "位，不能导入！");
            }
        }

        /// <summary>
        /// Resolves one process line's names to IDs: the process, the next process, work group,
        /// workshop, equipment and owner. It also parses the yes/no and pricing fields and checks
        /// the wages. Each lookup uses the same code-or-name rule and skips deleted or non-leaf
        /// rows.
        /// </summary>
        private void ProcedureProcess(BomProcedureModel procedure)
        {
            if (!string.IsNullOrEmpty(procedure.ErrMsg))
            {
                throw new MessageException(procedure.RowId, procedure.ErrMsg);
            }
            // A line with no process name is skipped whole. Its IDs and options stay as mapped.
            if (string.IsNullOrEmpty(procedure.ProcedureInfo))
            {
                return;
            }
            // A process pointing at itself is the shortest cycle, so it is rejected here with a
            // line-level message.
            if (procedure.ProcedureInfo == procedure.NextProcedureInfo)
            {
                throw new MessageException(procedure.RowId, "下一道加工工序不能为自己本身！");
            }
            // This prefix tells the user whether names were matched by code or by name.
            string section = _configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode ? "按编号匹配导入情况下：" : "按名称匹配导入情况下：";
            //检查加工工序信息是否存在
            var procedureresult = IDbContext.SelectFirstRow(@"select * from Bas_Procedure where sonnum=0 and deleted=0 and ((usercode=@procedureinfo and @type=0) or (fullname=@procedureinfo and @type=1))", new
            {
                procedureinfo= procedure.ProcedureInfo,
                type=(int)_configInfo.BaseInfoKey
            });
                
            // An unknown process stops the BOM, with the message on this line.
            if (procedureresult == null)
            {
                throw new MessageException(procedure.RowId, section + "加工工序信息错误，请确认后重试！");
            }
            else
            {
                procedure.ProcedureID = procedureresult.GetValue<int>("procedureid", 0);
            }

            //检查下一道加工工序信息是否存在
            if (!string.IsNullOrEmpty(procedure.NextProcedureInfo))
            {
                // The next process must also exist in the base data; SaveExcelData separately
                // checks that it is in this BOM.
                procedureresult = IDbContext.SelectFirstRow(@"select * from Bas_Procedure where sonnum=0 and deleted=0 and ((usercode=@procedureinfo and @type=0) or (fullname=@procedureinfo and @type=1))", new
                {
                    procedureinfo = procedure.NextProcedureInfo,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(procedure.RowId, section + "下一道工序信息错误，请确认后重试！");
                }
                else
                {
                    procedure.NextProcedureID = procedureresult.GetValue<int>("procedureid", 0);
                }
            }


            //处理工作组
            if (!string.IsNullOrEmpty(procedure.WorkGroupInfo))
            {
                // The optional work group, workshop, equipment and owner columns are looked up
                // only when filled in. A filled name that is not found is an error.
                procedureresult = IDbContext.SelectFirstRow(@"select * from bas_workgroup where sonnum=0 and deleted=0 and ((usercode=@info and @type=0) or (fullname=@info and @type=1))", new
                {
                    info = procedure.WorkGroupInfo,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(procedure.RowId, section + "工作组信息错误，请确认后重试！");
                }
                else
                {
                    procedure.WorkGroupID = procedureresult.GetValue<int>("workgroupid", 0);
                }
            }

            //检查车间是否存在
            if (!string.IsNullOrEmpty(procedure.WorkShopInfo))
            {
                procedureresult = IDbContext.SelectFirstRow(@"select * from Bas_Workshop where sonnum=0 and deleted=0 and ((usercode=@info and @type=0) or (fullname=@info and @type=1))", new
                {
                    info = procedure.WorkShopInfo,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(procedure.RowId, section + "车间信息错误，请确认后重试！");
                }
                else
                {
                    procedure.WID = procedureresult.GetValue<int>("wid", 0);
                }
            }

            //检查设备是否存在
            if (!string.IsNullOrEmpty(procedure.EquipmentInfo))
            {
                procedureresult = IDbContext.SelectFirstRow(@"select * from Bas_Equipment where sonnum=0 and deleted=0 and ((usercode=@info and @type=0) or (fullname=@info and @type=1))", new
                {
                    info = procedure.EquipmentInfo,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(procedure.RowId, section + "设备信息错误，请确认后重试！");
                }
                else
                {
                    procedure.EquipmentID = procedureresult.GetValue<int>("equipmentid", 0);
                }
            }

            //处理负责人
            if (!string.IsNullOrEmpty(procedure.EtypeInfo))
            {
                procedureresult = IDbContext.SelectFirstRow(@"select * from bas_employee where sonnum=0 and deleted=0 and ((usercode=@info and @type=0) or (fullname=@info and @type=1))", new
                {
                    info = procedure.EtypeInfo,
                    type = (int)_configInfo.BaseInfoKey
                });
                if (procedureresult == null)
                {
                    throw new MessageException(procedure.RowId, section + "负责人信息错误，请确认后重试！");
                }
                else
                {
                    procedure.EID = procedureresult.GetValue<int>("eid", 0);
                }
            }


            //检查允许超额移交
            if (!string.IsNullOrEmpty(procedure.HasAllowOvermove))
            {
                // Only "是" (true) or "否" (false) are accepted; blank leaves AllowOverMove as
                // mapped.
                if (procedure.HasAllowOvermove != "是" && procedure.HasAllowOvermove != "否")
                {
                    throw new MessageException(procedure.RowId, "允许超额移交必须选是或否！");
                }
                else
                {
                    procedure.AllowOverMove = procedure.HasAllowOvermove == "是";
                }
            }

            if (!string.IsNullOrEmpty(procedure.PricingTypeStr))
            {
                if (procedure.PricingTypeStr != "计件" && procedure.PricingTypeStr != "计时")
                {
                    throw new MessageException(procedure.RowId, "工序计价方式必须选计件或计时！");
                }
                else
                {
                    // "计时" (time-based) maps to 1 and "计件" (piece-based) to 0; blank leaves
                    // PricingType unchanged.
                    procedure.PricingType = procedure.PricingTypeStr == "计时" ? 1 : 0;
                }
            }

            //检查单位工时工资
            if (procedure.SalaryHor < 0)
            {
                throw new MessageException(procedure.RowId, "单位工时工资不能小于0！");
            }
            CalculationProcess.NumberType numberType1 = CalculationProcess.NumberType.Price;
            CalculationProcess calculationProcess1 = new CalculationProcess(IDbContext, _configInfo);
            // Both wage fields must be zero or more and fit the price digit setting. Their
            // decimal-place errors are raised without a row id, unlike the other checks here.
            if (!calculationProcess1.CheckNumberLength(procedure.SalaryHor, numberType1, 0))
            {
                throw new MessageException("单位工时工资小数不能大于" + calculationProcess1.GetDigitByType(numberType1) + "位!");
            }

            //检查基本单位工资
            if (procedure.Salary < 0)
            {
                throw new MessageException(procedure.RowId, "基本单位工资不能小于0！");
            }
            CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Price;
            CalculationProcess calculationProcess = new CalculationProcess(IDbContext, _configInfo);
            if (!calculationProcess.CheckNumberLength(procedure.Salary, numberType, 0))
            {
                throw new MessageException("基本单位工资小数不能大于" + calculationProcess.GetDigitByType(numberType) + "位!");
            }
            // A missing remark becomes "".
            procedure.Remarks = procedure.ProcedureRemarks ?? "";
        }

        /// <summary>
        /// 判断循环调用
        /// </summary>
        /// <returns></returns>
        private bool CheckRepeat(int materialPid, int productPid)
        {
            // A material with no BOM of its own cannot lead back to the product, so the tree query
            // is skipped.
            var bomdt = IDbContext.QueryDataTable(@"select * from  dbo.Bas_BomIndex where pid=@materialPid", new { materialPid = materialPid });
            if (bomdt.Rows.Count == 0)
            {
                return false;
            }
            // The stored procedure returns the material's BOM tree. Finding the product's pid
            // anywhere in it means saving this BOM would close a loop.
            List<BomTreeResult> materialTree = IDbContext.Query<BomTreeResult>("Web_BomTreeByPid", new { pid = materialPid, qty = 0 }, null, true, null, CommandType.StoredProcedure).ToList();
            return materialTree.Count(a => a.Pid == productPid) > 0;
        }

        /// <summary>
        /// Returns an error message, or null when valid. Callers throw on a non-null result.
        /// </summary>
        private string QtyCheck(string mqty, string tip)
        {
            string str = "^-?[0-9]+\\.?[0-9]*$";
            if (!Regex.IsMatch(mqty, str))
            {
                return tip + "必须为数字类型！";
            }
            decimal? qty = Convert.ToDecimal(mqty);
            // Zero and negative quantities are both rejected. For example, "0" gives "…必须大于零!".
            if (qty <= 0)
            {
                return tip + "必须大于零!";
            }
            CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Qty;
            CalculationProcess check = new CalculationProcess(IDbContext, _configInfo);
            if (!check.CheckNumberLength(qty.Value, numberType, 0))
            {
                return tip + "小数不能大于" + check.GetDigitByType(numberType) + "位!";
            }
            // This checks against the configured maximum after the decimal-place check.
            if (!check.CheckNumberSize(qty.Value, numberType))
            {
                return tip + "最大值为" + check.MaxValuePriceQty + "!";
            }
            return null;
        }

        /// <summary>
        /// Like QtyCheck, but it accepts 0, uses the percentage digit setting and caps at 100. For
        /// example, "100" passes and "100.5" fails.
        /// </summary>
        private string RateCheck(string rate, string tip)
        {
            int max = 100;
            string str = "^-?[0-9]+\\.?[0-9]*$";
            if (!Regex.IsMatch(rate, str))
            {
                return tip + "必须为数字类型！";
            }
            decimal? qty = Convert.ToDecimal(rate);
            if (qty < 0)
            {
                return tip + "必须大于等于零!";
            }
            CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Percentage;
            CalculationProcess check = new CalculationProcess(IDbContext, _configInfo);
            if (!check.CheckNumberLength(qty.Value, numberType, 0))
            {
                return tip + "小数不能大于" + check.GetDigitByType(numberType) + "位!";
            }
            if (qty > max)
            {
                return tip + "最大值为100!";
            }
            return null;
        }

        #region 工序

        /// <summary>
        /// Follows NextProcedureID links from procedureID, recording each process reached in
        /// procedureIds. It returns true when the chain ends at 0 and false when a process repeats.
        /// </summary>
        private bool IsProcedureCircular(List<BomProcedureEntity> procedureAll, int procedureID, List<int> procedureIds)
        {
            // The start process is not added to the list first, so a loop back to the start is
            // found one step later. For example, A→B→A visits B, then A, then meets B again and
            // returns false.
            int nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;
            if (nextProcedureId == 0)
            {
                return true;
            }
            // Reaching an ID already in the list means the chain loops.
            if (procedureIds.Any(a => a == nextProcedureId))
            {
                return false;
            }
            BomProcedureEntity nextProcedure = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            // The next process is recorded before recursing, so each step grows the list by one.
            // Recursion depth is at most the number of processes plus one.
            procedureIds.Add(nextProcedure.ProcedureID);
            return IsProcedureCircular(procedureAll, nextProcedure.ProcedureID, procedureIds);
        }
        #endregion
    }
}
