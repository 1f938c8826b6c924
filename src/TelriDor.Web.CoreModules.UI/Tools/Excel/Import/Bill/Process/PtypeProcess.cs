/*
 * Checks one imported bill detail row against the product, free-item, serial and unit data in the
 * database, and writes the resolved ids, flags and converted numbers back onto the row through
 * named property accessors. PtypeInfo is the entry point. It finds the product under the login
 * user's product filter and rejects blank, missing, duplicate-match and parent products. It then
 * runs the free-item, batch-number, service, serial, unit and quantity checks in a fixed order,
 * stopping at the first failure. Later steps read values that earlier steps write: PID,
 * IsBaseUnit, UnitRate, MUID and FloatUID. Each check returns null on success and an error message
 * or Result on failure, although format errors in quantity or price are thrown as MessageException
 * instead.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 单据导入公共方法
    /// </summary>
    public class PtypeProcess : Process
    {
        /// <summary>
        /// Passes the database context and import configuration to the base class, which supplies
        /// the _dbContext and _configInfo fields used by every check below.
        /// </summary>
        public PtypeProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {
        }

        /// <summary>
        /// 验证商品信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public Result PtypeInfo<T>(T detail)
        {
            // PriceSource is set before any validation, so the row carries it even when a later
            // check rejects the row.
            detail.SetPropertyValue<T>("PriceSource", 23);
            //取要导入的商品信息
            string usercode = detail.GetStringValue<T>("UserCode");
            // The batch number, free-item code and unit code are read up front and used only by
            // later steps: goodsnumber by the batch rule, itemcode by ItemInfo, and unitCode to
            // choose between UnitCheck and PtypeUnitInfo.
            string goodsnumber = detail.GetStringValue<T>("GoodsNumber");
            string itemcode = detail.GetStringValue<T>("ItemCode");
            string unitCode = detail.GetStringValue<T>("UnitCode");

            // A blank product key stops the row with code -1 before any database query is made.
            if (string.IsNullOrEmpty(usercode))
            {
                return new Result("商品信息不能为空!", -1);
            }

            // The first query reads the login user's MangerPTypeID and passes it to F_PType; the
            // single value it returns, named ptype, becomes the table source of the permission
            // join below.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@EID", SessionManager.EID);
            var ptypeFilter = _dbContext.SelectFirstRow(@"DECLARE @MangerPTypeID VARCHAR(500)
            SELECT  @MangerPTypeID = MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @EID
             SELECT  dbo.F_PType(@EID,@MangerPTypeID,0,0) AS ptype", parameters);

            StringBuilder sb = new StringBuilder(500);
            sb.AppendFormat(" SELECT P.PID,P.deleted,StopBuy,P.typeId,sonnum,IfUseGoodsNum,FloatUID,IfSerial,IsService,SerialCount,Iscombinationproduct,I.ItemTypeid,I.IsCombined,CostingMethod,BaseUnitId ");
            sb.AppendFormat(" FROM dbo.Bas_PType P");
            // The filter text is concatenated directly into the SQL, and the value that comes back
            // is used as a table source. "INNER JOIN" carries its own trailing space.
            sb.AppendFormat(" INNER JOIN " + ptypeFilter.GetValue<string>("ptype", "Bas_PType") + " P1 ON P1.PID = P.PID ");//权限控制
            sb.AppendFormat(" LEFT JOIN dbo.Bas_PType_ItemType I ON P.ItemTypeid=I.ItemTypeid");//获取商品自由项类型
            // A fresh parameter set is needed because the previous one still holds @EID, which the
            // product query does not declare.
            parameters = new SqlDbParameters();
            parameters.Add("@UserCode", usercode);
            // The same UserCode cell is compared with FullName when the import matches by name,
            // and with UserCode otherwise, so the cell must hold whichever key the configuration
            // selects.
            if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName)
            {
                sb.AppendFormat(" WHERE P.FullName = @UserCode ");
            }
            else
            {
                sb.AppendFormat(" WHERE P.UserCode = @UserCode ");
            }
            //根据商品名称导入需要对多条记录需要处理
            IHashObject ptypeInfo = null;
            var ptypeItems = _dbContext.Select(sb.ToString(), parameters);
            // Any result with more than one row is rejected, whichever key was used. With zero or
            // one row, FirstOrDefault gives either null or the single row.
            if (ptypeItems.Count() > 1)
            {
                return new Result("按商品名称匹配，商品名称存在重复情况，无法导入，请选择按编号匹配再导入。", -1);
            }
            else
            {
                ptypeInfo = ptypeItems.FirstOrDefault();
            }
            if (ptypeInfo == null)
            {//商品不存在
                return new Result("商品不存在", -1);
            }

            string pid = ptypeInfo.GetValue("pid", string.Empty);

            if (string.IsNullOrEmpty(pid))
            {
                return new Result("商品信息不合法!", -1);
            }
            // A product whose sonnum is above zero has child entries and is treated as a parent
            // product, which cannot appear on a bill.
            if (ptypeInfo.GetValue<int>("sonnum", 0) > 0)
            {
                return new Result("不能导入父类商品！", -1);
            }

            //赋值
            detail.SetPropertyValue<T>("PID", pid);
            // The serial flag, costing method and base unit id are copied onto the row. MUID holds
            // the base unit for now; PtypeUnitInfo may later replace it with the configured unit.
            detail.SetPropertyValue<T>("ifSerialNumberControl", ptypeInfo.GetValue("ifserial", false));
            detail.SetPropertyValue<T>("CostingMethod", ptypeInfo.GetValue("costingmethod", 0));
            detail.SetPropertyValue<T>("MUID", ptypeInfo.GetValue("baseunitid", 0));

            int itemTypeid = ptypeInfo.GetValue<int>("itemtypeid", 0);
            // Only an IsCombined value of exactly 1 counts as combined. A null value from the LEFT
            // JOIN, or any other value, reads as false.
            bool isCombined = ptypeInfo.GetValue<int>("iscombined", 0) == 1 ? true : false;

            detail.SetPropertyValue<T>("IsCombined", isCombined);
            // The product has a free-item type only when ItemTypeid is positive. A missing value
            // falls back to 0, which means no free item.
            bool hasFreeItem = itemTypeid > 0;

            Result result;
            string msg = "";
            // The builder is cleared so ItemInfo can reuse it as scratch space; ItemInfo clears it
            // again before each query it builds.
            sb.Length = 0;
            // Expense bills skip the free-item, serial, combination, unit and quantity steps.
            // After the product lookup, the service-goods check is the only rule that applies to
            // them.
            if (_configInfo.billtype != ExcelType.EXPENSE_VCHTYPE)
            {
                //自由项
                msg = ItemInfo<T>(detail, UserConfigSetting.IsFreeItem && hasFreeItem, sb, itemcode, isCombined, itemTypeid, _configInfo.billtype);
                if (msg != null)
                {
                    result = new Result(msg, -1);

                    return result;
                }
            }

            //批号
            bool hasGoodsno = ptypeInfo.GetValue("ifusegoodsnum", false);
            // The batch rule applies only to these five bill types and works both ways. When the
            // setting and the product both enable batch numbers, a batch number is required.
            // Otherwise any batch number is rejected; for example, if the setting is on but the
            // product has it off, a filled batch cell fails.
            if (_configInfo.billtype == ExcelType.BUY_VCHTYPE ||
                _configInfo.billtype == ExcelType.SALE_VCHTYPE ||
                _configInfo.billtype == ExcelType.IniStock||
                _configInfo.billtype == ExcelType.IniSubcontractMaterial|| _configInfo.billtype == ExcelType.IniWorkShop)
            {//这些单据中需要单据控制批号是否必填
                if (UserConfigSetting.IfUseGoodsNumber && hasGoodsno)
                {
                    if (string.IsNullOrEmpty(goodsnumber))
                    {
                        return new Result("商品启用了\"批号管理\", 请填写批号!", -1);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(goodsnumber))
                    {
                        return new Result("商品没有启用\"批号管理\", 不能填写批号!", -1);
                    }
                }
            }

            //验证商品是否为服务商品
            int[] checkService = new int[]
            { 
            412, 413, 414, 418, 419, 420, 421, 422, 17, 21, 187, 188, 201, 202, 306, 9, 14, 87, 71, 88, 72, 16, 203, 22, 140, 400, 141, 145,
            (int)ExcelType.IniStock, (int)ExcelType.EXPENSE_VCHTYPE
            };
            // Count above zero is a membership test on the bill-type list. Bill types not in the
            // list are checked only when ischeckservice is set in the configuration.
            if (checkService.Count(item => item == (int)this._configInfo.billtype) > 0 || _configInfo.ischeckservice)
            {
                if (ptypeInfo.GetValue<int>("isservice", 0) == 1)
                {
                    return new Result("导入不支持服务商品", -1);
                }
            }

            if (_configInfo.billtype != ExcelType.EXPENSE_VCHTYPE)
            {
                //商品序列号
                result = SerialProcess(detail, UserConfigSetting.mngSerial, ptypeInfo.GetValue("ifserial", false), ptypeInfo.GetValue("serialcount", 0));
                if (result != null && result.errorMsg != "")
                {
                    return result;
                }
                //组合品不允许录入
                if (ptypeInfo.GetValue<int>("iscombinationproduct", 0) == 1)
                {
                    return new Result("导入不支持组合品商品", -1);
                }

                //计量单位
                detail.SetPropertyValue<T>("IsBaseUnit", 1);
                // Only initial-stock, subcontract-material and workshop bills that have a unit
                // code in the row go through UnitCheck. All other rows take their units from the
                // product's configured unit through PtypeUnitInfo.
                if ((_configInfo.billtype == ExcelType.IniStock || _configInfo.billtype == ExcelType.IniSubcontractMaterial || _configInfo.billtype == ExcelType.IniWorkShop) && !string.IsNullOrEmpty(unitCode))
                {//填写了单位编码才走验证计量单位
                    msg = UnitCheck(detail);
                }
                else
                {//主计量单位的设置取商品配置而不会单据
                    msg = PtypeUnitInfo(detail);//取商品配置启用计量单位
                }
                if (msg != null)
                {
                    result = new Result(msg, -1);

                    return result;
                }
                string floatUID = ptypeInfo.GetValue("floatuid", string.Empty);
                // A floatuid that is blank, "0" or "-1" means the product has no float unit. For
                // example, "5" gives hasFloatUnit true and passes uid 5 to QtyCheck.
                bool hasFloatUnit = (string.IsNullOrEmpty(floatUID) || floatUID == "0" || floatUID == "-1") ? false : true;

                msg = QtyCheck(detail, hasFloatUnit, pid, hasFloatUnit ? Convert.ToInt32(floatUID) : 0);
                if (msg != null)
                {
                    result = new Result(msg, -1);

                    return result;
                }
            }
            // Null tells the caller that the row passed every check and that all resolved fields
            // have been written onto the detail.
            return null;
        }


        /// <summary>
        /// The field is static, so a single list is shared by every instance and every request
        /// running in the same process.
        /// </summary>
        public static List<string> serialList = new List<string>();   //出现相同的序列号存放在集合中
        /// <summary>
        /// 验证序列号
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="ifSerial">商品是否严密管理</param>
        /// <returns></returns>
        public Result SerialProcess<T>(T detail, bool ifSerial, bool pserial,int serialCount)
        {
            // sList holds the serial strings accepted so far and is used to find repeats within
            // this row. serliaList holds the matching SerialInfo objects and replaces the row's
            // SerialList at the end.
            List<string> sList = new List<string>();
            List<SerialInfo> olierialist = detail.GetEntityList<T, SerialInfo>("SerialList");
            List<SerialInfo> serliaList = new List<SerialInfo>();
            string sql = string.Empty;

            foreach (SerialInfo serialInfo in olierialist)
            {
                // All lookups and length checks use the trimmed serial, while the emptiness test
                // on the next line looks at the untrimmed Serial.
                string serial = serialInfo.Serial.Trim();//序列号
                // An entry with an empty serial that belongs to a different RowId rejects the
                // whole row, with wording that depends on the bill type. Here the entry's RowId
                // takes the place of the -1 code that PtypeInfo uses. Empty entries from the
                // detail's own row are skipped without error.
                if (serialInfo.RowId != detail.GetIntValue<T>("RowId") && string.IsNullOrEmpty(serialInfo.Serial))
                {
                    if (_configInfo.billtype == ExcelType.IniSubcontractMaterial)
                    {
                        return new Result("委外加工编号、商品编号为空时，序列号不能为空；或者非严密序列号，委外加工单位编号、商品编号不能为空！", serialInfo.RowId);
                    }
                    else if (_configInfo.billtype == ExcelType.IniWorkShop)
                    {
                        return new Result("车间编号、商品编号为空时，序列号不能为空；或者非严密序列号，车间编号、商品编号不能为空！", serialInfo.RowId);
                    }
                    else
                    {
                        return new Result("仓库编号、商品编号为空时，序列号不能为空；或者非严密序列号，仓库编号、商品编号不能为空！", serialInfo.RowId);
                    }
                }
                // Serials that are blank after trimming never reach serliaList, so they are
                // dropped from the row.
                if (!string.IsNullOrEmpty(serial))
                {
                    // Remarks are limited by character count, whereas the serial length rules
                    // below count bytes.
                    if (serialInfo.Remarks1.Length>250||serialInfo.Remarks2.Length>250)
                    {
                        return new Result("序列号" + serial + "的备注大于最大长度250！", serialInfo.RowId);
                    }
                    #region 是否存在
                    // num is the byte count under the process's default encoding. In a multi-byte
                    // encoding, one character can count as two or more toward the 50-byte limit
                    // and the strict length.
                    int num = Encoding.Default.GetByteCount(serial);
                    
                    SqlDbParameters parameters;
                    // For the three initial bill types, the serial is first looked up for the same
                    // product and the same warehouse (KID), subcontract unit (BID) or workshop
                    // (WID). A hit bypasses the global existence, repeat and length checks through
                    // continue.
                    if (_configInfo.billtype == ExcelType.IniStock || _configInfo.billtype == ExcelType.IniSubcontractMaterial || _configInfo.billtype == ExcelType.IniWorkShop)
                    {//委外加工，车间加工 初始库存 
                        parameters = new SqlDbParameters();
                        if (_configInfo.billtype == ExcelType.IniStock)
                        {
                            sql = @"Select COUNT(1) From dbo.Main_InitPtypeSerial WHERE Serial=@Serial AND PID =@PID AND KID =@KID";
                            parameters.Add("@Serial", serial);
                            parameters.Add("@PID", detail.GetStringValue<T>("PID"));
                            parameters.Add("@KID", detail.GetStringValue<T>("KID"));
                        }
                        else if (_configInfo.billtype == ExcelType.IniSubcontractMaterial)
                        {
                            sql = @"Select COUNT(1) From dbo.Main_InitPtypeSerial WHERE Serial=@Serial AND PID =@PID AND SubcontractBID =@BID";
                            parameters.Add("@Serial", serial);
                            parameters.Add("@PID", detail.GetStringValue<T>("PID"));
                            parameters.Add("@BID", detail.GetStringValue<T>("BID"));
                        }
                        else if (_configInfo.billtype == ExcelType.IniWorkShop)
                        {
                            sql = @"Select COUNT(1) From dbo.Main_InitPtypeSerial WHERE Serial=@Serial AND PID =@PID AND WID =@WID";
                            parameters.Add("@Serial", serial);
                            parameters.Add("@PID", detail.GetStringValue<T>("PID"));
                            parameters.Add("@WID", detail.GetStringValue<T>("WID"));
                        }
                        
                        if (Convert.ToInt32(_dbContext.ExecuteScalar<int>(sql, parameters)) > 0)
                        {//单据中存在该序列号
                            // On a hit for the same product and location, the serial is kept only
                            // under strict system serial control; otherwise, continue drops it
                            // silently.
                            if (ifSerial)
                            {
                                sList.Add(serial);
                                serliaList.Add(serialInfo);
                            }
                            continue;
                        }
                    }
                    parameters = new SqlDbParameters();
                    // The global check matches the serial against any product and location. It is
                    // reached by every other bill type, and by initial bills when the
                    // location-specific lookup found nothing.
                    sql = "Select COUNT(1) From Main_InitPtypeSerial WHERE Serial=@Serial";
                    parameters.Add("@Serial", serial);
                    if (Convert.ToInt32(_dbContext.ExecuteScalar<int>(sql, parameters)) > 0)
                    {//系统中存在该序列号
                        return new Result("序列号" + serial + "在系统中已经存在", serialInfo.RowId);
                    }

                    // The repeat test is case-sensitive and also sees serials accepted through the
                    // location-match path above.
                    if (sList.Contains(serial))
                    {//序列号存在重复
                        return new Result("序列号" + serial + "出现重复", serialInfo.RowId);
                    }

                    #endregion
                    #region 控制
                    // Under strict control with a positive serialCount, the byte length must equal
                    // it exactly. For example, with serialCount 12, "ABC123456789" (12 single-byte
                    // characters) is accepted and "ABC12345678" (11) is rejected.
                    if (ifSerial && serialCount > 0)
                    {//严密序列号
                        if (num == serialCount)
                        {
                            sList.Add(serial);
                            serliaList.Add(serialInfo);
                        }
                        else
                        {
                            return new Result("序列号" + serial + "不符合设置长度" + serialCount.ToString(), serialInfo.RowId);
                        }
                    }
                    else
                    {//非严密序列号
                        // Without a strict length, any serial up to 50 bytes is accepted.
                        if (num > 50)
                        { //设置序列号的长度
                            return new Result("序列号" + serial + "超过了最大长度50", serialInfo.RowId);
                        }
                        else
                        {
                            sList.Add(serial);
                            serliaList.Add(serialInfo);
                        }
                    }
                    #endregion
                }
            }
            // The system-level rules run only when at least one serial was accepted, and they
            // report the RowId of the first accepted entry. The serial function must be on, a
            // strict system requires the product's serial flag, and at most 1000 serials are
            // allowed.
            if (serliaList.Count > 0)
            {
                if (!UserConfigSetting.SerialNumberFunction)
                {
                    return new Result("系统未启用序列号功能，不能导入序列号", serliaList[0].RowId);
                }
                if (ifSerial && !pserial)
                {
                    return new Result("系统启用序列号严密管理，未勾选该商品序列号强制管理，不能导入序列号", serliaList[0].RowId);
                }
                if (serliaList.Count>1000)
                {
                    return new Result("序列号个数不能超过1000个", serliaList[0].RowId);
                }
            }
            // SerialList is always replaced by the accepted entries, even when none were accepted,
            // so dropped blanks and location-match skips do not survive.
            detail.SetPropertyValue<T>("SerialList", serliaList);
            return null;
        }

        /// <summary>
        /// 数量验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="hasFloatUnit">商品是否启用浮动单位</param>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <param name="roundQty"></param>
        /// <returns></returns>
        private string QtyCheck<T>(T detail, bool hasFloatUnit, string pid, int uid, int roundQty = 0)
        {
            // For initial bills with a float unit, the base quantity may be blank if a float
            // quantity is given. A blank Qty then becomes 0, which the positive-quantity rule
            // below still rejects when Costing is 1 or 3.
            if ((_configInfo.billtype == ExcelType.IniStock || this._configInfo.billtype == ExcelType.IniSubcontractMaterial || _configInfo.billtype == ExcelType.IniWorkShop) && hasFloatUnit)
            {//第4列可以为空
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("Qty")) && string.IsNullOrEmpty(detail.GetStringValue<T>("FloatQty")))
                {
                    return "请填写基本单位数量!";
                }

                if (string.IsNullOrEmpty(detail.GetStringValue<T>("Qty")))
                {
                    detail.SetPropertyValue("Qty", 0);
                }
            }
            else
            {//第3列为空
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("Qty")))
                {
                    return "请填写基本单位数量!";
                }
            }
            // The pattern takes an optional minus sign, digits and an optional decimal part. It
            // accepts "12", "-3.5" and "7." but rejects ".5", "+2", "1e3" and "1,000". A mismatch
            // is thrown rather than returned as a message.
            string pattr = @"^-?\d+\.?\d*$";
            if (!Regex.IsMatch(detail.GetStringValue<T>("Qty"), pattr))
            {
                throw new MessageException("“数量”必须为数字类型！");
            }
            //判断基本单位数量的数据是否合法
            decimal? qty = detail.GetDecimalValue<T>("Qty");

            // Zero or negative quantities are rejected only when Costing is 1 or 3. Under any
            // other costing value they pass.
            if (qty <= 0 && (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3))
            {
                return "基本单位数量必须大于零!";
            }

            CalculationProcess.NumberType numType = CalculationProcess.NumberType.Qty;
            // The digit limit and maximum for the Qty type come from CalculationProcess, and the
            // error messages read them back from the same object.
            CalculationProcess cps = new CalculationProcess(_dbContext, _configInfo);
            //判断是否小数很出小数位数限制
            if (!cps.CheckNumberLength(qty.Value, numType))
            {
                return "基本单位数量小数不能大于" + cps.GetDigitByType(numType) + "位!";
            }

            //是否小数数值过大
            if (!cps.CheckNumberSize(qty.Value, numType))
            {
                return "基本单位数量最大值为" + cps.MaxValuePriceQty + "!";
            }
            //价格或者金额
            if (detail.GetIntValue<T>("IsBaseUnit") == 0)
            {
                // With PriceType 0 the Price cell is a unit price and is checked against Price
                // limits. Any other PriceType treats it as a line amount, checked against Total
                // limits.
                if (_configInfo.PriceType == 0)
                {//单价
                    if (!Regex.IsMatch(detail.GetStringValue<T>("Price"), pattr))
                    {
                        throw new MessageException("“单价”必须为数字类型！");
                    }
                    //计量单位价格处理，
                    qty = detail.GetDecimalValue<T>("Qty");
                    decimal? rate = detail.GetDecimalValue<T>("UnitRate");
                    // The quantity is converted to base units by multiplying by UnitRate and
                    // rounding to the Qty digits. For example, 3 boxes at a rate of 12 become 36.
                    decimal? key = qty.HasValue && rate.HasValue ? qty.GetValueOrDefault() * rate.GetValueOrDefault() : default(decimal?);

                    key =decimal.Round( key.Value,cps.GetDigitByType(numType));
                    detail.SetPropertyValue<T>("Qty", key);

                    CalculationProcess cpp = new CalculationProcess(_dbContext, _configInfo);
                    decimal? number = detail.GetDecimalValue<T>("Price");
                    CalculationProcess.NumberType numType1 = CalculationProcess.NumberType.Price;
                    //判断是否小数很出小数位数限制
                    if (!cpp.CheckNumberLength(Convert.ToDecimal(number), numType1))
                    {
                        throw new MessageException("价格小数位数大于" + cpp.GetDigitByType(numType1) + "位!");
                    }

                    //是否小数数值过大
                    if (!cpp.CheckNumberSize(Convert.ToDecimal(number), numType1))
                    {
                        throw new MessageException("价格大小超出系统允许最大范围!最大值为" + cpp.GetMaxValeByType(numType1));
                    }

                    number = detail.GetDecimalValue<T>("Price");
                    rate = detail.GetDecimalValue<T>("UnitRate");
                    // The entered unit price is divided by UnitRate and rounded to the Price
                    // digits. For example, 120 per box at a rate of 12 becomes 10 per base unit.
                    // The price limits were checked on the entered price, before this division.
                    decimal? nkey = number.HasValue && rate.HasValue ? number.GetValueOrDefault() / rate.GetValueOrDefault() : default(decimal?);
                    nkey = decimal.Round(nkey.Value, cps.GetDigitByType(CalculationProcess.NumberType.Price));
                    detail.SetPropertyValue<T>("Price", nkey);
                }
                else
                {//金额
                    // An amount does not depend on the unit, so only the quantity is converted in
                    // this branch and Price is left as entered after the Total checks.
                    if (!Regex.IsMatch(detail.GetStringValue<T>("Price"), pattr))
                    {
                        throw new MessageException("“金额”必须为数字类型！");
                    }
                    //计量单位价格处理，
                    qty = detail.GetDecimalValue<T>("Qty");
                    decimal? rate = detail.GetDecimalValue<T>("UnitRate");
                    decimal? key = qty.HasValue && rate.HasValue ? qty.GetValueOrDefault() * rate.GetValueOrDefault() : default(decimal?);

                    key =decimal.Round( key.Value, cps.GetDigitByType(numType));
                    detail.SetPropertyValue<T>("Qty", key);
                    CalculationProcess cpp = new CalculationProcess(_dbContext, _configInfo);
                    decimal? number = detail.GetDecimalValue<T>("Price");
                    CalculationProcess.NumberType numType1 = CalculationProcess.NumberType.Total;
                    //判断是否小数很出小数位数限制
                    if (!cpp.CheckNumberLength(Convert.ToDecimal(number), numType1))
                    {
                        throw new MessageException("价格小数位数大于" + cpp.GetDigitByType(numType1) + "位!");
                    }

                    //是否小数数值过大
                    if (!cpp.CheckNumberSize(Convert.ToDecimal(number), numType1))
                    {
                        throw new MessageException("价格大小超出系统允许最大范围!最大值为" + cpp.GetMaxValeByType(numType1));
                    }
                }
            }
            // A blank FloatQty is derived from the base quantity, which has already been
            // converted, divided by the product's float-unit rate. For example, Qty 36 at a float
            // rate of 12 gives 3. A rate of 0 gives 0 instead of a division.
            if (hasFloatUnit)
            {//商品有浮动单位
                #region 计算浮动单位数量
                decimal nftQty = default(decimal);

                if (string.IsNullOrEmpty(detail.GetStringValue<T>("FloatQty")))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@PID", pid);
                    parameters.Add("@UID", uid);
                    decimal unitrate = _dbContext.SelectFirstRow("SELECT UnitRate FROM dbo.Bas_PType_Unit_Assist WHERE PID = @PID AND UId = @UID", parameters).GetValue<decimal>("unitrate", decimal.One);
                    nftQty = unitrate == decimal.Zero ? decimal.Zero : DigitConfigSetting.FormattingData(detail.GetDecimalValue<T>("Qty").Value / unitrate, default(DigitType));
                    detail.SetPropertyValue<T>("FloatQty", nftQty);
                }
                else
                {
                    // A float quantity given in the sheet is not compared with Qty. It is only
                    // rejected if negative under Costing 1 or 3.
                    nftQty = detail.GetDecimalValue<T>("FloatQty").Value;
                    if (nftQty < decimal.Zero && (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3))
                    {//负成本
                        return "浮动单位数量不能小于0!";
                    }
                }
                //判断是否小数很出小数位数限制
                if (!cps.CheckNumberLength(nftQty, numType))
                {
                    return "浮动单位数量小数不能大于" + cps.GetDigitByType(numType) + "位!";
                }

                //是否小数数值过大
                if (!cps.CheckNumberSize(nftQty, numType))
                {
                    return "浮动单位数量最大值为" + cps.MaxValuePriceQty + "!";
                }
                #endregion
            }
            else
            {//商品没有浮动单位
                // Without a float unit, any entered float quantity is an error, and FloatQty is
                // set to an empty string for the save step.
                if (!string.IsNullOrEmpty(detail.GetStringValue<T>("FloatQty")))
                {
                    return "商品没有浮动单位, 不能填写浮动单位数量!";
                }
                detail.SetPropertyValue<T>("FloatQty", "");
            }


            return null;
        }
        /// <summary>
        /// 验证导入的自由项
        /// </summary>
        /// <typeparam name="T">任何类型</typeparam>
        /// <param name="detail">继承自Detailpart类型的泛型</param>
        /// <param name="ifProcess"></param>
        /// <param name="stringBuilder"></param>
        /// <param name="ItemCode">自由项编码</param>
        /// <param name="isCombined"></param>
        /// <param name="itemTypeid"></param>
        /// <returns></returns>
        public string ItemInfo<T>(T detail, bool ifProcess, StringBuilder stringBuilder, string ItemCode, bool isCombined, int itemTypeid, ExcelType ExcelType)
        {
            #region 自由项验证
            if (ifProcess)
            {//商品启用自由项
                // isSave says whether a free item is required. Sales and purchase bills can relax
                // this through their own settings, while every other bill type always requires
                // one.
                bool isSave = true;
                if (ExcelType == ExcelType.SALE_VCHTYPE)
                {
                    isSave = !UserConfigSetting.allowsaleswithoutcheckfreeitemstosave;
                }
                else if (ExcelType == ExcelType.BUY_VCHTYPE)
                {
                    isSave = !UserConfigSetting.allowpurchasewithoutcheckfreeitemstosave;
                }

                // When a blank item is allowed, the method returns success without setting ItemID.
                if (string.IsNullOrEmpty(ItemCode))
                {
                    if (isSave)
                    {
                        return "商品选择了自由项, 请填写自由项!";
                    }
                    return null;
                }

                // After the replacement, "/" in the sheet acts as the separator that f_split uses
                // below; for example, "Red/XL" becomes two parts of a combined free item.
                ItemCode = ItemCode.Replace('/', 'я');//自由项里面不得存在字符/，要替换
                stringBuilder.Length = 0;

                //取自由项
                SqlDbParameters parameters = new SqlDbParameters();
                IHashObject itemInfo = null;
                if (isCombined)
                {
                    // Each part is matched by full name or code, but only against items whose
                    // ItemID appears in the ReferenceItemID values stored for this item type.
                    // STUFF with FOR XML PATH joins those values with the separator so that
                    // f_split can break them apart again.
                    stringBuilder.Append(" SELECT distinct ItemTypeid,FullName,UserCode,ItemID  ");//获取自由项样式
                    stringBuilder.Append(" FROM Bas_PType_Item D");
                    stringBuilder.Append(" INNER JOIN f_split(@values, 'я') a ");
                    if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName)
                    {
                        stringBuilder.Append(" ON a.a = D.FullName ");
                    }
                    else
                    {
                        stringBuilder.Append(" ON a.a = D.UserCode ");
                    }
                    stringBuilder.Append(" inner join f_split(STUFF(( SELECT  'я' +referenceitemid FROM Bas_PType_Item where itemtypeid=@itemtypeid FOR XML PATH('')), 1, 1, ''),'я')fa on d.itemid=fa.a");

                    parameters.Add("@values", ItemCode);
                    parameters.Add("@itemtypeid", itemTypeid);
                    var list = _dbContext.Select(stringBuilder.ToString(), parameters);
                    string[] strItemCode = ItemCode.Split('я');
                    // The query must return exactly one row per part. A part that matches nothing
                    // or more than one item fails, and so does an input that repeats a part,
                    // because DISTINCT collapses the repeat.
                    if (list == null || list.Count != strItemCode.Length)
                    {
                        return "自由项不存在!";
                    }
                    //保证按规定顺序使用
                    Dictionary<string, ItemData> items = new Dictionary<string, ItemData>();
                    // Rows are keyed by lowercased full name or code. This makes the lookup below
                    // case-insensitive, and two rows whose keys differ only in case make Add
                    // throw.
                    foreach (var value in list)
                    {
                        string ItemValueCode = value.GetValue("usercode", string.Empty);
                        string ItemValueName = value.GetValue("fullname", string.Empty);
                        string ItemIDBase = value.GetValue("itemid", string.Empty);

                        if (string.IsNullOrEmpty(ItemValueCode) || string.IsNullOrEmpty(ItemValueName) || string.IsNullOrEmpty(ItemIDBase))
                        {
                            return "自由项不存在!";
                        }
                        if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName)
                        {
                            items.Add(ItemValueName.ToLower(), new ItemData()
                            {
                                BaseItemID = int.Parse(ItemIDBase),
                                valueName = ItemValueName,
                                valueUserCode = ItemValueCode
                            });
                        }
                        else
                        {
                            items.Add(ItemValueCode.ToLower(), new ItemData()
                            {
                                BaseItemID = int.Parse(ItemIDBase),
                                valueName = ItemValueName,
                                valueUserCode = ItemValueCode
                            });
                        }
                    }
                    StringBuilder nnewItemValueCode = new StringBuilder();
                    StringBuilder nnewItemValueName = new StringBuilder();
                    // The parts are rebuilt in the order typed in the sheet, as ItemIDs and names
                    // joined by the separator. For example, Red (id 7) and XL (id 9) give "7я9"
                    // and "RedяXL".
                    foreach (var itemCode in strItemCode)
                    {
                        ItemData item;
                        items.TryGetValue(itemCode.ToLower(), out item);
                        if (item == null)
                        {
                            return "自由项不存在!";
                        }
                        if (nnewItemValueCode.Length == 0 && nnewItemValueName.Length == 0)
                        {
                            nnewItemValueCode.Append(item.BaseItemID);
                            nnewItemValueName.Append(item.valueName);
                        }
                        else
                        {
                            nnewItemValueCode.AppendFormat("я{0}", item.BaseItemID);
                            nnewItemValueName.AppendFormat("я{0}", item.valueName);
                        }
                    }
                    stringBuilder.Length = 0;
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid ");//获取自由项样式
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    // The combined item is found only when both joined strings match the stored
                    // FullName and ReferenceItemID exactly, so the sheet must list the parts in
                    // their stored order.
                    stringBuilder.Append(" WHERE FullName = @itemValueFullNameKey AND ReferenceItemID = @itemIDKey AND ItemTypeID = @ItemTypeid");
                    parameters = new SqlDbParameters();
                    parameters.Add("@itemValueFullNameKey", nnewItemValueName.ToString());
                    parameters.Add("@itemIDKey", nnewItemValueCode.ToString());
                    parameters.Add("@ItemTypeid", itemTypeid);
                }
                else
                {
                    // A plain free item is looked up by a single full name or code within the
                    // product's item type.
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid ");//获取自由项样式
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName)
                    {
                        stringBuilder.Append(" WHERE FullName = @FreeItemValue  ");
                    }
                    else
                    {
                        stringBuilder.Append(" WHERE usercode = @FreeItemValue  ");
                    }
                    stringBuilder.Append(" AND ItemTypeid = @ItemTypeid");
                    parameters = new SqlDbParameters();
                    parameters.Add("@FreeItemValue", ItemCode);
                    parameters.Add("@ItemTypeid", itemTypeid);
                }

                itemInfo = _dbContext.SelectFirstRow(stringBuilder.ToString(), parameters);
                if (itemInfo == null || string.IsNullOrEmpty(itemInfo.GetValue("itemid", string.Empty)))
                {
                    return "自由项不存在!";
                }
                //自由项类型存在但与商品所填类型不匹配
                if (itemInfo.GetValue<int>("itemtypeid", 0) != itemTypeid)
                {
                    return "所填自由项与商品所选自由项不匹配!";
                }
                // ItemID is written onto the row only after the item is found and its type matches
                // the product's.
                detail.SetPropertyValue("ItemID", itemInfo.GetValue<int>("itemid", 0));
            }
            else
            {//不允许填写自由项
                if (!string.IsNullOrEmpty(ItemCode))
                {
                    return "该商品没有选择自由项, 不能填写自由项!";
                }
                detail.SetPropertyValue("ItemID", 0);
            }
            #endregion

            return null;
        }


        /// <summary>
        /// 主计量单位的设置取商品配置而不会单据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns>验证成功返回null，验证失败返回原因</returns>
        public string PtypeUnitInfo<T>(T detail)
        {
            //计量单位
            StringBuilder stringBuilder = new StringBuilder(500);
            // {0} is filled with _configInfo.munitid, a Bas_PType column that names the configured
            // unit. The base and configured units are inner-joined, so a missing unit or assist
            // row for either one returns no row at all, whereas the float unit is optional through
            // LEFT JOIN.
            stringBuilder.Append(@"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.FloatUID AS nunitid,
                                pun.FullName AS nunit,
                                puan.UnitRate AS nunitrate,
                                p.BaseUnitId AS unitid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                p.{0} AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate
                            FROM dbo.Bas_PType p
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            INNER JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            INNER JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            WHERE p.PID=@PID ");

            SqlDbParameters parameters = new SqlDbParameters();
            // PID is read back as an int from the value that PtypeInfo stored on the row.
            parameters.Add("@PID", detail.GetIntValue<T>("PID"));
            var UnitInfo = _dbContext.SelectFirstRow(string.Format(stringBuilder.ToString(), _configInfo.munitid), parameters);
            if (UnitInfo == null)
            {
                return "商品单位信息读取失败";
            }
            string wording = "{0}信息读取错误！";
            // An empty configured unit id reports an error that uses the configured unit's display
            // name from munitname.
            if (string.IsNullOrEmpty(UnitInfo.GetValue<string>("muid", string.Empty)))
            {
                return string.Format(wording, _configInfo.munitname);
            }

            // UID is set to the base unit, while MUID and MUnitRate are set to the configured
            // unit, replacing the base unit id that PtypeInfo stored in MUID.
            detail.SetPropertyValue<T>("UID", UnitInfo.GetValue<int>("unitid", 0));
            detail.SetPropertyValue<T>("MUID", UnitInfo.GetValue<int>("muid", 0));
            detail.SetPropertyValue<T>("MUnitRate", UnitInfo.GetValue<decimal>("munitrate", decimal.One));
            int floatUID = UnitInfo.GetValue<int>("nunitid", 0);
            // A null FloatUID means no float unit, giving FloatUID 0 and rate 1. A stored value
            // that reads as 0 is reported as a float-unit read error.
            if (string.IsNullOrEmpty(UnitInfo.GetValue<string>("nunitid", string.Empty)))
            {//商品没有系统设置浮动单位
                detail.SetPropertyValue<T>("FloatUID", 0);
                detail.SetPropertyValue<T>("FloatUnitRate", decimal.One);
            }
            else
            {
                if (floatUID == 0)
                {
                    return string.Format(wording, "浮动单位");
                }
                detail.SetPropertyValue<T>("FloatUID", UnitInfo.GetValue<int>("nunitid", 0));
                detail.SetPropertyValue<T>("FloatUnitRate", UnitInfo.GetValue<decimal>("nunitrate", decimal.One));
            }

            return null;
        }

        /// <summary>
        /// Resolves the sheet's unit code to a unit id, then requires that unit to be assigned to
        /// this product and not to be a float unit, before writing UID, UnitRate and IsBaseUnit
        /// onto the row.
        /// </summary>
        public string UnitCheck<T>(T detail)
        {
            string str = "SELECT uid FROM Bas_PType_Unit";
            string msg = "";
            // The parameter is named @UserCode under both keys. The msg prefix records which key
            // was used so that the error says whether matching was by name or by code.
            if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName)
            {
                str += " where FullName =@UserCode";
                msg = "按名称匹配,";
            }
            else
            {
                str += " where UserCode =@UserCode";
                msg = "按编号匹配,";
            }
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@UserCode", detail.GetStringValue<T>("UnitCode"));
            // Only the first matching unit is taken. The lookup is not limited to the product, and
            // the assist query below decides whether the product has that unit.
            IHashObject obj = _dbContext.SelectFirstRow(str, parameters);

            if (obj == null)
            {//计量单位不存在
                return msg + "计量单位不存在";
            }

            str = " SELECT IsBaseUnit,UnitRate,ratetype FROM Bas_PType_Unit_Assist WHERE PID =@pid AND UId=@unitsid";
            // The same parameter set is reused, so @UserCode is still present when the assist
            // query runs.
            parameters.Add("@pid", detail.GetIntValue<T>("pid"));
            parameters.Add("@unitsid", obj.GetValue<int>("uid"));
            IHashObject unitInfo = _dbContext.SelectFirstRow(str, parameters);
            if (unitInfo == null)
            {
                return "该商品不存在此计量单位";
            }
            // A ratetype of 1 marks a float unit, which cannot serve as a row's unit.
            if (unitInfo.GetValue<int>("ratetype").Equals(1))
            {
                return "计量单位不能是浮动单位";
            }
            detail.SetPropertyValue<T>("UID", obj.GetValue<int>("uid", 0));
            detail.SetPropertyValue<T>("UnitRate", unitInfo.GetValue<decimal>("unitrate"));
            // IsBaseUnit takes the stored flag for this unit. A value of 0 makes QtyCheck convert
            // the row's quantity and price by UnitRate.
            detail.SetPropertyValue<T>("IsBaseUnit", unitInfo.GetValue<int>("isbaseunit", 0));
            return null;
        }
    }
}
