/*
 * Imports packet templates from an Excel sheet. LoadVerify marks rows that contain forbidden
 * characters and regroups the sheet into records that carry Detail1 and Detail2 lists.
 * SaveExcelData turns each record into a PacketTemplateModel, validates it and saves it through
 * IOperateProduceModelAppService. HeadProcess checks the header values, and BodyProcess,
 * UnitCodeCheck and QtyCheck check each detail line against the database. Every check reports a
 * problem by throwing MessageException, which SaveExcelData catches for each record and turns into
 * ResultData entries, so one bad template does not stop the rest. The importmode given to the
 * constructor holds for the whole import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Stocks.PacketBill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 导入拆分规则模板
    /// </summary>
    public class PacketModelImport : BaseExcelTransfer, IExcelTransfer
    {
        #region 参数定义

        /// <summary>
        /// 配置参数
        /// </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();

        /// <summary>
        /// 定义数据保存的方式，0为新增，1为编辑，2为覆盖
        /// </summary>
        private int importmode;

        #endregion

        #region 方法定义

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="importmode">0为新增，1为编辑，2为覆盖</param>
        public PacketModelImport(string connectionString, int importmode)
            : base(connectionString, "-1")
        {
            // Kept for the whole import: HeadProcess reads it to decide whether an existing
            // template name is an error, and SaveExcelData copies it into each bill's SaveType.
            this.importmode = importmode;
        }

        /// <summary>
        /// 导入读取excel后事件
        /// </summary>
        public void AfterLoad()
        {

        }

        /// <summary>
        /// 对导入数据的进行验证，返回验证好的数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // Rows are not removed here; a failing row only gets an ErrMsg text, which
            // SaveExcelData later turns into a thrown error for that record.
            foreach (DataRow dr in excelData.Rows)
            {
                int columnIndex = 0;
                // columnIndex counts cells in ItemArray order and is used to index the columns
                // list, so that list must be in the same order as the table's columns.
                foreach (object columnValue in dr.ItemArray)
                {
                    // A cell fails if its trimmed text contains any of \ [ ' < > × & ] % or a
                    // double quote; a null cell becomes an empty string through the concatenation
                    // and passes.
                    if ((columnValue + "").Trim().Contains("\\") || (columnValue + "").Trim().Contains("[") ||
                    (columnValue + "").Trim().Contains("'") || (columnValue + "").Trim().Contains("<") ||
                    (columnValue + "").Trim().Contains(">") || (columnValue + "").Trim().Contains("×") ||
                    (columnValue + "").Trim().Contains("&") || (columnValue + "").Trim().Contains("]") ||
                    (columnValue + "").Trim().Contains("%") || (columnValue + "").Trim().Contains("\""))
                    {
                        // Only the first offending cell of a row is reported, because the break
                        // leaves the cell loop after writing ErrMsg.
                        string ColumnCaption = columns[columnIndex].Caption;
                        dr["ErrMsg"] = "验证失败：" + ColumnCaption + "中不能包含特殊字符[''\"\\<>×&]% ,不支持导入！";
                        break;
                    }
                    columnIndex++;
                }
            }

            // SaveExcelData reads each returned record's ErrMsg and header values, plus its
            // Detail1 list of PacketModelPtypeDetailIn items and its Detail2 list of
            // PacketModelPtypeDetailOut items.
            return ExcelDataConvert.MultiRowToSingleRow<PacketModelPtypeDetailIn, PacketModelPtypeDetailOut>(excelData, "Detail1", "Detail2", ExcelType.PacketModel);
        }

        /// <summary>
        /// 保存Excel数据到数据库
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            List<ResultData> resultData = new List<ResultData>();
            // This runs before the database context is opened, so the KtypeProcess and
            // PtypeProcess objects built from _configInfo see the packet-template bill type.
            _configInfo.SetBillType(ExcelType.PacketModel);

            int RowId = 0;
            string ErrMsg = string.Empty;
            int ReturnID = 0;
            int ErrorRowId = 0;

            // One context serves every record; HeadProcess, BodyProcess, UnitCodeCheck and
            // QtyCheck all query through this.IDbContext and depend on it being open.
            using (IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject column in excelData)
                {
                    try
                    {
                        PacketTemplateModel bill = new PacketTemplateModel();
                        bill.KOutCode = column.GetValue<string>("KOutCode");
                        bill.KInCode = column.GetValue<string>("KInCode");
                        // HeadProcess may later force this to 0 when no template with the name
                        // exists, so edit or overwrite of an unknown name becomes an add.
                        bill.SaveType = importmode;

                        bill.details1 = new List<OperateProduceModelDetail>();
                        bill.details2 = new List<OperateProduceModelDetail>();

                        // A message left by LoadVerify fails the whole record before any database
                        // lookup is made.
                        if (!string.IsNullOrEmpty(column.GetValue<string>("ErrMsg", "")))
                        {
                            throw new MessageException(column.GetValue<string>("ErrMsg", ""));
                        }

                        // Reset for each record so that a failure in an earlier record does not
                        // mark this one as failed in the finally block.
                        ReturnID = 0; //默认

                        //参数头部处理
                        HeadProcess(column, bill);

                        //上表部分
                        var UpList = column.GetValue<List<PacketModelPtypeDetailIn>>("Detail1");
                        foreach (var item in UpList.ToList())
                        {
                            // Lines with neither a code nor a quantity are skipped silently; a
                            // line with only one of them reaches BodyProcess, which rejects it.
                            if (!string.IsNullOrEmpty(item.GenUserCode) || !string.IsNullOrEmpty(item.GenMqty))
                            {
                                PacketTemplateDetail newdetail = new PacketTemplateDetail();
                                newdetail.UserCode = item.GenUserCode;
                                newdetail.MQtyStr = item.GenMqty;
                                newdetail.RowId = item.RowId;
                                newdetail.StockUnitCode = item.GenStockUnitCode;

                                // BodyProcess throws with the detail's RowId on any bad value, so
                                // the error is reported against that sheet row rather than against
                                // the record.
                                BodyProcess(newdetail, (int)ValueType.Up);

                                bill.details1.Add(newdetail);
                            }
                        }

                        // Code -1 makes the finally block report this error at the record's
                        // running row offset instead of at a detail row.
                        if (bill.details1.Count == 0)
                        {
                            throw new MessageException(-1, "请录入生成商品编号！");
                        }

                        //下表部分
                        var DownList = column.GetValue<List<PacketModelPtypeDetailOut>>("Detail2");
                        // Same filtering as the Detail1 loop, applied to the material lines, with
                        // the Down messages chosen inside BodyProcess.
                        foreach (var item in DownList.ToList())
                        {
                            if (!string.IsNullOrEmpty(item.UserCode) || !string.IsNullOrEmpty(item.MatMqty))
                            {
                                PacketTemplateDetail newdetail = new PacketTemplateDetail();
                                newdetail.UserCode = item.UserCode;
                                newdetail.MQtyStr = item.MatMqty;
                                newdetail.RowId = item.RowId;
                                newdetail.StockUnitCode = item.StockUnitCode;

                                BodyProcess(newdetail, (int)ValueType.Down);

                                bill.details2.Add(newdetail);
                            }
                        }

                        // At least one material line is required, just as one generated line is
                        // required above.
                        if (bill.details2.Count == 0)
                        {
                            throw new MessageException(-1, "请录入商品编号！");
                        }

                        //保存
                        IOperateProduceModelAppService _packet = IocManager.Instance.Resolve<IOperateProduceModelAppService>();
                        // Bind must come before Save so that the service works on the
                        // packet-template bill type.
                        _packet.Bind(BillType.PacketModel);
                        BillResultOutput resultOutput = _packet.Save(bill);
                        // A missing result counts as a failure just like a non-success message
                        // type.
                        if (resultOutput.Result == null || resultOutput.Result.Type != MsgType.Success)
                        {
                            throw new MessageException("保存失败！");
                        }
                        // RecordBillLog catches its own exceptions, so a logging failure cannot
                        // turn a saved template into a reported error.
                        RecordBillLog(bill, resultOutput);
                    }
                    catch (MessageException e)
                    {
                        // The exception's Code becomes the reported row; messages thrown with a
                        // row id point at that detail line.
                        ErrMsg = "导入失败：" + e.Message;
                        ErrorRowId = e.Code;
                        ReturnID = -2;
                    }
                    catch (Exception e)
                    {
                        // Any other exception, such as a conversion or database error, is reported
                        // at the record's running row offset.
                        ErrMsg = "导入失败：" + e.Message;
                        ErrorRowId = -1;
                        ReturnID = -2;
                    }
                    finally
                    {
                        // Detail1 sets the row count for the record; Detail2 lines are neither
                        // counted here nor listed with their own results.
                        List<PacketModelPtypeDetailIn> dtl = column.GetValue<List<PacketModelPtypeDetailIn>>("Detail1").ToList();

                        if (ReturnID == -2)
                        {
                            // Example: the first record has 3 Detail1 rows, so RowId is 3 when the
                            // second record is handled; an error coded -1 there is reported as row
                            // 3.
                            if (ErrorRowId == -1)
                            {
                                ErrorRowId = RowId;
                            }

                            ResultData result = new ResultData
                            {
                                RowID = ErrorRowId,
                                ReturnID = ReturnID,
                                ErrMsg = ErrMsg
                            };

                            resultData.Add(result);

                            // Every other Detail1 row of a failed record gets its own generic
                            // failure entry, so the caller can mark all rows of that template; the
                            // row that caused the error keeps its specific message.
                            dtl.ForEach(pdetail =>
                            {
                                if (pdetail.RowId != ErrorRowId)
                                {
                                    ResultData result1 = new ResultData
                                    {
                                        RowID = pdetail.RowId,
                                        ReturnID = -2,
                                        ErrMsg = "导入验证失败！"
                                    };

                                    resultData.Add(result1);
                                }
                            });
                        }
                        // RowId advances whether or not the record failed, so each record's offset
                        // counts all Detail1 rows before it.
                        RowId = RowId + dtl.Count;
                    }
                }
            }
            return resultData;
        }

        /// <summary>
        /// 单据操作日志记录
        /// </summary>
        /// <param name="input"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private void RecordBillLog(OperateProduceModelInput input, BillResultOutput result)
        {
            // Resolved outside the try so that the catch block can write to it.
            ILogger logger = IocInstance.Resolve<ILogger>();
            try
            {
                // SaveExcelData calls this only after a successful save, but the success check is
                // repeated here before anything is written.
                if (result.Result != null && result.Result.Type == MsgType.Success)
                {
                    using (IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        ILoggerAction logAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");

                        if (logAction != null && logAction.IsWrite("BillOperationLogExecute"))
                        {
                            // A positive BillNumberid returned by the save takes priority over the
                            // template id found by HeadProcess; if neither is set, 0 is logged.
                            long billnumberid = input.PacketModelID ?? 0;
                            long billnumberid1 = result.Result.BillNumberid;
                            if (billnumberid1 > 0)
                            {
                                billnumberid = result.Result.BillNumberid;
                            }
                            BillOperationLog.BillOperationType operationType =
                            BillOperationLog.BillOperationType.PacketModelAdd;

                            // SaveType 1 is logged as an edit; 0 and 2 are both logged as an add.
                            if (input.SaveType == 1)
                            {
                                operationType = BillOperationLog.BillOperationType.PacketModelEdit;
                            }

                            if (input.SaveType == 2)
                            {
                                operationType = BillOperationLog.BillOperationType.PacketModelAdd;
                            }

                            // Every entry is written with draft set to true and the current server
                            // time as the bill date.
                            HashObject data = new HashObject
                            {
                                { "billnumberid", billnumberid },
                                { "billtype", BillType.PacketModel },
                                { "billcode", input.ModelName },
                                { "billdate", DateTime.Now },
                                { "operationtype", operationType },
                                { "operateeid", TelriDor.Web.SessionManager.EID },
                                { "draft", true },
                                { "ip", BillOperationLogHandler.GetIP() }
                            };

                            LogWrite.BillOperation(data);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logging errors are swallowed after being written to the logger, so the import
                // carries on.
                logger.Error("[TelriDor]BillOperationLogHandler.RecordBillLog", e);
            }
        }

        /// <summary>
        /// 头部参数处理
        /// </summary>
        /// <param name="row"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        private void HeadProcess(IHashObject row, PacketTemplateModel bill)
        {
            string errorMsg = string.Empty;

            #region 模板名称对比
            // The template name is required; without it no lookup or other header check runs.
            if (string.IsNullOrEmpty(row.GetValue<string>("ModelName", "")))
            {
                throw new MessageException("请录入模板名称");
            }

            SqlDbParameters paramMode = new SqlDbParameters();
            paramMode.Add("@ModelName", row.GetValue<string>("ModelName", ""));
            // The name lookup uses the cell value as read, while the value stored on the bill is
            // trimmed.
            IHashObject packetmodel = this.IDbContext.SelectFirstRow("SELECT * FROM PacketModel_Index WHERE PacketModelName = @ModelName", paramMode);
            if (packetmodel != null)
            {
                // Mode 0 means add only, so an existing name is rejected; in the other modes the
                // existing template's id is put on the bill.
                if (importmode == 0)
                {
                    throw new MessageException("已存在相同名称的模板！");
                }
                bill.PacketModelID = Convert.ToInt32(packetmodel.GetValue<int>("packetmodelid", 0));
            }
            else
            {
                // No template with this name exists, so the bill is saved as new whatever the
                // import mode is.
                bill.SaveType = 0;
            }
            #endregion

            bill.ModelName = row.GetValue<string>("ModelName", "").Trim();

            #region 生产数量
            if (!string.IsNullOrEmpty(row.GetValue<string>("PlanQty", "")))
            {
                // The pattern accepts an optional minus sign, digits and an optional decimal point
                // with more digits, e.g. "12", "-3", "4." and "4.50", but rejects ".5", "1e3" and
                // text with spaces inside.
                string strReg = @"^-?\d+\.?\d*$";
                if (!Regex.IsMatch(row.GetValue<string>("PlanQty", ""), strReg))
                {
                    throw new MessageException("“计划生产数量”必须为数字类型！");
                }

                decimal planQty = row.GetValue<decimal>("PlanQty", decimal.Zero);
                CalculationProcess cboj = new TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.CalculationProcess(this.IDbContext);
                var type = CalculationProcess.NumberType.Qty;
                // The decimal-place and size limits come from CalculationProcess for the Qty
                // number type and are checked before the sign; a negative value that passes them
                // still fails the check after them.
                if (!cboj.CheckNumberLength(planQty, type))
                {
                    throw new MessageException("“计划生产数量”小数位数大于" + cboj.GetDigitByType(type) + "位!");
                }
                if (!cboj.CheckNumberSize(planQty, type))
                {
                    throw new MessageException("“计划生产数量”大小超出系统允许最大范围!最大值为" + cboj.GetMaxValeByType(type));
                }
                // Zero and negative plan quantities are rejected; an empty cell is allowed and
                // stored as 0 below.
                if (planQty <= decimal.Zero)
                { throw new MessageException("“计划生产数量”必须是大于0的数字！"); }
                bill.PlanQty = planQty;
            }
            else
            {
                // No quantity was given, so the plan quantity is stored as 0 and no range check
                // runs.
                bill.PlanQty = 0;
            }
            #endregion

            KtypeProcess kyObj = new KtypeProcess(this.IDbContext, this._configInfo);

            #region 流入仓库
            if (!string.IsNullOrEmpty(bill.KInCode))
            {
                // Process returns an error text or an empty result; only the warehouse code that
                // was filled in is checked.
                errorMsg = kyObj.Process(bill, StockType.In, 2, false);
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    throw new MessageException(errorMsg);
                }
                // KInID is copied into KinID only after Process has returned no error; an empty
                // code leaves KinID at 0.
                bill.KinID = bill.KInID;
            }
            else{bill.KinID = 0;}
            #endregion

            #region 流出仓库
            if (!string.IsNullOrEmpty(bill.KOutCode))
            {
                errorMsg = kyObj.Process(bill, StockType.Out, 2, false);
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    throw new MessageException(errorMsg);
                }
                bill.KoutID = bill.KOutID;
            }
            else{bill.KoutID = 0;}
            #endregion

            #region 拆装差价
            // Only the two exact texts are accepted, mapped to 0 and 1; an empty cell counts as
            // the first option.
            if (!string.IsNullOrEmpty(row.GetValue<string>("PacketDiff", "")))
            {
                if (row.GetValue<string>("PacketDiff", "") == "计入拆装差价") { bill.PacketDiff = 0; }
                else if (row.GetValue<string>("PacketDiff", "") == "拆装差价按金额比例进行分摊计算成本") { bill.PacketDiff = 1; }
                else
                {
                    errorMsg = "“拆装差价”请录入【计入拆装差价】或者【拆装差价按金额比例进行分摊计算成本】";
                    throw new MessageException(errorMsg);
                }
            }
            else { bill.PacketDiff = 0; }
            #endregion

            #region 生成草稿类型
            // Only the two exact draft-type texts are accepted, mapped to 0 and 1, and an empty
            // cell defaults to 0.
            if (!string.IsNullOrEmpty(row.GetValue<string>("DraftType", "")))
            {
                if (row.GetValue<string>("DraftType", "") == "组装单草稿") { bill.DraftType = 0; }
                else if (row.GetValue<string>("DraftType", "") == "拆装单草稿") { bill.DraftType = 1; }
                else
                {
                    errorMsg = "“生成草稿类型”请录入【组装单草稿】或者【拆装单草稿】";
                    throw new MessageException(errorMsg);
                }
            }
            else { bill.DraftType = 0; }
            #endregion
        }

        /// <summary>
        /// 明细编辑
        /// </summary>
        /// <param name="newdetail"></param>
        /// <param name="UpOrDown"></param>
        /// <returns></returns>
        private void BodyProcess(PacketTemplateDetail newdetail, int UpOrDown)
        {
            string errorMsg = string.Empty;

            // The caller already skips lines where both code and quantity are empty, so these two
            // checks cover the lines where only one of them is filled.
            if (string.IsNullOrEmpty(newdetail.UserCode) && !string.IsNullOrEmpty(newdetail.MQtyStr))
            {
                if (UpOrDown == (int)ValueType.Up)
                {
                    errorMsg = "请录入生成商品编号！";
                }
                else
                {
                    errorMsg = "请录入商品编号！";
                }
                throw new MessageException(newdetail.RowId, errorMsg);
            }

            if (!string.IsNullOrEmpty(newdetail.UserCode) && string.IsNullOrEmpty(newdetail.MQtyStr))
            {
                if (UpOrDown == (int)ValueType.Up)
                {
                    errorMsg = "请录入生成数量！";
                }
                else
                {
                    errorMsg = "请录入配套数量！";
                }
                throw new MessageException(newdetail.RowId, errorMsg);
            }

            #region 基本信息
            // A product code needs a stock unit code, since UnitCodeCheck below looks the unit up
            // by that code.
            if (!string.IsNullOrEmpty(newdetail.UserCode) && string.IsNullOrEmpty(newdetail.StockUnitCode))
            {
                if (UpOrDown == (int)ValueType.Up)
                {
                    errorMsg = "请录入生成商品库存单位编号!";
                }
                else
                {
                    errorMsg = "请录入商品库存单位编号!";
                }
                throw new MessageException(newdetail.RowId, errorMsg);
            }

            // A non-null result from PtypeInfo means the product lookup failed, and its errorMsg
            // is thrown with the line's RowId.
            PtypeProcess ptypeObj = new PtypeProcess(this.IDbContext, this._configInfo);
            var result = ptypeObj.PtypeInfo(newdetail);
            if (result != null)
            {
                throw new MessageException(newdetail.RowId, result.errorMsg);
            }

            // UnitCodeCheck queries by newdetail.PID, which nothing in this file sets before
            // PtypeInfo runs, so it must stay after the product lookup.
            errorMsg = UnitCodeCheck(newdetail);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                if (UpOrDown == (int)ValueType.Up)
                {
                    errorMsg = "生成商品" + errorMsg;
                }
                else
                {
                    errorMsg = "商品" + errorMsg;
                }
                throw new MessageException(newdetail.RowId, errorMsg);
            }
            #endregion

            #region 生产数量
            // QtyCheck returns a message for range problems, which are thrown here with the row
            // id; a value that is not a number is thrown from inside QtyCheck itself.
            errorMsg = QtyCheck(newdetail.MQtyStr);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                throw new MessageException(newdetail.RowId, errorMsg);
            }

            // QtyCheck has already matched the number pattern, so this conversion gets digit-only
            // input.
            newdetail.MQty = Convert.ToDecimal(newdetail.MQtyStr);
            #endregion

        }

        /// <summary>
        /// 基本商品单位参数处理
        /// </summary>
        /// <param name="newdetail"></param>
        /// <returns></returns>
        private string UnitCodeCheck(PacketTemplateDetail newdetail)
        {
            string errorMsg = string.Empty;
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@PID", newdetail.PID);
            para.Add("@StockUnitCode", newdetail.StockUnitCode);
            // Finds the unit by product id and stock unit code, limited to rows with RateType 0
            // and IsUse 1; only the first matching row is used.
            IHashObject packet = this.IDbContext.SelectFirstRow("SELECT PID,UserCode,PA.UId FROM dbo.Bas_PType_Unit_Assist PA INNER JOIN dbo.Bas_PType_Unit PU ON PA.UId = PU.UId WHERE PID = @PID AND UserCode = @StockUnitCode AND RateType = 0 AND IsUse = 1", para);
            if (packet == null)
            {
                return "库存单位编号不存在！";
            }
            // Returning null means success; the caller treats any non-empty string as an error and
            // adds the generated-product or product prefix.
            newdetail.MUID = packet.GetValue<int>("uid", 0);

            return null;
        }

        /// <summary>
        /// 商品单位数量处理
        /// </summary>
        /// <returns></returns>
        private string QtyCheck(string mqty)
        {
            string strReg = @"^-?\d+\.?\d*$";
            // mqty is never empty here because BodyProcess rejects a product code without a
            // quantity before calling this method.
            if (!Regex.IsMatch(mqty, strReg))
            {
                throw new MessageException("“数量”必须为数字类型！");
            }

            // Example: "0.0" matches the pattern, converts to 0 and fails the greater-than-zero
            // check below.
            decimal? qty = Convert.ToDecimal(mqty);
            if(qty <= 0)
            {
                return "数量必须大于零!";
            }
            var type = CalculationProcess.NumberType.Qty;
            CalculationProcess p = new TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.CalculationProcess(this.IDbContext, this._configInfo);
            // The decimal-place and size limits are those of the Qty number type, the same ones
            // HeadProcess uses for the plan quantity.
            if (!p.CheckNumberLength(qty.Value, type))
            {
                return "数量小数不能大于" + p.GetDigitByType(type) + "位!";
            }

            if (!p.CheckNumberSize(qty.Value, type))
            {
                return "数量最大值为" + p.MaxValuePriceQty + "!";
            }

            return null;
        }

        #endregion

    }
}
