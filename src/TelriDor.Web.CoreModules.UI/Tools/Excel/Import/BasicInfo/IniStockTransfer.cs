/*
 * Validates and imports opening stock rows from an Excel sheet. LoadVerify flags cells holding
 * forbidden characters and converts the table into objects that carry serial entries under
 * SerialList. SaveExcelData then, for each object, resolves the warehouse, cargo location and
 * product through process classes that share one _configInfo and one database context. It checks
 * numbers, dates and serial duplicates and records one ResultData per sheet line. Objects that
 * pass are collected and written together in one transaction by ImportIniStock through
 * table-valued stored procedure calls, while GetFloatRate opens its own context per product to
 * derive floating quantities.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfoModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using TelriDor.Web;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using System.Linq;
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 商品期初结转导入
    /// </summary>
    public class IniStockTransfer : BaseExcelTransfer, IExcelTransfer
    {
        private int dropmode;
        /// <summary>
        /// Cast to BaseInfoCheckerKey and handed to the process classes through _configInfo.
        /// </summary>
        private int infoModel;
        /// <summary>
        /// 导入的时候按照单价还是按照金额
        /// </summary>
        private int priceType;
        /// <summary>
        /// Shared by every KtypeProcess, CargoProcess and PtypeProcess created per row;
        /// SaveExcelData sets its bill type, key mode, service check and price type again at the
        /// start of each call.
        /// </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();
        public IniStockTransfer(string connectionString, int dropmode ,int infoModel=0,int priceType=0):base(connectionString, "-1")
        {
            this.dropmode = dropmode;
            this.infoModel = infoModel;     //是填写编号还是名称              
            this.priceType = priceType;
        }

        /// <summary>
        /// Returns one entry per sheet line, with ReturnID 0 for accepted lines and -2 with a
        /// message for rejected ones, then imports all accepted objects in a single batch.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            List<IniStockModel> okList = new List<IniStockModel>();
            List<ResultData> resultData = new List<ResultData>();
            _configInfo.SetBillType(ExcelType.IniStock);
            _configInfo.BaseInfoKey = (BaseInfoCheckerKey)infoModel;
            _configInfo.ischeckservice = true;
            _configInfo.PriceType = this.priceType;
            int RowID = 0;
            string ErrMsg = string.Empty;
            int returnId = 0;
            int ErrorRowId = 0;

            // Assigns the inherited IDbContext member, which IniCheck and ImportIniStock also use,
            // so both must run inside this block before the context is disposed.
            using (IDbContext = DbContextFacotry.Create())
            {
                // The static list is replaced with an empty one before any row is processed, so
                // nothing from an earlier call remains in it.
                PtypeProcess.serialList = new List<string>();
                // Collects every serial text accepted during this call so Checkserial can reject a
                // serial repeated on a different row.
                List<String> allSerialArray = new List<string>();
                foreach (var item in excelData)
                {
                    IniStockModel data = item.ToEntity<IniStockModel>();
                    try
                    {
                        // Reset per row so a failure on an earlier row does not carry its -2,
                        // message or row id into this one.
                        returnId = 0;
                        ErrMsg = string.Empty;
                        ErrorRowId = data.RowId;
                        List<SerialInfo> serialArray = new List<SerialInfo>();
                        KtypeProcess addKTy = new KtypeProcess(IDbContext, this._configInfo);
                        // A non-empty return is error text; raising it as MessageException makes
                        // the catch below report it against this row's own RowId.
                        ErrMsg = addKTy.Process<IniStockModel>(data, Bill.Process.StockType.In, 2, true);
                        if (!string.IsNullOrEmpty(ErrMsg))
                        {
                            throw new MessageException(ErrMsg);
                        }
                        // Copies the resolved inbound warehouse id into KID before the cargo
                        // lookup runs.
                        data.KID = data.KInID;

                        //数据源中存在仓库编号,仓位编号,商品编号(货号)的情况
                        CargoProcess cargo = new CargoProcess(IDbContext, _configInfo);

                        ErrMsg = cargo.Process<IniStockModel, IniStockModel>(data, data, CargoType.In);

                        if (!string.IsNullOrEmpty(ErrMsg))
                        {
                            throw new MessageException(ErrMsg);
                        }

                        PtypeProcess ptype = new PtypeProcess(IDbContext, _configInfo);
                        // A null result means the product was resolved; otherwise the Result
                        // carries the row id and message to report.
                        Result result = ptype.PtypeInfo(data);
                        if (result != null)
                        {
                            throw new MessageException(result.RowId, result.errorMsg);
                        }
                        IniCheck(data);
                        // Runs last, so only rows that passed every other check register their
                        // serials in allSerialArray.
                        Checkserial(data, allSerialArray, serialArray);

                        okList.Add(data);

                    }
                    catch (MessageException MEx)
                    {
                        ErrMsg = "导入失败：" + MEx.Message;
                        ErrorRowId = data.RowId;
                        returnId = -2;
                    }
                    catch (Exception Ex)
                    {
                        ErrMsg = "导入失败：" + Ex.Message;
                        ErrorRowId = -1;
                        returnId = -2;
                    }
                    finally
                    {
                        // RowID counts sheet lines consumed so far: an item with 3 serials
                        // advances it by 3, one without serials by 1. If the first item has 3
                        // serials and the second fails unexpectedly, that failure is reported at
                        // RowID 3.
                        if (ErrorRowId == -1)
                            ErrorRowId = RowID;
                        ResultData res = new ResultData()
                        {
                            RowID = ErrorRowId,
                            ReturnID = returnId,
                            ErrMsg = ErrMsg,
                        };
                        resultData.Add(res);
                        // Each serial line of the item gets its own entry with the same ReturnID;
                        // on failure these lines get a generic message, and the line that already
                        // received the main entry is skipped.
                        data.SerialList.ForEach(serialInfo =>
                        {
                            if (serialInfo.RowId != ErrorRowId)
                            {
                                ResultData _res = new ResultData()
                                {
                                    RowID = serialInfo.RowId,
                                    ReturnID = returnId,
                                    ErrMsg = returnId == -2 ? "导入验证失败！" : ""
                                };
                                resultData.Add(_res);
                            }
                        });
                        RowID += (data.SerialList.Count == 0) ? 1 : data.SerialList.Count;
                    }
                }
                // ImportIniStock rolls back and rethrows on a database failure, so such a failure
                // leaves this method as an exception rather than as a ResultData entry.
                if (okList.Count > 0)
                {
                    string errMsg = this.ImportIniStock(okList, IDbContext);
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        ErrMsg = errMsg;
                        returnId = -2;
                    }
                }
            }

            return resultData;
        }
        /// <summary>
        /// 期初结转验证
        /// </summary>
        /// <param name="data"></param>
        private void IniCheck(IniStockModel data)
        {
            // Local label chosen from the field so messages name either the unit price or the
            // amount column.
            string priceType = this.priceType == 0 ? "单价" : "金额";
            //验证单价           
            if (string.IsNullOrEmpty(data.Price))
            {
                throw new MessageException("没有填写" + priceType + "！");
            }
            // Accepts an optional minus sign, leading digits and an optional fraction: "12.5" and
            // "-3" pass, while ".5" and "1e3" fail.
            string regNumber = @"^-?\d+\.?\d*$";
            if (!Regex.IsMatch(data.Price, regNumber))
            {
                throw new MessageException("“" + priceType + "”必须为数字类型！");
            }
            decimal price = Convert.ToDecimal(data.Price);

            //验证数量
            if (string.IsNullOrEmpty(data.Qty))
            {
                throw new MessageException("没有填写数量！");
            }
            // Qty is not pattern-checked, so non-numeric text throws here and is handled by the
            // general catch in SaveExcelData.
            decimal Qty = Convert.ToDecimal(data.Qty);
            if (price < 0)
            {
                throw new MessageException(string.Format("{0}不能为负数！", priceType));
            }
            //验证浮动数量
            if (string.IsNullOrEmpty(data.FloatQty))
            {
                // Written back into the model so ImportIniStock can convert it without special
                // handling.
                data.FloatQty = "0";
            }
            decimal FloatQty = Convert.ToDecimal(data.FloatQty);
            //验证生产日期
            if (!UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(data.ProduceDate))
            {
                throw new MessageException("商品没有启用生产日期，不应该填写生产日期！");
            }
            //验证效期至
            if (!UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(data.ValidDate))
            {
                throw new MessageException("商品没有启用效期至，不应该填写效期至！");
            }
            //日期格式验证规则
            string regTime = @"((^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(10|12|0?[13578])([-\/\.])(3[01]|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(11|0?[469])([-\/\.])(30|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(0?2)([-\/\.])(2[0-8]|1[0-9]|0?[1-9])$)|(^([2468][048]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([3579][26]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][13579][26])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][13579][26])([-\/\.])(0?2)([-\/\.])(29)$))";
            // An empty date skips the format check.
            if (!Regex.IsMatch(data.ProduceDate, regTime) && !string.IsNullOrEmpty(data.ProduceDate))
            {
                throw new MessageException("生产日期请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");
            }

            if (!Regex.IsMatch(data.ValidDate, regTime) && !string.IsNullOrEmpty(data.ValidDate))
            {
                throw new MessageException("效期至请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");
            }

            //验证长度及位数
            CalculationProcess calp = new CalculationProcess(this.IDbContext, null);
            CalculationProcess.NumberType qtyType = CalculationProcess.NumberType.Qty;
            // The price column is checked as a Price when priceType is 0 and as a Sum otherwise,
            // matching what the column holds.
            var priceOrSumType = this.priceType == 0 ? CalculationProcess.NumberType.Price : CalculationProcess.NumberType.Sum;
            if (!calp.CheckNumberLength(Qty, qtyType, 0))
            {
                throw new MessageException("数量小数位数大于" + calp.GetDigitByType(qtyType) + "位!");
            }
            if (!calp.CheckNumberSize(Qty, qtyType))
            {
                throw new MessageException("数量大小超出系统允许最大范围!最大值为" + calp.GetMaxValeByType(qtyType));
            }
            if (!calp.CheckNumberLength(FloatQty, qtyType, 0))
            {
                throw new MessageException("浮动数量小数位数大于" + calp.GetDigitByType(qtyType) + "位!");
            }
            if (!calp.CheckNumberSize(FloatQty, qtyType))
            {
                throw new MessageException("浮动数量大小超出系统允许最大范围!最大值为" + calp.GetMaxValeByType(qtyType));
            }
            if (!calp.CheckNumberLength(price, priceOrSumType, 0))
            {
                throw new MessageException(string.Format("{0}小数位数大于", priceType) + calp.GetDigitByType(priceOrSumType) + "位!");
            }
            if (!calp.CheckNumberSize(price, priceOrSumType))
            {
                throw new MessageException(string.Format("{0}大小超出系统允许最大范围!最大值为", priceType) + calp.GetMaxValeByType(priceOrSumType));
            }

            //验证负库存
            if (!data.AllowNegativeStock)
            {
                if (Qty < 0)
                {
                    throw new MessageException("仓库不允许负库存，数量不能为负数！");
                }
                if (FloatQty < 0)
                {
                    throw new MessageException("仓库不允许负库存，浮动数量不能为负数！");
                }

            }
            else
            {
                // Even where negative stock is allowed, items with CostingMethod 1 or 3 still
                // reject negative quantities.
                if (data.CostingMethod == 1 || data.CostingMethod == 3)
                {
                    if (Qty < 0)
                    {
                        throw new MessageException("非移动加权商品，库存数量不能录入负数！");
                    }
                }

                if (data.CostingMethod == 1 || data.CostingMethod == 3)
                {
                    if (FloatQty < 0)
                    {
                        throw new MessageException("非移动加权商品，浮动数量不能录入负数！");
                    }
                }
            }
            //验证正负
            regNumber = @"^\-+[0-9]+(\.[0-9]+)?$";
            if (Regex.IsMatch(price.ToString(), regNumber))
            {
                throw new MessageException(string.Format("{0}不能为负数！", priceType));
            }
        }

        /// <summary>
        /// Rejects a serial that already appears in the current item or was accepted on an earlier
        /// row of this import.
        /// </summary>
        private void Checkserial(IniStockModel data, List<string> allSerialArray, List<SerialInfo> serialArray)
        {
            List<SerialInfo> serialList = data.SerialList;
            if (serialList != null && serialList.Count > 0)
            {
                decimal qty = Convert.ToDecimal(data.Qty);
                for (int i = 0; i < serialList.Count; i++)
                {
                    // Trims in place, so duplicate checks and the later import all see the trimmed
                    // serial.
                    serialList[i].Serial = serialList[i].Serial.Trim();
                    if (serialArray.Contains(serialList[i]) || allSerialArray.Contains(serialList[i].Serial))
                    {
                        throw new MessageException("序列号" + serialList[i].Serial + "出现重复");
                    }
                    serialArray.Add(serialList[i]);
                    allSerialArray.Add(serialList[i].Serial);
                } 
            }
        }
        /// <summary>
        /// Writes all accepted objects in one transaction on the shared context; either every row
        /// is stored or none.
        /// </summary>
        private string ImportIniStock(List<IniStockModel> excelData, IDbContext IDbContext)
        {
            IDbContext.BeginTransaction();

            string[] Header = new string[] { "PId", "KId", "CargoId", "ItemId", "GoodsNumber", "ProduceDate", "ValidDate", "Qty", "NQty", "Price", "RowId" };
            DataTable dt = new DataTable();
            for (int i = 0; i < Header.Length; i++)
            {
                dt.Columns.Add(Header[i]);
            }

            string[] serialHeader = new string[] { "PId", "Serial", "Remarks1", "Remarks2", "RowId" };
            DataTable dt1 = new DataTable();
            for (int i = 0; i < serialHeader.Length; i++)
            {
                dt1.Columns.Add(serialHeader[i]);
            }

            // RowId in both tables is the object's position in excelData, not its sheet row: the
            // second accepted object and its serials all get RowId 1, which links serial rows to
            // their item row.
            int i1 = 0;
            foreach (IniStockModel item in excelData)
            {

                DataRow dr = dt.NewRow();
                int j = 0;
                decimal qty = Convert.ToDecimal(item.Qty);
                decimal floatQty = Convert.ToDecimal(item.FloatQty);
                var _pid = item.PID;
                // Queried through a separate context for each object, so this lookup is not part
                // of the open transaction.
                var floatRate = GetFloatRate(_pid);
                // A floating quantity left at zero is derived from the product's rate: a quantity
                // of 24 with rate "12" gives 2.
                if (!string.IsNullOrEmpty(floatRate) && floatQty == decimal.Zero)
                {
                    floatQty = qty / decimal.Parse(floatRate); //首次填写浮动数量计算浮动数量
                }
                dr[Header[j++]] = _pid;
                dr[Header[j++]] = item.KInID;
                dr[Header[j++]] = item.CargoID;
                dr[Header[j++]] = item.ItemID;
                dr[Header[j++]] = item.GoodsNumber.Trim();
                dr[Header[j++]] = item.ProduceDate.Trim();
                dr[Header[j++]] = item.ValidDate.Trim();
                dr[Header[j++]] = qty;
                dr[Header[j++]] = floatQty;
                // Stored as the raw text; @pricetype tells the procedure whether it is a unit
                // price or an amount.
                dr[Header[j++]] = item.Price;
                dr[Header[j++]] = i1;
                dt.Rows.Add(dr);

                foreach (SerialInfo itemA in item.SerialList)
                {
                    DataRow dr1 = dt1.NewRow();
                    int j1 = 0;
                    dr1[serialHeader[j1++]] = _pid;
                    dr1[serialHeader[j1++]] = itemA.Serial.Trim();
                    dr1[serialHeader[j1++]] = itemA.Remarks1.Trim();
                    dr1[serialHeader[j1++]] = itemA.Remarks2.Trim();
                    dr1[serialHeader[j1++]] = i1;
                    dt1.Rows.Add(dr1);
                }
                i1++;
            }

            string ErrMsg = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@items", dt);
                parameters.Add("@serialList", dt1);
                parameters.Add("@pricetype", this.priceType);
                IDbContext.Execute("gp_ImportIniStockDT", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                // When the serial relation setting is off, serial detail rows are also inserted
                // through a second procedure in the same transaction.
                if (!UserConfigSetting.serialRelation)
                {
                    DataTable initPTypeSerial = InitPTypeSerialDetail(excelData);
                    if (initPTypeSerial.Rows.Count > 0)
                    {
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@InitPTypeSerial", initPTypeSerial);
                        IDbContext.Execute("GP_InsertInitPTypeSerialDT", parameters1, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                }
                // Commits only after both procedure calls succeed.
                IDbContext.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back both calls and rethrows with the original message.
                IDbContext.Rollback();
                throw new MessageException(ex.Message);
            }
            return ErrMsg;
        }
        /// <summary>
        /// Builds one row per serial with its product, inbound warehouse, trimmed serial, a fixed
        /// SID of 2 and the session EID.
        /// </summary>
        private DataTable InitPTypeSerialDetail(List<IniStockModel> excelData)
        {
            string[] Header = new string[] { "Serial", "KID", "PID", "SID", "EID", "Remarks1", "Remarks2" };
            DataTable dt = new DataTable();
            foreach (string item in Header)
            {
                dt.Columns.Add(item);
            }
            int i = 0;
            foreach (IniStockModel item in excelData)
            {
                i++;
                List<SerialInfo> serialArray = item.SerialList;
                if (serialArray != null && serialArray.Count > 0)
                {
                    foreach (var s in serialArray)
                    {
                        DataRow dr = dt.NewRow();
                        dr["PID"] = item.PID;
                        dr["KID"] = item.KInID;
                        dr["Serial"] = s.Serial.Trim();
                        dr["SID"] = 2;
                        dr["EID"] = SessionManager.EID;
                        dr["Remarks1"] = s.Remarks1.Trim();
                        dr["Remarks2"] = s.Remarks2.Trim();

                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }


        /// <summary>
        ///  根据pid获取浮动单位系数（保存的时候要重新获取浮动单位系数）
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        private string GetFloatRate(int productID)
        {
            using (IDbContext IDbContext = DbContextFacotry.Create())
            {
                string rate = string.Empty;
                string sql = @"SELECT P.pid, P.FloatUID,UE1.UnitRate AS floatrate
                FROM(SELECT PID, FloatUID, SaleUnitId, BuyUnitId, StockUnitId, baseunitid
                 FROM dbo.Bas_PType WHERE PID = @ProductID) P
                LEFT JOIN dbo.Bas_PType_Unit_Assist UE1 ON p.FloatUID = UE1.UId AND P.pid
                 = UE1.PID";
                SqlDbParameters dbpara = new SqlDbParameters();

                dbpara.Add("@ProductID", productID);
                IHashObject hcur = IDbContext.SelectFirstRow(sql, dbpara);
                if (hcur == null) return rate;

                // A FloatUID that is empty or "0" means the product has no floating unit.
                if (string.IsNullOrEmpty(hcur.GetValue("FloatUID", string.Empty)) || hcur.GetValue<string>("FloatUID") == "0")
                    return rate;

                rate = hcur.GetValue("floatrate", string.Empty);
                return rate;
            }
        }

        /// <summary>
        /// Marks rows with disallowed characters by filling their ErrMsg cell, then converts the
        /// table for SaveExcelData.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<ExcelColumn> columns)
        {
            //需要检查带入的数据中含有不允许的格式
            foreach (DataRow dr in excelData.Rows)
            {
                int i = 0;
                foreach (object item in dr.ItemArray)
                {
                    //单据编号、摘要、备注、序列号不能包含‘、“、\、尖括号、& 等危险字符
                    if (item.ToString().Trim().Contains(@"\") || item.ToString().Trim().Contains(@"[") || item.ToString().Trim().Contains(@"'") || item.ToString().Trim().Contains(@"<")
                        || item.ToString().Trim().Contains(@">") || item.ToString().Trim().Contains(@"×") || item.ToString().Trim().Contains(@"&") || item.ToString().Trim().Contains(@"]")
                        || item.ToString().Trim().Contains(@"%") || item.ToString().Trim().Contains(@"""") )
                    {
                        // Reads the caption by the cell's position, so columns must follow the
                        // same order as the table's cells.
                        var name = columns[i].Caption;
                        dr["ErrMsg"] = "验证失败：" + name + "中不能包含特殊字符[''\"\\<>×&]% ,不支持导入！";
                        
                        // Only the first offending cell of a row is reported.
                        break;
                    }
                    i++;
                }
            }
            // The resulting objects carry serial entries under SerialList, which SaveExcelData
            // reads for duplicate checks and result rows.
            return ExcelDataConvert.MultiRowToSingleRow<SerialInfo>(excelData, "SerialList", ExcelType.IniStock);
        }

        /// <summary>
        /// Nothing more is done after loading for this import type.
        /// </summary>
        public void AfterLoad()
        {

        }


    }
}
