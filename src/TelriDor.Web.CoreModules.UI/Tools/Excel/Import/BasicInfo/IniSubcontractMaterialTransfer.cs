/*
 * Checks the rows of an imported spreadsheet of opening subcontract-material stock and writes the
 * rows that pass to the database through stored procedures. LoadVerify runs first. It marks rows
 * with special characters and merges multi-row items into one record with a serial list.
 * SaveExcelData then runs each record through SubcontractBtypeProcess, PtypeProcess, IniCheck and
 * Checkserial, records a result for each sheet row, and hands the records that passed to
 * ImportIniSubcontractMaterial. That method fills two table parameters and calls the procedures in
 * one transaction. The shared _configInfo and the static PtypeProcess.serialList carry settings
 * and state from row to row.
 */
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfoModel;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class IniSubcontractMaterialTransfer : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// Copied into _configInfo.dropmode before each row is checked.
        /// </summary>
        private int dropmode = 0;
        /// <summary>
        /// Cast to BaseInfoCheckerKey and stored in _configInfo before the row loop starts.
        /// </summary>
        private int infoModel = 0;
        /// <summary>
        /// One instance is shared by every process built in SaveExcelData, so settings written
        /// there apply to every row of the import.
        /// </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();
        private int priceType = 0;
        public IniSubcontractMaterialTransfer(string connectionString, int dropmode, int infoModel = 0, int priceType = 0) : base(connectionString, "-1")
        {
            this.dropmode = dropmode;
            this.infoModel = infoModel;
            this.priceType = priceType;
        }

        /// <summary>
        /// Returns one ResultData per sheet row: ReturnID 0 with an empty message for rows that
        /// pass, and -2 with a message for rows that fail. A failed row is skipped, and the rows
        /// that passed are still imported together after the loop.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var iniSubcontractMaterials = new List<IniSubcontractMaterialModel>();
            //验证返回的参数
            var resultData = new List<ResultData>();
            // The processes created for each row read these settings, so they must be set before
            // the loop.
            _configInfo.SetBillType(ExcelType.IniSubcontractMaterialDt);
            _configInfo.BaseInfoKey = (BaseInfoCheckerKey)infoModel;
            _configInfo.PriceType = priceType;
            _configInfo.ischeckservice = true;
            int rowid = 0;
            string errorMessage = string.Empty;
            int returnId = 0;
            int ErrorRowId = 0;
            // One context serves every row's checks and the final import, and it is disposed when
            // the block ends.
            using (base.IDbContext = base.DbContextFacotry.Create())
            {
                // This list is static, so it is emptied here to keep serials from an earlier
                // import out of this one.
                PtypeProcess.serialList = new List<string>();
                //委外加工单存储序列号的数组，用于判断序列号是否重复
                List<string> allSerialArray = new List<string>();
                foreach (var data in excelData)
                {
                    // A record may already hold several sheet rows merged by LoadVerify, with
                    // their serials in SerialList.
                    var curModel = data.ToEntity<IniSubcontractMaterialModel>();

                    try
                    {
                        // Reset for each row, so a row that passes reports 0 under its own row id
                        // with an empty message, even when an earlier row failed.
                        returnId = 0;
                        ErrorRowId = curModel.RowId;
                        errorMessage = string.Empty;
                        // Created anew for each row. Duplicates within a record are found through
                        // this list, and duplicates across records through allSerialArray.
                        var serialArray = new List<SerialInfo>();
                        _configInfo.dropmode = dropmode;


                        //进销存的基本验证，返回出现错误的类型和(或) 错误信息
                        var _subcontractbtypeProcess = new SubcontractBtypeProcess(IDbContext, _configInfo);
                        // A non-empty message stops this row. The MessageException is caught below
                        // and reported under the record's RowId.
                        errorMessage = _subcontractbtypeProcess.Process(curModel);

                        if (!string.IsNullOrEmpty(errorMessage))
                            throw new MessageException(errorMessage);

                        if (!string.IsNullOrEmpty(errorMessage))
                            throw new MessageException(errorMessage);


                        var _ptypeProcess = new PtypeProcess(IDbContext, this._configInfo);
                        // A non-null result means the product data failed, and its message becomes
                        // this row's error.
                        var result = _ptypeProcess.PtypeInfo(curModel);

                        if (result != null)
                            throw new MessageException(result.RowId, result.errorMsg);

                        // 4. 特殊验证
                        IniCheck(curModel);

                        // 5. 扩展验证
                        this.Checkserial(curModel, allSerialArray, serialArray);

                        // Only records that pass every check reach the import list.
                        iniSubcontractMaterials.Add(curModel);
                    }
                    catch (MessageException ex)
                    {
                        // Validation failures are reported under the record's own RowId.
                        errorMessage = "导入失败：" + ex.Message;
                        ErrorRowId = curModel.RowId;
                        returnId = -2;
                        // The finally block still runs before the next iteration, so a failed row
                        // gets its result entry too.
                        continue;//继续后面的操作
                    }
                    catch (Exception ex)
                    {
                        // Any other exception gets -1, so the finally block puts the sheet-row
                        // counter in its place. One example is a FormatException from
                        // Convert.ToDecimal on a quantity that is not a number.
                        errorMessage = "导入失败：" + ex.Message;
                        ErrorRowId = -1;
                        returnId = -2;
                        continue;//继续后面的操作
                    }
                    finally
                    {

                        // Errors that are not MessageException carry no row number, so this
                        // substitutes the running sheet-row counter. A row that passes reports its
                        // own row id, because ErrorRowId is reset at the start of each row.
                        if (ErrorRowId == -1)
                            ErrorRowId = rowid;
                        var resultdata = new ResultData
                        {
                            RowID = ErrorRowId,
                            ReturnID = returnId,
                            ErrMsg = errorMessage
                        };
                        resultData.Add(resultdata);
                        // Serial lines come from separate sheet rows, so each serial row other
                        // than the one already reported gets its own entry with the same ReturnID.
                        // Example: a failed record with RowId 5 and serial rows 5, 6 and 7 adds
                        // entries for 6 and 7 with 导入验证失败！.
                        curModel.SerialList.ForEach(serialInfo =>
                        {
                            if (serialInfo.RowId != ErrorRowId)
                            {
                                var resultdata1 = new ResultData
                                {
                                    RowID = serialInfo.RowId,
                                    ReturnID = returnId,
                                    ErrMsg = returnId == -2 ? "导入验证失败！" : "",
                                };
                                resultData.Add(resultdata1);
                            }


                        });
                        // Advances by the number of sheet rows the record spans: 3 serials move it
                        // by 3, and no serials move it by 1.
                        rowid += (curModel.SerialList.Count == 0 ? 1 : curModel.SerialList.Count);
                    }
                }

                //导入
                if (iniSubcontractMaterials.Count > 0)
                {
                    // Runs only after every row has been checked. A failure inside throws
                    // MessageException out of SaveExcelData after the rollback, so in that case
                    // the results collected above are not returned.
                    var msg = ImportIniSubcontractMaterial(iniSubcontractMaterials, IDbContext);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        errorMessage = msg;
                        returnId = -2;
                    }
                }
            }
            return resultData;
        }

        /// <summary>
        /// 方法说明：特殊验证
        /// </summary>
        /// <param name="data">数据对象</param>
        private void IniCheck(IniSubcontractMaterialModel data)
        {

            var priceCaption = this.priceType == 0 ? "单价" : "金额";


            // The checks run in a fixed order and the first failure throws, so each row reports
            // only one message.
            if (string.IsNullOrEmpty(data.Price))
                throw new MessageException($"没有填写{priceCaption}！");
            // Accepts an optional minus sign, digits, and an optional fraction, for example
            // "12.5", "12." or "-3". Text such as ".5" or "1e5" fails here. Negative values pass
            // this pattern and are rejected at the price < 0 check.
            var priceregex = @"^-?\d+\.?\d*$";
            if (!System.Text.RegularExpressions.Regex.IsMatch(data.Price, priceregex))
                throw new MessageException($"“{priceCaption}”必须为数字类型！");
            var price = Convert.ToDecimal(data.Price);

            if (string.IsNullOrEmpty(data.Qty))
                throw new MessageException("没有填写数量！");
            // The quantity has no pattern check, so text that is not a number throws from
            // Convert.ToDecimal and is reported through the general exception handler.
            var qty = Convert.ToDecimal(data.Qty);

            if (price < 0)
                throw new MessageException($"{priceCaption}不能为负数！");

            // A blank float quantity becomes "0" on the model itself. The import later reads that
            // 0 and may derive a value from the product's float rate.
            if (string.IsNullOrEmpty(data.FloatQty))
                data.FloatQty = "0";
            var floatqty = Convert.ToDecimal(data.FloatQty);



            // A date may be filled in only when the matching user setting is on.
            if (!UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(data.ProduceDate))
                throw new MessageException($"商品没有启用生产日期，不应该填写生产日期！");
            if (!UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(data.ValidDate))
                throw new MessageException($"商品没有启用效期至，不应该填写效期至！");




            // Matches year, month and day separated by -, / or ., with years from 1800 to 9999,
            // day limits per month, and 29 February only in leap years. For example, 2024-02-29
            // passes, while 2023-02-29 and 1900-02-29 fail.
            var regex = @"((^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(10|12|0?[13578])([-\/\.])(3[01]|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(11|0?[469])([-\/\.])(30|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(0?2)([-\/\.])(2[0-8]|1[0-9]|0?[1-9])$)|(^([2468][048]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([3579][26]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][13579][26])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][13579][26])([-\/\.])(0?2)([-\/\.])(29)$))";

            // For an empty date IsMatch is false, but the second condition stops the throw, so
            // blank dates pass.
            if (!System.Text.RegularExpressions.Regex.IsMatch(data.ProduceDate, regex) && !string.IsNullOrEmpty(data.ProduceDate))
                throw new MessageException("生产日期请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");
            if (!System.Text.RegularExpressions.Regex.IsMatch(data.ValidDate, regex) && !string.IsNullOrEmpty(data.ValidDate))
                throw new MessageException("效期至请输入日期,请使用YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD的格式");



            // CalculationProcess checks the decimal places and the maximum size for each number
            // type.
            var _process = new CalculationProcess(IDbContext, null);
            var pr = CalculationProcess.NumberType.Quantity;
            var uprice = CalculationProcess.NumberType.UnitPrice;
            if (!_process.CheckNumberLength(qty, pr))
                throw new MessageException("数量小数位数大于" + _process.GetDigitByType(pr) + "位!");
            if (!_process.CheckNumberSize(qty, pr))
                throw new MessageException("数量大小超出系统允许最大范围!最大值为" + _process.GetMaxValeByType(pr));

            if (!_process.CheckNumberLength(floatqty, pr))
                throw new MessageException("浮动数量小数位数大于" + _process.GetDigitByType(pr) + "位!");
            if (!_process.CheckNumberSize(floatqty, pr))
                throw new MessageException("浮动数量大小超出系统允许最大范围!最大值为" + _process.GetMaxValeByType(pr));


            // With priceType 0 the price is held to unit-price decimal places, and with 1 to money
            // decimal places. The size check below uses the unit-price maximum in both cases.
            if ((priceType == 0 && !_process.CheckNumberLength(price, uprice)) || (priceType == 1 && !_process.CheckNumberLength(price, CalculationProcess.NumberType.Money)))
                throw new MessageException($"{priceCaption}小数位数大于" + _process.GetDigitByType(uprice) + "位!");
            if (!_process.CheckNumberSize(price, uprice))
                throw new MessageException($"{priceCaption}大小超出系统允许最大范围!最大值为" + _process.GetMaxValeByType(uprice));

            // The quantity must be above zero, and the float quantity must be zero or more.
            if (qty <= 0)
                throw new MessageException("委外加工单位不允许负库存，数量必须是正数！");
            if (floatqty < 0)
                throw new MessageException("委外加工单位不允许负库存，浮动数量不能为负数！");


            regex = @"^\-+[0-9]+(\.[0-9]+)?$";
            if (System.Text.RegularExpressions.Regex.IsMatch(price.ToString(), regex))
                throw new MessageException($"{priceCaption}不能为负数！");
        }


        /// <summary>
        /// Trims each serial on the model in place, then throws on the first serial already seen in
        /// this record or in an earlier record of the same import. Serials added before the throw
        /// stay in allSerialArray. The comparison is exact after trimming, so serials that differ
        /// only in case count as different.
        /// </summary>
        private void Checkserial(IniSubcontractMaterialModel data, List<string> allSerialArray, List<SerialInfo> serialArray)
        {
            //序列号 
            var serial = data.SerialList;
            if (serial != null && serial.Count > 0)
            {
                var qty = Convert.ToDecimal(data.Qty);
                for (int n = 0; n < serial.Count; n++)
                {
                    serial[n].Serial = serial[n].Serial.Trim();
                    if (serialArray.Contains(serial[n]) || allSerialArray.Contains(serial[n].Serial))
                        throw new MessageException("序列号" + serial[n].Serial + "出现重复");
                    serialArray.Add(serial[n]);
                    allSerialArray.Add(serial[n].Serial);
                }
            }
        }

        /// <summary>
        /// Builds the table parameters for all records passed in, runs the procedures in one
        /// transaction, and commits. Any error rolls back and is rethrown as MessageException, and
        /// success returns an empty string. The IDbContext parameter shadows the inherited
        /// property, so every call here goes to the context passed in.
        /// </summary>
        private string ImportIniSubcontractMaterial(List<IniSubcontractMaterialModel> excelData, IDbContext IDbContext)
        {
            IDbContext.BeginTransaction();
            #region 初始化委外加工单存储过程所需表参数

            //初始化表结构
            string[] IniSubcontractMaterial = {
               "PId", "BId", "SID", "ItemId", "GoodsNumber",
                "ProduceDate", "ValidDate", "Qty", "NQty", "Price", "RowId"
            };
            string[] PTypeSerial = {
                "PId", "BID", "Serial", "Remarks1", "Remarks2", "RowId"
            };

            // Columns are added in array order and rows are filled by position with index++, so
            // the array order and the assignments below must stay in step.
            DataTable dtIniSubcontractMaterial = new DataTable();
            foreach (var _t in IniSubcontractMaterial)
            {
                dtIniSubcontractMaterial.Columns.Add(_t);
            }

            DataTable dtPTypeSerial = new DataTable();
            // Ends up holding the BID of the last record, which is the only BID passed to the
            // serial-detail procedure.
            int _lastbid = 0;
            foreach (var _t in PTypeSerial)
            {
                dtPTypeSerial.Columns.Add(_t);
            }


            // Zero-based position of the record, written to RowId of both its item row and its
            // serial rows so the two tables can be joined.
            int _tmpid = 0;

            //初始化存储过程所需表参数
            foreach (var data in excelData)
            {
                var dr = dtIniSubcontractMaterial.NewRow();
                var index = 0;

                var _qty = Convert.ToDecimal(data.Qty);

                var _floatqty = Convert.ToDecimal(data.FloatQty);
                int _pid = data.PID;
                // Queries the product's float-unit rate through a separate context, once for each
                // record.
                var  _floatrate = GetFloatRate(_pid);
                // A float quantity of 0, including one left blank in the sheet, is replaced by qty
                // / rate: qty 12 with rate "6" gives 2. A non-zero float quantity is kept.
                if (!string.IsNullOrEmpty(_floatrate) && _floatqty == 0)
                {
                    _floatqty = _qty / decimal.Parse(_floatrate);
                }
                _lastbid = data.BID;

                dr[IniSubcontractMaterial[index++]] = _pid;
                dr[IniSubcontractMaterial[index++]] = _lastbid;
                dr[IniSubcontractMaterial[index++]] = UserInfoSetting.SID;
                dr[IniSubcontractMaterial[index++]] = data.ItemID;
                dr[IniSubcontractMaterial[index++]] = data.GoodsNumber.Trim();
                dr[IniSubcontractMaterial[index++]] = data.ProduceDate.Trim();
                dr[IniSubcontractMaterial[index++]] = data.ValidDate.Trim();
                dr[IniSubcontractMaterial[index++]] = _qty;
                dr[IniSubcontractMaterial[index++]] =_floatqty;
                dr[IniSubcontractMaterial[index++]] = data.Price;
                dr[IniSubcontractMaterial[index++]] = _tmpid;

                dtIniSubcontractMaterial.Rows.Add(dr);
                foreach (var serialInfo in data.SerialList)
                {
                    var serialdr = dtPTypeSerial.NewRow();
                    var serialindex = 0;

                    serialdr[PTypeSerial[serialindex++]] = _pid;
                    serialdr[PTypeSerial[serialindex++]] = _lastbid;
                    serialdr[PTypeSerial[serialindex++]] = serialInfo.Serial.Trim();
                    serialdr[PTypeSerial[serialindex++]] = serialInfo.Remarks1.Trim();
                    serialdr[PTypeSerial[serialindex++]] = serialInfo.Remarks2.Trim();
                    serialdr[PTypeSerial[serialindex++]] = _tmpid;
                    dtPTypeSerial.Rows.Add(serialdr);
                }

                _tmpid++;
            }
            #endregion
            var msg = string.Empty;

            
            try
            {
                #region 委外加工单
                var sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@sid", UserInfoSetting.SID);
                sqlDbParameters.Add("@items", dtIniSubcontractMaterial);
                //其他参数
                sqlDbParameters.Add("@serialList", dtPTypeSerial);
                sqlDbParameters.Add("@pricetype", this.priceType);
                IDbContext.Execute("gp_ImportIniSubcontractMaterialDT", sqlDbParameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                //导入序列号
                if (!UserConfigSetting.serialRelation)
                {
                    DataTable dtinitpserialdetail = InitPTypeSerialDetail(excelData);
                    if (dtinitpserialdetail.Rows.Count > 0)
                    {


                        var sqlDbParameters2 = new SqlDbParameters();
                        sqlDbParameters2.Add("@BID", _lastbid);
                        sqlDbParameters2.Add("@SID", UserInfoSetting.SID);
                        sqlDbParameters2.Add("@InitPTypeSerial", dtinitpserialdetail);
                        IDbContext.Execute("GP_InsertInitSubcontractMaterialSerialDT", sqlDbParameters2, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    }
                }

                // The commit comes after both procedures, so either both writes persist or neither
                // does.
                IDbContext.Commit();
                #endregion
            }
            catch (Exception ex)
            {
                // Rolls back before rethrowing, so the caller gets the message without partial
                // data.
                IDbContext.Rollback();
                throw new MessageException(ex.Message);
            }
            return msg;
        }

        //初始化序列号数据
        private DataTable InitPTypeSerialDetail(List<IniSubcontractMaterialModel> excelData)
        {
            // Builds a serial table of the same shape as the one in ImportIniSubcontractMaterial.
            // Here RowID is the record's 1-based position, so the second record's serials get
            // RowID 2 even when the first record has none. Records with a null SerialList are
            // skipped.
            string[] PTypeSerial = {
                "PID", "BID", "Serial", "Remarks1", "Remarks2", "RowID"
            };
            DataTable dtPTypeSerial = new DataTable();


            //初始化表结构
            foreach (var _t in PTypeSerial)
            {
                dtPTypeSerial.Columns.Add(_t);
            }

            //初始化存储过程所需表参数
            int _rowid = 0;
            foreach (var data in excelData)
            {
                // Counted before the serial check, so records without serials still take a number.
                _rowid++;
                var serial = data.SerialList;
                if (serial != null && serial.Count > 0)
                {
                    foreach (var serialInfo in serial)
                    {
                        //初始化单据序列号
                        var dr = dtPTypeSerial.NewRow();
                        dr["PID"] = data.PID;
                        dr["BID"] = data.BID;
                        dr["Serial"] = serialInfo.Serial.Trim();
                        dr["Remarks1"] = serialInfo.Remarks1.Trim();
                        dr["Remarks2"] = serialInfo.Remarks2.Trim();
                        dr["RowID"] = _rowid;
                        dtPTypeSerial.Rows.Add(dr);
                    }
                }
            }
            return dtPTypeSerial;

        }


        //获取浮动和基本单位之间的换算比率
        private string GetFloatRate(int productID)
        {
            // Returns the rate text of the product's float unit. It returns an empty string when
            // the product is not found or its FloatUID is empty or "0". The rate comes from a
            // left-joined assist-unit row, so a float unit with no matching row also gives an
            // empty string. Each call creates and disposes its own context, assigned to the
            // inherited IDbContext.
            using (base.IDbContext = base.DbContextFacotry.Create())
            {
                string floatrate = string.Empty;

                string sql = @"SELECT P.pid, P.FloatUID,UE1.UnitRate AS floatrate
                FROM(SELECT PID, FloatUID, SaleUnitId, BuyUnitId, StockUnitId, baseunitid
                 FROM dbo.Bas_PType WHERE PID = @ProductID) P
                LEFT JOIN dbo.Bas_PType_Unit_Assist UE1 ON p.FloatUID = UE1.UId AND P.pid
                 = UE1.PID";

                var sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@ProductID", productID);


                IHashObject first = IDbContext.SelectFirstRow(sql, sqlDbParameters, null, null, System.Data.CommandType.Text, true);
                if (first == null)
                {
                    return floatrate;
                }

                string floatuid = first.GetValue<string>("FloatUID", string.Empty);

                if (string.IsNullOrEmpty(floatuid) || first.GetValue<string>("FloatUID") == "0")
                {
                    return floatrate;


                }

                floatrate = first.GetValue("floatrate", string.Empty);

                return floatrate;

            }

        }

        //转换
        public List<IHashObject> LoadVerify(System.Data.DataTable excelData, List<Column> columns)
        {
            // Marks each row that has a special character in any cell: the row's ErrMsg column
            // gets a message naming that column's caption, and scanning of that row stops at the
            // first hit. Marked rows stay in the table and are still converted.
            foreach (DataRow item in excelData.Rows)
            {
                int index = 0;
                foreach (object cell in item.ItemArray)
                {
                    if (cell.ToString().Trim().Contains("\\") || cell.ToString().Trim().Contains("[") || cell.ToString().Trim().Contains("'") || cell.ToString().Trim().Contains("<") || cell.ToString().Trim().Contains(">") || cell.ToString().Trim().Contains("×") || cell.ToString().Trim().Contains("&") || cell.ToString().Trim().Contains("]") || cell.ToString().Trim().Contains("%") || cell.ToString().Trim().Contains("\""))
                    {
                        // Assumes columns lines up by position with the table's cells.
                        string cellName = columns[index].Caption;
                        item["ErrMsg"] = "验证失败：" + cellName + "中不能包含特殊字符[''\"\\<>×&]% ,不支持导入！";
                        break;
                    }
                    index += 1;
                }
            }
            // Merges multi-row items into one record per item and collects the per-row serial data
            // into SerialList.
            return ExcelDataConvert.MultiRowToSingleRow<SerialInfo>(excelData, "SerialList", ExcelType.IniSubcontractMaterialDt);
        }

        /// <summary>
        /// Nothing runs after loading for this import type.
        /// </summary>
        public void AfterLoad(){}
    }
}
