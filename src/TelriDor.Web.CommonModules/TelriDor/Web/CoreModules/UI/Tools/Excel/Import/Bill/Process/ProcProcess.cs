/*
 * Validates and completes imported bill detail rows before they are saved. Serial and remark text
 * is split, checked and rejoined with 'я'; product flags and stock batches are read from the
 * database to fill batch fields and costs; prices and quantities are checked, converted by unit
 * rates and handed to a bill calculator. CalculationDetailCurrency drives the usual path: a
 * quantity routine chosen by bill type, then CheckPriceInfo, SerialProcess or PacketSerialProcess,
 * GoodNumberCheck and the calculator, stopping at the first message returned. The string-returning
 * checks report success as an empty string (null in CheckPQtypeOrPQRatio) and change the row in
 * place through property-name helpers, so row types must expose the field names used. Database
 * work goes through the inherited _dbContext, while bill type, rate and price selection come from
 * _configInfo; CheckBillSerio expects each row's Serial already in its 'я'-joined form.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.NumericCalculator.AskResponsePrice;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.Models.Currency;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.Format;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using TelriDor.Repository;
using TelriDor.Web.Logger;
using JalviTec.ORM;


namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    using TelriDor.Web.Config;
    using TelriDor.Web.VipModules.Core.Common.Domain;

    /// <summary>
    /// Declares no fields of its own; every method works from the inherited _dbContext and
    /// _configInfo, so the bill type seen by all checks is fixed by the config passed at
    /// construction.
    /// </summary>
    public class ProcProcess : CalculationProcess
    {

        /// <summary>
        /// Passes the context and import config to the base class unchanged; everything this class
        /// reads about the bill comes from these two objects.
        /// </summary>
        public ProcProcess(IDbContext dbContext, ConfigInfo _configInfo)
            : base(dbContext, _configInfo)
        {

        }

        public void ExceProc<V, U>(V paramIn, U paramOut, string execSql)
        {
            // GetType() reflects the runtime type, so every property of an anonymous or derived
            // object is sent; a null paramIn throws here before any parameter is built.
            var vTypes = paramIn.GetType().GetProperties();

            SqlDbParameters param = new SqlDbParameters();
            foreach (PropertyInfo pi in vTypes)
            {
                // No type filter applies to inputs, so null values are sent as well, and the
                // procedure has to accept one parameter per property.
                param.Add("@" + pi.Name, pi.GetValue(paramIn));
            }

            var uTypes = paramOut.GetType().GetProperties();

            foreach (PropertyInfo pi in uTypes)
            {
                if (pi.PropertyType == typeof(String))
                {
                    param.Add("@" + pi.Name, "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                }
                else if (pi.PropertyType == typeof(int?))
                {
                    param.Add("@" + pi.Name, 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                }
                else if (pi.PropertyType == typeof(decimal?))
                {
                    // Decimal outputs are declared with precision 28 and scale 8. Values with more
                    // than 8 decimal places come back rounded by the provider.
                    param.Add("@" + pi.Name, 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
                }
            }

           // The call joins the context's current transaction, so the procedure's work commits or
           // rolls back with the rest of the import.
           _dbContext.Execute(execSql, param, _dbContext.Transaction, commandType: CommandType.StoredProcedure);



            // Read-back has to follow Execute. Output values exist only after the command has run.
            foreach (PropertyInfo pi in uTypes)
            {
                // Read-back uses the same three type tests as binding, so every bound output gets
                // its value and unbound properties keep whatever they held.
                if (pi.PropertyType == typeof(String))
                {
                    pi.SetValue(paramOut, param.Get<String>("@" + pi.Name));
                }
                else if (pi.PropertyType == typeof(int?))
                {
                    pi.SetValue(paramOut, param.Get<int?>("@" + pi.Name));
                }
                else if (pi.PropertyType == typeof(decimal?))
                {
                    pi.SetValue(paramOut, param.Get<decimal?>("@" + pi.Name));
                }
            }
        }
        /// <summary>
        /// 序列号验证: a line's serials (Serial, Remarks1, Remarks2) under the rules PacketSerialProcess applies to each side
        /// </summary>
        public string SerialProcess<T>(T detail)
        {
            // mngSerial switches on strict serial management; only under it does the product's
            // SerialCount impose an exact serial length.
            bool mngSerial = UserConfigSetting.mngSerial;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", detail.GetIntValue("PID"));
            // A PID with no Bas_PType row reads as not forced and length 0, and length 0 turns the
            // exact-length rule off in favour of the 50-character cap.
            IHashObject hash = _dbContext.SelectFirstRow("select ifserial ,SerialCount from Bas_PType where PID=@pid", param);
            bool ifserial = hash != null && hash.GetValue<bool>("ifserial");
            int serialCount = hash == null ? 0 : hash.GetValue("serialcount", 0);

            // Full-width semicolons and commas, ASCII commas and CRLF all become ';' before
            // splitting, so "A1，A2,A3" yields three serials; a lone LF is not converted, and Trim
            // only trims the ends of the whole text.
            var serialList = (detail.GetStringValue("Serial") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim().Split(';');
            // Remarks use the same separators, so the i-th remark segment belongs to the i-th
            // Serial segment, counting empty segments too.
            var remarks1Lists = (detail.GetStringValue("Remarks1") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim().Split(';');
            var remarks2Lists = (detail.GetStringValue("Remarks2") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim().Split(';');
            List<string> sList = new List<string>();
            List<string> remarks1List = new List<string>();
            List<string> remarks2List = new List<string>();
            // The index walks raw segments. For example, Serial "A;;B" with Remarks1 "r1;r2;r3"
            // pairs A with r1 and B with r3, and r2 is dropped.
            for (int i = 0; i < serialList.Length; i++)
            {
                var s = serialList[i].Trim();
                if (string.IsNullOrEmpty(s))
                    continue;
                // Serials are compared after trimming, with case-sensitive ordinal matching, so
                // "ab" and "AB" both pass; the first repeat returns at once and leaves the row
                // fields unchanged.
                if (sList.Contains(s))
                {
                    return "序列号" + s + "出现重复";
                }
                // The exact length applies only with strict management and a positive SerialCount;
                // with SerialCount 12, a 10- or 13-character serial is rejected.
                if (mngSerial && serialCount > 0 && s.Length != serialCount)
                {
                    return "序列号" + s + "不符合设置长度" + serialCount;
                }
                // This condition is the exact complement of the previous one, so a serial is held
                // to either the exact length or the 50-character cap, never both.
                if ((!mngSerial || serialCount <= 0) && s.Length > 50)
                {
                    return "序列号" + s + "超过了最大长度50";
                }
                sList.Add(s);
                // When there are fewer remarks than serials, the remark lists come out shorter,
                // and remarks beyond the last serial segment are ignored; a remark over 250
                // characters keeps its slot as "".
                if (i < remarks1Lists.Length)
                {
                    remarks1List.Add(remarks1Lists[i].Length <= 250 ? remarks1Lists[i] : "");
                }
                if (i < remarks2Lists.Length)
                {
                    remarks2List.Add(remarks2Lists[i].Length <= 250 ? remarks2Lists[i] : "");
                }
            }
            // Configuration checks follow the per-serial checks, so a malformed or repeated serial
            // is reported before a disabled feature or an unforced product.
            if (sList.Count > 0)
            {
                if (!UserConfigSetting.SerialNumberFunction)
                {
                    return "系统未启用序列号功能，不能导入序列号";
                }
                if (mngSerial && !ifserial)
                {
                    return "系统启用序列号严密管理，未勾选该商品序列号强制管理，不能导入序列号";
                }
                // Counts distinct non-empty serials that passed the checks above; 1000 is accepted
                // and 1001 is rejected.
                if (sList.Count > 1000)
                {
                    return "序列号个数不能超过1000个";
                }
            }
            // The row is rewritten only once every check has passed; an empty list joins to "", so
            // a row without serials ends with empty Serial and remark fields.
            detail.SetPropertyValue("Serial", string.Join("я", sList));
            detail.SetPropertyValue("Remarks1", string.Join("я", remarks1List));
            detail.SetPropertyValue("Remarks2", string.Join("я", remarks2List));
            return string.Empty;
        }

        /// <summary>
        /// 序列号入库验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string PacketSerialProcess<T>(T detail)
        {

            //序列号功能是否启用
            bool mngSerial = UserConfigSetting.mngSerial;

            // Two products are looked up: PID for the stock-out side and PID_In for the stock-in
            // side, each with its own force flag and serial length.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", detail.GetIntValue("PID"));

            //出库
            IHashObject hash = _dbContext.SelectFirstRow("select ifserial ,SerialCount from Bas_PType where PID=@pid", param);
            //是否强制序列号
            bool ifserial = hash != null && hash.GetValue<bool>("ifserial");
            //序列号个数
            int serialCount = hash == null ? 0 : hash.GetValue("serialcount", 0);

            //入库
            param = new SqlDbParameters();
            param.Add("@pid", detail.GetIntValue("PID_In"));

            IHashObject hash1 = _dbContext.SelectFirstRow("select ifserial ,SerialCount from Bas_PType where PID=@pid", param);
            //是否强制序列号
            bool ifserial1 = hash1 != null && hash1.GetValue<bool>("ifserial");
            //序列号个数
            int serialCount1 = hash1 == null ? 0 : hash1.GetValue("serialcount", 0);

            // Unlike the remarks below, these values get no "?? \"\"" fallback, so both Serial and
            // Serial_In must be non-null strings when this method runs.
            string Serial = detail.GetStringValue("Serial");
            string Serial_In = detail.GetStringValue("Serial_In");
            List<string> sList = new List<string>();
            List<string> Remarks1List = new List<string>();
            List<string> Remarks2List = new List<string>();


            List<string> SerialInList = new List<string>();
            List<string> Remarks1List1 = new List<string>();
            List<string> Remarks2List2 = new List<string>();
            //出库序列号去重
            Serial = Serial.Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();

            // ToList keeps empty segments; the loop skips them, but they still take up a remark
            // index.
            var serialList = Serial.Split(';').ToList();

            Serial_In = Serial_In.Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();

            // Stock-in serials are normalised with the same separator rules and validated in their
            // own loop, so the same serial may appear on both sides.
            var serialInList = Serial_In.Split(';').ToList();

            //出库序列号备注一
            string Remarks1 = (detail.GetStringValue("Remarks1") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();
            //出库序列号备注二
            string Remarks2 = (detail.GetStringValue("Remarks2") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();

            //入库序列号备注一
            string Remarks1_In = (detail.GetStringValue("Remarks1_In") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();
            //入库序列号备注二
            string Remarks2_In = (detail.GetStringValue("Remarks2_In") ?? "").Replace("；", ";").Replace("，", ";").Replace(",", ";").Replace("\r\n", ";").Trim();

            List<string> Remarks1Lists = Remarks1.Split(';').ToList();
            List<string> Remarks2Lists = Remarks2.Split(';').ToList();

            List<string> Remarks1List1s = Remarks1_In.Split(';').ToList();
            List<string> Remarks2List2s = Remarks2_In.Split(';').ToList();

            // In the stock-out loop every non-empty, non-repeated serial is kept whatever its
            // length; the length rules are applied only in the stock-in loop further down.
            for (int i = 0; i < serialList.Count; i++)
            {
                var s = serialList[i].Trim();

                // Empty segments come from trailing or doubled separators and are skipped. They
                // still use up an index, so the remark at the same position is not taken for that
                // slot.
                if (string.IsNullOrEmpty(s))
                    continue;
                int sLength = s.Length;
                //序列号去重
                if (sList.Contains(s))
                {
                    // Duplicates are checked only within the same side and the same row.
                    // CheckBillSerio catches repeats across rows.
                    return "序列号" + s + "出现重复";
                }
                if (mngSerial)
                {
                    if (serialCount > 0)
                    {
                        if (sLength == serialCount)
                        {
                            sList.Add(s);
                        }
                        else
                        {
                            //序列号不符合设置长度  加到序列号内
                            sList.Add(s);
                        }
                    }
                    else
                    {
                        sList.Add(s);
                    }
                }
                else
                {
                    sList.Add(s);
                }

                // Remarks are paired with serials by position. A remark longer than 250 characters
                // is kept as an empty slot rather than dropped, so later remarks stay aligned with
                // their serials.
                if (i < Remarks1Lists.Count)
                {
                    var r1 = Remarks1Lists[i];
                    if (r1.Length <= 250)
                    {
                        Remarks1List.Add(r1);
                    }
                    else
                    {
                        Remarks1List.Add("");
                    }
                }
                if (i < Remarks2Lists.Count)
                {
                    var r2 = Remarks2Lists[i];
                    if (r2.Length <= 250)
                    {
                        Remarks2List.Add(r2);
                    }
                    else
                    {
                        Remarks2List.Add("");
                    }
                }
            }
            // The feature checks run only when at least one serial was given. Rows without serials
            // pass even when the serial feature is off.
            if (sList.Count > 0)
            {
                if (!UserConfigSetting.SerialNumberFunction)
                {
                    return "系统未启用序列号功能，不能导入序列号";
                }
                // Under strict serial management a serial may be imported only for a product
                // flagged to force serials.
                if (mngSerial && !ifserial)
                {
                    return "系统启用序列号严密管理，未勾选该商品序列号强制管理，不能导入序列号";
                }
                // The 1000 limit applies per side and per row, after empty segments and duplicates
                // have been handled.
                if (sList.Count > 1000)
                {

                    return "序列号个数不能超过1000个";
                }
            }
            // Serial is stored joined with 'я'. Later readers split on that character, for example
            // CheckBillSerio and the 'я' split inside AnyGoodsDetail's SQL. Changing the separator
            // here breaks them.
            detail.SetPropertyValue("Serial", string.Join("я", sList));

            // Serial has already been written to the row, so an error returned from this loop
            // leaves the stock-out Serial rewritten while Serial_In and its remarks stay as
            // imported.
            for (int i = 0; i < serialInList.Count; i++)
            {
                var s = serialInList[i].Trim();

                if (string.IsNullOrEmpty(s))
                    continue;
                int sLength = s.Length;
                //序列号去重
                if (SerialInList.Contains(s))
                {
                    return "序列号" + s + "出现重复";
                }
                // Length rules here use the stock-in product's SerialCount (serialCount1), not the
                // stock-out product's value.
                if (mngSerial)
                {
                    if (serialCount1 > 0)
                    {
                        if (sLength == serialCount1)
                        {
                            SerialInList.Add(s);
                        }
                        else
                        {
                            // With a configured SerialCount, a stock-in serial must have exactly
                            // that length. For example, with SerialCount 12 a 10-character serial
                            // is rejected.
                            return "序列号" + s + "不符合设置长度" + serialCount1;
                        }
                    }
                    else
                    {
                        // With no configured length, 50 characters is the upper bound.
                        if (sLength > 50)
                            return "序列号" + s + "超过了最大长度50";
                        SerialInList.Add(s);
                    }
                }
                else
                {
                    // Without strict management, the 50-character cap applies even when the
                    // stock-in product has a SerialCount set.
                    if (sLength > 50)
                        return "序列号" + s + "超过了最大长度50";
                    SerialInList.Add(s);
                }

                if (i < Remarks1List1s.Count)
                {
                    var r1 = Remarks1List1s[i];
                    if (r1.Length <= 250)
                    {
                        Remarks1List1.Add(r1);
                    }
                    else
                    {
                        Remarks1List1.Add("");
                    }
                }
                if (i < Remarks2List2s.Count)
                {
                    var r2 = Remarks2List2s[i];
                    if (r2.Length <= 250)
                    {
                        Remarks2List2.Add(r2);
                    }
                    else
                    {
                        Remarks2List2.Add("");
                    }
                }
            }
            // Same checks as the stock-out side, but the force-flag test uses the stock-in product
            // (ifserial1) and has its own message.
            if (SerialInList.Count > 0)
            {
                if (!UserConfigSetting.SerialNumberFunction)
                {
                    return "系统未启用序列号功能，不能导入序列号";
                }
                if (mngSerial && !ifserial1)
                {
                    return "系统启用序列号严密管理，未勾选该入库商品序列号强制管理，不能导入序列号";
                }
                if (SerialInList.Count > 1000)
                {

                    return "序列号个数不能超过1000个";
                }
            }
            // The three stock-in fields are written together, only after every stock-in check has
            // passed.
            detail.SetPropertyValue("Serial_In", string.Join("я", SerialInList));
            detail.SetPropertyValue("Remarks1_In", string.Join("я", Remarks1List1));
            detail.SetPropertyValue("Remarks2_In", string.Join("я", Remarks2List2));


            param = new SqlDbParameters();

            // Serial is the local string that was normalised to ';' before the loop. It is not the
            // 'я'-joined value just stored on the detail. That is why the lookup below splits on
            // ';'.
            param.Add("@Serial", Serial);
            // The stored-remark lookup uses the stock-out PID, so it finds only serial records of
            // the stock-out product.
            param.Add("@pid", detail.GetIntValue("PID"));

            //查询序列号商品
            IHashObject dt5 = _dbContext.SelectFirstRow(@"select  stuff(( SELECT 'я' + Serial  FROM Main_CruPtypeSerial WHERE pid=@pid and Serial IN (SELECT a FROM dbo.f_split(@Serial,';'))  FOR XML path('') ), 1, 1, '') AS serial,
stuff(( SELECT 'я' + Remarks1  FROM Main_CruPtypeSerial WHERE pid=@pid and Serial IN (SELECT a FROM dbo.f_split(@Serial,';'))  FOR XML path('') ), 1, 1, '') AS remarks1,
stuff(( SELECT 'я' + Remarks2  FROM Main_CruPtypeSerial WHERE pid=@pid and Serial IN (SELECT a FROM dbo.f_split(@Serial,';'))  FOR XML path('') ), 1, 1, '') AS remarks2;", param);

            // Stock-out remarks are replaced by the ones stored against matching serials in
            // Main_CruPtypeSerial. The remarks the row supplied end up unused. If no serial
            // matches, the FOR XML subquery yields NULL and the value falls back to "".
            detail.SetPropertyValue("Remarks1", dt5.GetValue<string>("remarks1", ""));
            detail.SetPropertyValue("Remarks2", dt5.GetValue<string>("remarks2", ""));




            // Reaching here means both sides passed; callers treat the empty string as success.
            return "";

        }
        /// <summary>
        /// 检查商品编号规则
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public void GoodNumberCheck<T>(T detail)
        {

            // Batch numbers are blanked for products that do not use them; an imported GoodsNumber
            // survives only when IfUseGoodsNum is set.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", detail.GetIntValue("PID"));
            IHashObject hash = _dbContext.SelectFirstRow("select IfUseGoodsNum from Bas_PType where PID=@pid", param);
            // An unknown PID leaves the row untouched and also skips the stock-in check below,
            // because the method returns before it.
            if (hash == null)
                return;

            if (!hash.GetValue<Boolean>("ifusegoodsnum"))
            {
                detail.SetPropertyValue("GoodsNumber", "");
            }
            // Only bundled rows (WholePacketBillModelDto) carry a second product, and its
            // GoodsNumber_In is cleared by the same rule.
            if (detail is WholePacketBillModelDto)
            {
                param = new SqlDbParameters();
                param.Add("@pid", detail.GetIntValue("PID_In"));
                hash = _dbContext.SelectFirstRow("select IfUseGoodsNum from Bas_PType where PID=@pid", param);
                // A missing stock-in product ends the method quietly, leaving GoodsNumber_In as
                // imported.
                if (hash == null)
                    return;

                if (!hash.GetValue<Boolean>("ifusegoodsnum"))
                {
                    detail.SetPropertyValue("GoodsNumber_In", "");
                }
            }


        }


        /// <summary>
        /// 商品带出商品详情
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public void GoodsNumDetail<T>(T detail)
        {


            // This parameter set is used only by the F_GetCostingPrice call below; AnyGoodsDetail
            // builds its own parameters from the row.
            SqlDbParameters param = new SqlDbParameters
                {
                    { "@PID", detail.GetIntValue("PID") },
                    { "@KID", detail.GetIntValue("KID") },
                    { "@CargoID", detail.GetIntValue("CargoID") },
                    { "@ItemID", detail.GetIntValue("ItemID") },
                    { "@GoodsNumber", detail.GetStringValue("GoodsNumber") },
                    { "@ProduceDate", detail.GetStringValue("ProduceDate") },
                    { "@ValidDate", detail.GetStringValue("ValidDate") },
                    { "@Qty", detail.GetDecimalValue("Qty") }
                };
            // Stock details are read only for FIFO and WContinued costing; any other method sets
            // GoodsCostPrice to -1, meaning no batch cost is known.
            if (detail.GetIntValue("CostingMethod") == (int)CostingMethod.FIFO || detail.GetIntValue("CostingMethod") == (int)CostingMethod.WContinued)
            {
                // Serial lookup is used only when serial relation is on and the row has serials.
                // Otherwise the query is by stock batch (Main_GoodsStocks_Qty).
                if (UserConfigSetting.serialRelation && !string.IsNullOrEmpty(detail.GetStringValue("Serial")))
                {
                    AnyGoodsDetail(detail, 1);//非空与商品库存详情查询一次，存在赋值，否则赋值-1
                }
                else
                {
                    AnyGoodsDetail(detail, 2); //否则-1
                }
            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }

            // For return-type bills and non-FIFO costing, cost and price come from
            // F_GetCostingPrice for the row's quantity. A NULL result sets CostPrice to 0 and
            // leaves Price untouched.
            if ((int)_configInfo.billtype == 202 || _configInfo.billtype == ExcelType.BUYBACK_VCHTYPE_DETAIL || _configInfo.billtype == ExcelType.SALEBACK_VCHTYPE_DETAIL || (int)_configInfo.billtype == 170001
                || (int)_configInfo.billtype == 1033 || (int)_configInfo.billtype == 210001)
            {
                //（要货退货，采购退货，销售退货，核价单）

                if (detail.GetIntValue("CostingMethod") != (int)CostingMethod.FIFO)
                {
                    // The scalar function gets the row's PID, KID and Qty; FirstOrDefault gives
                    // null when no row comes back, and that case is handled the same way as a NULL
                    // cost.
                    dynamic costPrice = _dbContext.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", param, null, true).FirstOrDefault();

                    if (costPrice == null || costPrice.costprice == null)
                    {
                        detail.SetPropertyValue("CostPrice", 0);
                        return;
                    }
                    decimal price = costPrice.costprice;

                    // For WContinued costing this runs after AnyGoodsDetail, so it overwrites any
                    // batch cost that method wrote for the same bill types.
                    detail.SetPropertyValue("CostPrice", price);
                    detail.SetPropertyValue("Price", price);

                }

            }
        }

        /// <summary>
        /// 根据需要赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public void SetProperty<T>(T detail, IHashObject data)
        {
            // The cargo is taken from stock only when no cargo text was imported. It is keyed on
            // CargoInfo, not on CargoID.
            if (string.IsNullOrEmpty(detail.GetStringValue("CargoInfo")))
            {
                detail.SetPropertyValue("CargoID", data.GetValue<int>("cargoid"));
            }
            //商品品牌不为空
            if (detail.GetIntValue("ItemID") <= 0 && data.GetValue<int>("itemid", 0) > 0)
            {
                // The batch's item is taken only when the row has none and the batch has a
                // positive ItemID, so an imported item always wins.
                detail.SetPropertyValue("ItemID", data.GetValue<int>("itemid", 0));
                // Item names with 'я' are shown with '/' instead; for example, "AяB" becomes
                // "A/B".
                detail.SetPropertyValue("ItemName", data.GetValue<string>("itemname").Replace('я', '/'));
            }
            // Batch number and both dates are filled only where the import left them empty, so
            // imported values are never replaced by batch values.
            if (string.IsNullOrEmpty(detail.GetStringValue("GoodsNumber")))
            {
                detail.SetPropertyValue("GoodsNumber", data.GetValue<string>("goodsnumber"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("ProduceDate")))
            {
                detail.SetPropertyValue("ProduceDate", data.GetValue<string>("producedate"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("ValidDate")))
            {
                detail.SetPropertyValue("ValidDate", data.GetValue<string>("validdate"));
            }

        }
        /// <summary>
        /// 出入库计算成
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public void AnyGoodsDetail<T>(T detail, int type)
        {
            // type 1 reads serial records that match any of the row's serials; any other value
            // reads stock batches with a non-zero quantity.
            string sql = "";
            if (type == 1)
            {
                // The join splits @Serial on 'я', so the row's Serial must be in the joined form
                // for individual serials to match.
                sql = @"select  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname from Main_CruPtypeSerial m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID
  inner join f_split(@Serial,'я') f on m.Serial=f.a where m.PID=@pid and m.kid=@kid ";
            }
            else
            {
                // DISTINCT merges stock rows that agree on every selected column, so several
                // physical rows can still count as a single match.
                sql = @" SELECT  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname FROM dbo.Main_GoodsStocks_Qty m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID
 WHERE m.PID = @PID AND m.KID = @KID  and m.qty!= 0";
            }
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@PID", detail.GetIntValue("PID"));
            param.Add("@KID", detail.GetIntValue("KID"));
            param.Add("@Serial", detail.GetStringValue("Serial"));
            // Each filter is added only when the row supplies that value, so a row with fewer
            // details matches more batches and more often ends up with several matches.
            if (detail.GetIntValue("CargoID") > 0)
            {
                param.Add("@CargoID", detail.GetIntValue("CargoID"));
                // Appended filters need their own leading space. "AND m.ItemID" relies on the
                // previous fragment ending in a space.
                sql += " AND CargoID=@CargoID ";
            }
            if (detail.GetIntValue("ItemID") > 0)
            {
                param.Add("@ItemID", detail.GetIntValue("ItemID"));
                sql += "AND m.ItemID = @ItemID";
            }
            //非空
            if (!string.IsNullOrEmpty(detail.GetStringValue("GoodsNumber")))
            {
                param.Add("@GoodsNumber", detail.GetStringValue("GoodsNumber"));
                sql += "   AND GoodsNumber = @GoodsNumber";
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("ProduceDate")))
            {
                param.Add("@ProduceDate", detail.GetStringValue("ProduceDate"));
                sql += "  AND ProduceDate = @ProduceDate";
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("ValidDate")))
            {
                param.Add("@ValidDate", detail.GetStringValue("ValidDate"));
                sql += " AND ValidDate = @ValidDate";
            }

            param.Add("@Qty", detail.GetDecimalValue("Qty"));

            IHashObjectList hashList = _dbContext.Select(sql, param);
            // Values are applied only when exactly one batch matches. Zero or several matches
            // leave the row as is, with GoodsCostPrice set to -1.
            if (hashList != null && hashList.Count == 1)
            {
                // A missing cost column reads as -1, the same "unknown" marker used elsewhere.
                decimal costPrice = hashList[0].GetValue<decimal>("costprice", -1);
                // Only FIFO rows keep the batch cost in GoodsCostPrice; a WContinued row that
                // matched a batch still gets -1 here.
                if (detail.GetIntValue("CostingMethod") == (int)CostingMethod.FIFO)
                {
                    detail.SetPropertyValue("GoodsCostPrice", costPrice);
                }
                else
                {
                    detail.SetPropertyValue("GoodsCostPrice", -1);
                }


                // SetProperty copies from the same single matched row, and only into fields the
                // import left empty.
                SetProperty(detail, hashList[0]);


                // Return and outbound-adjustment bills price the row at the batch cost,
                // overwriting any imported price.
                if ((int)this._configInfo.billtype == 202 || _configInfo.billtype == ExcelType.SALEBACK_VCHTYPE_DETAIL || _configInfo.billtype == ExcelType.BUYBACK_VCHTYPE_DETAIL || (int)_configInfo.billtype == 170001 || (int)_configInfo.billtype == 210001
                    || (int)this._configInfo.billtype == 160001 || (int)_configInfo.billtype == 1033)
                {
                    //退货（要货退货，销售退货，采购退货,出库调整单）
                    detail.SetPropertyValue("CostPrice", costPrice);
                    detail.SetPropertyValue("Price", costPrice);

                    return;
                }


            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }

        }
        /// <summary>
        /// 发供参考成本
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public void GetReferCostPrice<T>(T detail)
        {

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", detail.GetIntValue("PID"));

            // Only the base-unit price row (IsBaseUnitID=1) is consulted; prices stored for other
            // units are not used as the reference cost.
            IHashObject hash = _dbContext.SelectFirstRow("select ReferCostPrice from Bas_PType_Price where PID=@pid and IsBaseUnitID=1", param);
            // SelectFirstRow may return null when the product has no base-unit price row. The
            // reference cost is then left empty.
            decimal? referCostPrice = hash == null ? (decimal?)null : hash.GetValue<decimal?>("refercostprice");
            detail.SetPropertyValue("ReferCostPrice", referCostPrice);

        }

        /// <summary>
        /// 检查单据是否有重复序列号
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="details"></param>
        /// <returns></returns>
        public string CheckBillSerio<T>(List<T> details)
        {
            // One list spans all rows, so a serial used on two rows is caught; repeats within one
            // row have already been rejected by the per-row serial checks.
            List<string> sList = new List<string>();
            foreach (var detail in details)
            {
                // Only Serial is compared; Serial_In values on bundled rows take no part in this
                // bill-wide check.
                var serial = detail.GetStringValue("Serial");
                if (!string.IsNullOrEmpty(serial))
                {
                    // Splitting on 'я' expects the joined form written by the serial checks; text
                    // that was never rewritten and still uses ';' would count as one value.
                    var serialList = serial.Split('я');
                    foreach (var serialNumber in serialList)
                    {
                        // Matching is case-sensitive and ordinal; the message does not say which
                        // serial repeated, and the check stops at the first one.
                        if (sList.Contains(serialNumber))
                        {
                            return "单据中序列号有重复";

                        }
                        sList.Add(serialNumber);
                    }
                }

            }
            return "";

        }
        #region 检验UserConfigSetting
        /// <summary>
        /// PQtype 与PQRatio 验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CheckPQtypeOrPQRatio<T>(T detail)
        {

            int percent = 100;
            var IsPQType = detail.GetBoolValue("IsPQType");
            // Rows with IsPQType true return null, the same value as success, so they pass with
            // PQType and PQRatio left as they were.
            if (IsPQType == true)
            {
                //组装件跳过
                return null;
            }
            // An unrecognised PQTypeInfo text is rejected at the end unless the QC option for this
            // bill type is off, in which case the first branch accepts it and forces QC off.
            var pqType = detail.GetStringValue("PQTypeInfo");
            // If the matching QC option is disabled for a purchase, self-made or subcontract bill,
            // QC is forced off whatever the text says.
            if (pqType == "不启用" || (!UserConfigSetting.AllowBuyQC && (int)_configInfo.billtype == 3010001) ||
                (!UserConfigSetting.AllowSelfMadeQC && (int)_configInfo.billtype == 701001) ||
                (!UserConfigSetting.AllowSubcontractQC && (int)_configInfo.billtype == 801001))//外加工导入要二次验证
            {
                detail.SetPropertyValue("PQType", 0);
                detail.SetPropertyValue("PQRatio", 0);
            }
            else if (pqType == "全检")
            {
                // Full inspection fixes the ratio at 100 whatever ratio was imported.
                detail.SetPropertyValue("PQType", 1);
                detail.SetPropertyValue("PQRatio", 100);
            }
            else if (pqType == "抽检")
            {
                // The ratio is first checked as text so that a non-numeric entry gets a message
                // quoting the value as typed.
                var PQRatio = detail.GetStringValue("PQRatio");
                // The regex accepts an optional leading '-', digits, and at most one '.'. For
                // example "12.5" and "7." pass, but ".5" and "1e2" do not. Negative values are
                // rejected by the range check below.
                if (!IsNumeric(PQRatio))
                {

                    return "抽检比率的值【" + PQRatio + "】必须为数值类型，请确认后重试！";
                }
                decimal? pQRatioValue = detail.GetDecimalValue("PQRatio");
                // The ratio must lie in 0 to 100 inclusive. For example 12.5 means 12.5% of the
                // quantity is sampled.
                if (pQRatioValue < 0 || pQRatioValue > percent)
                {

                    return "抽检比率的值必须大于等于0小于等于100，请确认后重试！";
                }
                //检查小数位数
                var ratioLen = DigitConfigSetting.GetRountDigit(DigitType.Percentage);
                // The decimal-place limit comes from the percentage digit setting and is checked
                // against the imported text, not against the parsed decimal.
                if (!CheckNumberLength(PQRatio.ToString(), ratioLen))
                {

                    return "抽检比率小数位数不能超过系统配置" + ratioLen + "小数位数，请确认后重试！";
                }
                // Sampling is the only mode that keeps the imported ratio; the other modes store
                // fixed values.
                detail.SetPropertyValue("PQType", 2);
                detail.SetPropertyValue("PQRatio", pQRatioValue);

            }
            else if (pqType == "免检")
            {
                detail.SetPropertyValue("PQType", 3);
                detail.SetPropertyValue("PQRatio", 0);
            }
            else
            {
                return "抽检方式必须填写不启用、全检、抽检、免检其中一种，请确认后重试！";
            }
            // Success is null here, whereas most checks in this class return "";
            // string.IsNullOrEmpty treats both as success.
            return null;

        }
        #endregion

        /// <summary>
        /// The pattern must match the whole string; \d also accepts non-ASCII decimal digits such
        /// as full-width ones, and a null argument makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public bool IsNumeric(string str)
        {
            Regex reg = new Regex(@"^[-]?\d+[.]?\d*$");
            return reg.IsMatch(str);
        }
        #region 小数位不为0不需要用到的方法

        /// <summary>
        /// 货币计算
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CalculationDetailCurrency<T>(T detail) where T : GridRowDataEntity
        {
            // Steps run in a fixed order and stop at the first non-empty message: quantities,
            // price check, serials, batch-number cleanup, then pricing; later steps are not run
            // for a failing row.
            string errMsg = "";

            // Bill types 184/185 (ask/response) use quantity ranges. Bundled ask bills use the
            // two-sided quantity logic. All others use the plain one.
            if ((int)_configInfo.billtype != 185 && (int)_configInfo.billtype != 184 && _configInfo.billtype != ExcelType.AndAskPackage)
            {
                errMsg = CalculateFloatUnit(detail);
            }
            else if (_configInfo.billtype == ExcelType.AndAskPackage)
            {
                // The cast requires bundled-bill rows to be WholePacketBillModelDto, since the
                // stock-in quantity fields exist only on that type.
                errMsg = PacketCalculateFloatUnit(detail as WholePacketBillModelDto);
            }
            else
            {
                errMsg = AskPriceCalculateFloatUnit(detail);
            }

            if (!string.IsNullOrEmpty(errMsg))
                return errMsg;

            // Bill type 701 skips the price check entirely, and the pricing step further down as
            // well.
            if ((int)_configInfo.billtype != 701)//非外加工单
            {
                // For bill type 801 only product rows carry a price. Material rows skip price
                // checks and return before pricing.
                if ((int)_configInfo.billtype != 801 || detail.DetailType == "Product")//非是计价单---外加工计价单验证产成品
                {
                    errMsg = CheckPriceInfo(detail);
                }
            }
            if (!string.IsNullOrEmpty(errMsg))
                return errMsg;

            // Bundled bills validate and rewrite the serials of both sides; all other bills handle
            // only Serial and its two remark fields.
            if (_configInfo.billtype != ExcelType.AndAskPackage)
            {
                errMsg = SerialProcess(detail);
            }
            else
            {
                errMsg = PacketSerialProcess(detail);
            }
            if (!string.IsNullOrEmpty(errMsg))
                return errMsg;

            // Runs only once the serials have passed; it can blank batch-number fields but never
            // fails the row.
            GoodNumberCheck(detail);

            // Rows exempt from pricing end here with success, after quantities and serials have
            // already been written to the row.
            if ((int)_configInfo.billtype == 701 || ((int)_configInfo.billtype == 801 && detail.DetailType != "Product"))//外加工导入------不是产品不验证单价
            {
                return "";
            }

            var priceInfo = detail.GetDecimalValue("PriceInfo");

            // Types 204, bundled ask and ask allow an empty price, which is treated as 0 below.
            if (priceInfo != null || (int)_configInfo.billtype == 204 || _configInfo.billtype == ExcelType.AndAskPackage || _configInfo.billtype == ExcelType.ASKPRICE_VCHTYPE_DETAIL)
            {


                // A null price can only reach this point for the bill types let through above, and
                // it is priced as 0.
                priceInfo = detail.GetDecimalValue("PriceInfo");
                decimal CurrencyPrice = priceInfo == null ? 0 : (decimal)priceInfo;


                var CID = this._configInfo.CID; ;

                // The config is fetched for the bill's CID, and then its currency rate and base
                // rule are replaced from the import config; a null import rate is stored as 1.
                IBillCalculatorConfig billCalculatorConfig = getCalcuatorConfig(CID);
                //币种信息


                billCalculatorConfig.Currency.Rate = (decimal)(_configInfo.Rate == null ? 1 : _configInfo.Rate);

                ////基本公式
                billCalculatorConfig.BuyBaseCalcuRule = (int)_configInfo.PriceSelect;
                //货币 -- 成本单价



                if ((int)_configInfo.billtype != 185 && (int)_configInfo.billtype != 801 && (int)_configInfo.billtype != 184 && _configInfo.billtype != ExcelType.AndAskPackage)
                {

                    // For ordinary bills, the price goes into the NM* field that matches
                    // PriceSelect, PriceStyle records which price was entered, and the calculator
                    // derives the other fields from it; any other PriceSelect value sets nothing.
                    IBillCalculatorManager billCalcuratorManager = IocManager.Resolve<IBillCalculatorManager>(new { billCalculatorConfig = billCalculatorConfig });

                    //二次验证
                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:
                            detail.NMPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.InputPrice; ;
                            //批量计算
                            billCalcuratorManager.AllNMPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:
                            {
                                //二次验证
                                detail.NMDiscountPrice = priceInfo;
                                detail.PriceStyle = PriceStyle.DiscountPrice; ;
                                //批量计算
                                billCalcuratorManager.AllNMDiscontPriceChange(detail);
                            }
                            break;
                        case PriceSelect.TaxPrice:
                            //二次验证
                            detail.NMTaxPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.TaxPrice; ;
                            //批量计算
                            billCalcuratorManager.AllNMTaxPriceChange(detail);
                            break;
                        default:
                            break;

                    }
                }
                else if ((int)_configInfo.billtype == 801)//计价单（特殊处理）
                {

                    // Type 801 differs only for PriceSelect.Price, which writes NPrice and calls
                    // AllNPriceChange instead of the NM* variants.
                    var billCalcuratorManager = IocManager.Resolve<IBillCalculatorManager>(new { billCalculatorConfig = billCalculatorConfig });
                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:

                            detail.NPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.InputPrice;

                            billCalcuratorManager.AllNPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:

                            detail.NMDiscountPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.DiscountPrice;

                            billCalcuratorManager.AllNMDiscontPriceChange(detail);
                            break;
                        case PriceSelect.TaxPrice:

                            detail.NMTaxPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.TaxPrice;

                            billCalcuratorManager.AllNMTaxPriceChange(detail);
                            break;
                        default:
                            break;

                    }
                }
                else
                {
                    // Bill types 184 and 185 and bundled bills use the ask/response calculator,
                    // with the same field mapping as ordinary bills.
                    var billCalcuratorManager = IocManager.Resolve<IAskResponseBillCalculatorManager>(new { billCalculatorConfig = billCalculatorConfig });

                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:

                            //二次验证
                            detail.NMPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.InputPrice;
                            //批量计算
                            billCalcuratorManager.AllNMPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:
                            //二次验证
                            detail.NMDiscountPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.DiscountPrice;
                            //批量计算
                            billCalcuratorManager.AllNMDiscontPriceChange(detail);
                            break;
                        case PriceSelect.TaxPrice:
                            //二次验证
                            detail.NMTaxPrice = priceInfo;
                            detail.PriceStyle = PriceStyle.TaxPrice;
                            //批量计算
                            billCalcuratorManager.AllNMTaxPriceChange(detail);
                            break;
                        default:
                            break;

                    }
                }
                return "";

            }



            // Reached when the price is empty for a bill type that requires one.
            return "单价填写错误，请确认后重试！";

        }
        /// <summary>
        /// 商品单价检验
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CheckPriceInfo<T>(T detail) where T : GridRowDataEntity
        {
            // PriceInfo is nullable; the comparisons below are false for null, so only the
            // explicit HasValue tests reject a missing price.
            var priceInfo = detail.GetDecimalValue("PriceInfo");

            // For type 801 a missing price becomes 0 instead of an error, and the other checks are
            // skipped.
            if ((int)_configInfo.billtype == 801 && !priceInfo.HasValue)//外加工计价单单价为null为想让单价保留为0
            {
                // Storing 0 on the row means the later pricing step reads 0 rather than null for
                // this row.
                detail.SetPropertyValue("PriceInfo", 0);
                return "";
            }
            // A null price is an error except for type 204, bundled bills and ask bills, which
            // continue; the negative-price check below then has no effect for them.
            if (!priceInfo.HasValue && (int)_configInfo.billtype != 204 && _configInfo.billtype != ExcelType.AndAskPackage && _configInfo.billtype != ExcelType.ASKPRICE_VCHTYPE_DETAIL)
            {
                return "单价填写错误，请确认后重试！";
            }
            if (priceInfo < 0)
            {
                return "单价不能小于0";
            }
            //检查小数位数
            var priceLen = DigitConfigSetting.GetRountDigit(DigitType.Price);
            // For an allowed null price, ToString yields "" and that empty text is what the digit
            // check receives.
            if (!CheckNumberLength(priceInfo.ToString(), priceLen))
            {
                return "单价小数位数不能超过系统配置" + priceLen + "小数位数，请确认后重试！";
            }

            if (_configInfo.billtype == ExcelType.AndAskPackage)
            {
                // PID_In is read into priceInfo as a decimal; a positive value marks a stock-in
                // product, and only then is PriceInfo_In required and checked.
                priceInfo = detail.GetDecimalValue("PID_In");
                if (priceInfo != null && priceInfo > 0)
                {
                    var priceInfoIn = detail.GetDecimalValue("PriceInfo_In");
                    if (priceInfoIn == null)
                    {
                        return "入库成本单价必填";
                    }
                    if (priceInfoIn < 0)
                    {
                        return "入库成本单价不能小于0";
                    }
                    //检查小数位数
                    if (!CheckNumberLength(priceInfoIn.ToString(), priceLen))
                    {
                        return "入库成本单价小数位数不能超过系统配置" + priceLen + "小数位数，请确认后重试！";
                    }
                }
            }
            return "";

        }
        /// <summary>
        /// 单据最外层浮动浮动单位 的 数量计算
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>ss
        /// <returns></returns>
        public string CalculateFloatUnit<T>(T detail) where T : GridRowDataEntity
        {
            // Rate 1 means the entered quantity already is the base quantity.
            int floatUnitrate = 1;
            var detailType = string.Empty;
            // Error messages get a prefix only for Product and Material rows; rows of any other
            // DetailType get none.
            if (detail.DetailType == "Product")
            {
                detailType = "产成品";
            }
            if (detail.DetailType == "Material")
            {
                detailType = "物料";
            }
            if (detail.MQty == null)
            {
                return detailType + "商品数量填写错误，请确认后重试！";
            }
            if (detail.MQty <= 0)
            {
                return detailType + "数量必须大于0!";
            }
            var qtyLen = DigitConfigSetting.GetRountDigit(DigitType.Qty);
            // The digit check applies to the entered MQty, before any multiplication by the unit
            // rate.
            if (!CheckNumberLength(detail.MQty.ToString(), qtyLen))
            {
                return detailType + "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
            }

            // Rate 1 copies the quantity without re-rounding. Any other rate is multiplied and
            // rounded to the quantity digits, and a null rate counts as 1.
            if (detail.MUnitRate == floatUnitrate)
            {
                //数量 乘以  浮动单位奖率  等于   基本数量
                detail.Qty = detail.MQty;
            }
            else
            {
                // Example: MQty 2.5 with MUnitRate 12 gives Qty 30, rounded to the quantity digit
                // setting.
                decimal MQty = detail.MQty.Value;
                decimal MUnitRate = detail.MUnitRate == null ? 1 : detail.MUnitRate.Value;
                detail.Qty = DigitConfigSetting.FormattingData(MQty * MUnitRate, DigitType.Qty);
            }
            // FloatUID null or -1 means no floating unit, and FloatQty is reset to 0.
            if (detail.FloatUID != null && detail.FloatUID != -1)
            {
                if ((detail.FloatQty ?? 0) < 0)
                {
                    return detailType + "浮动数量不能为负";
                }
                // A zero floating quantity clears the rate and ends processing, because a rate
                // cannot be derived from 0.
                if (detail.FloatQty == 0)
                {
                    detail.FloatUnitRate = 0;
                    return "";
                }

                if (!CheckNumberLength(detail.FloatQty.ToString(), qtyLen))
                {
                    return detailType + "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                }
                // When both are given, the rate is recomputed from the quantities and the imported
                // rate is overwritten. FloatQty is derived only when it is empty and a rate
                // exists.
                if (detail.FloatQty > 0 && detail.FloatUnitRate > 0)
                {
                    // Example: Qty 30 with FloatQty 2.5 sets FloatUnitRate 12 (before
                    // ToTranslateRateDecimal formatting), even if 10 was imported. When FloatQty
                    // is positive but no rate was given, neither branch runs and the rate stays
                    // empty.
                    detail.FloatUnitRate = (detail.Qty / detail.FloatQty).Value.ToTranslateRateDecimal();
                }
                else if (detail.FloatQty == null && (detail.FloatUnitRate ?? 0) > 0)
                {

                    // Example: Qty 30 with no FloatQty and FloatUnitRate 12 gives FloatQty 2.5.
                    detail.FloatQty = (detail.Qty / detail.FloatUnitRate).Value.ToTranslateRateDecimal();
                }

            }
            else
            {

                detail.FloatQty = 0;
            }

            return "";

        }
        /// <summary>
        /// 要货包单据最外层浮动浮动单位 的 数量计算
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>ss
        /// <returns></returns>
        public string PacketCalculateFloatUnit<T>(T detail) where T : WholePacketBillModelDto
        {
            int floatUnitrate = 1;
            // At least one side needs a quantity, and a side with product text (PtypeInfo or
            // PtypeInfo_In) must have its own quantity.
            if (detail.MQty == null && detail.MQty_In == null)
            {
                return "商品数量填写错误，请确认后重试！";
            }
            if (!string.IsNullOrEmpty(detail.PtypeInfo))
            {
                if (detail.MQty == null)
                {

                    return "出库商品数量填写错误，请确认后重试！";
                }
            }
            if (!string.IsNullOrEmpty(detail.PtypeInfo_In))
            {
                if (detail.MQty_In == null)
                {

                    return "入库商品数量填写错误，请确认后重试！";
                }
            }



            // Rejected only when both sides are non-positive. A null quantity makes its comparison
            // false, so one empty side does not trigger the error.
            if (detail.MQty <= 0 && detail.MQty_In <= 0)
            {
                return "数量必须大于0!";
            }
            var qtyLen = DigitConfigSetting.GetRountDigit(DigitType.Qty);


            // Each side is processed only when its quantity is present; the stock-out side
            // finishes first, so an error on the stock-in side leaves stock-out values already
            // written.
            if (detail.MQty != null)
            {
                if (!CheckNumberLength(detail.MQty.ToString(), qtyLen))
                {
                    return "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                }
                if (detail.MUnitRate == floatUnitrate)
                {
                    //数量 乘以  浮动单位奖率  等于   基本数量
                    detail.Qty = detail.MQty;
                }
                else
                {
                    decimal MQty = detail.MQty.Value;
                    decimal MUnitRate = detail.MUnitRate == null ? 1 : detail.MUnitRate.Value;
                    detail.Qty = DigitConfigSetting.FormattingData(MQty * MUnitRate, DigitType.Qty);
                }

                //浮动单位不为空
                if (detail.FloatUID != null && detail.FloatUID != -1)
                {
                    if ((detail.FloatQty ?? 0) < 0)
                    {
                        return "浮动数量不能为负";
                    }
                    // Unlike CalculateFloatUnit, a zero or missing FloatQty does not end
                    // processing here; the rate is cleared and the branches below decide what
                    // follows.
                    if ((detail.FloatQty ?? 0) == 0 || detail.FloatQty == null)
                    {
                        detail.FloatUnitRate = 0;
                    }
                    if (detail.FloatQty != null && !CheckNumberLength(detail.FloatQty.ToString(), qtyLen))
                    {
                        return "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                    }
                    // When no usable rate exists but Qty and a positive FloatQty do, the rate is
                    // derived as Qty / FloatQty.
                    if ((detail.FloatQty ?? 0) > 0 && (detail.FloatUnitRate ?? 0) <= 0 &&
                        detail.Qty != null)
                    {
                        // An imported positive rate is kept as given even when FloatQty is also
                        // given, unlike CalculateFloatUnit, which recomputes it. Example: Qty 24
                        // and FloatQty 4 with no rate give FloatUnitRate 6.
                        detail.FloatUnitRate = (detail.Qty / detail.FloatQty).Value.ToTranslateRateDecimal();
                    }
                    else if (detail.FloatQty == null && detail.FloatUnitRate != null && (detail.FloatUnitRate ?? 0) != 0)
                    {
                        detail.FloatQty = (detail.Qty / detail.FloatUnitRate).Value.ToTranslateRateDecimal();
                    }
                }
                else
                {
                    detail.FloatQty = 0;
                }

            }
            // The stock-in side repeats the stock-out steps on the _In fields, with its own unit
            // rate MUnitRate_In and floating unit FloatUID_In.
            if (detail.MQty_In != null)
            {
                if (!CheckNumberLength(detail.MQty_In.ToString(), qtyLen))
                {
                    return "入库数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                }

                //退货明细数值


                if (detail.MUnitRate_In == floatUnitrate)
                {
                    //数量 乘以  浮动单位奖率  等于   基本数量
                    detail.Qty_In = detail.MQty_In;
                }
                else
                {
                    decimal MQty = detail.MQty_In.Value;
                    decimal MUnitRate = detail.MUnitRate_In == null ? 1 : detail.MUnitRate_In.Value;

                    // Example: MQty_In 3 with MUnitRate_In 10 gives Qty_In 30, rounded to the
                    // quantity digits.
                    detail.Qty_In = DigitConfigSetting.FormattingData(MQty * MUnitRate, DigitType.Qty);
                }


                //浮动单位不为空
                if (detail.FloatUID_In != null && detail.FloatUID_In != -1)
                {
                    if ((detail.FloatQty_In ?? 0) < 0)
                    {
                        return "入库浮动数量不能为负";
                    }
                    if ((detail.FloatQty_In ?? 0) == 0 || detail.FloatQty_In == null)
                    {
                        detail.FloatUnitRate_In = 0;
                    }
                    if (detail.FloatQty_In != null && !CheckNumberLength(detail.FloatQty_In.ToString(), qtyLen))
                    {
                        return "入库数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                    }
                    if ((detail.FloatQty_In ?? 0) > 0 && (detail.FloatUnitRate_In ?? 0) <= 0 &&
                        detail.Qty_In != null)
                    {
                        detail.FloatUnitRate_In = (detail.Qty_In / detail.FloatQty_In).Value.ToTranslateRateDecimal();
                    }
                    else if (detail.FloatQty_In == null && detail.FloatUnitRate_In != null && (detail.FloatUnitRate_In ?? 0) != 0)
                    {
                        detail.FloatQty_In = (detail.Qty_In / detail.FloatUnitRate_In).Value.ToTranslateRateDecimal();
                    }
                }
                else
                {
                    detail.FloatQty_In = 0;
                }

            }
            return "";


        }



        /// <summary>
        /// 询价单 / 询价回复单 / 调价单----用 数量上线 数量下线计算原始数量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string AskPriceCalculateFloatUnit<T>(T detail) where T : GridRowDataEntity
        {

            int floatUnitrate = 1;

            //一个界面两个用途
            if (detail.ARType != "单一")
            {
                // Any ARType other than the exact single-mode text counts as range mode: the lower
                // bound is required, and an upper bound, when given, must not be below it.
                if (detail.MinMQty == null)
                {
                    return "商品数量下限填写错误";
                }
                if (detail.MaxMQty < detail.MinMQty && detail.MaxMQty != null)
                {
                    return "区间模式时，数量上限不能小于数量上限！";
                }
            }
            else
            {
                // Single mode uses MinMQty for both bounds, so all later logic sees equal bounds
                // and any imported MaxMQty is discarded.
                detail.MaxMQty = detail.MinMQty;
            }
            // Comparisons with a null operand are false, so a missing MaxMQty passes these checks.
            if (detail.MaxMQty <= 0)
            {
                return "数量上限必须大于0!";
            }
            if (detail.MinMQty <= 0)
            {
                return "数量下限必须大于0!";
            }

            var qtyLen = DigitConfigSetting.GetRountDigit(DigitType.Qty);
            if (!CheckNumberLength(detail.MaxMQty.ToString(), qtyLen))
            {
                return "数量上限小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
            }
            if (!CheckNumberLength(detail.MinMQty.ToString(), qtyLen))
            {
                return "数量下限小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
            }
            // With rate 1 both bounds are copied without rounding; otherwise each bound that is
            // present is multiplied and rounded. For example, bounds 2 and 5 at rate 12 give 24
            // and 60.
            if (detail.MUnitRate == floatUnitrate)
            {
                //数量 乘以  浮动单位奖率  等于   基本数量
                detail.MinQty = detail.MinMQty;
                detail.MaxQty = detail.MaxMQty;
            }
            else
            {
                decimal MUnitRate = detail.MUnitRate == null ? 1 : detail.MUnitRate.Value;
                if (detail.MaxMQty != null)
                {
                    decimal maxMQty = detail.MaxMQty.Value;
                    detail.MaxQty = DigitConfigSetting.FormattingData(maxMQty * MUnitRate, DigitType.Qty);
                }
                if (detail.MinMQty != null)
                {
                    decimal minMQty = detail.MinMQty.Value;
                    detail.MinQty = DigitConfigSetting.FormattingData(minMQty * MUnitRate, DigitType.Qty);
                }
            }


            //浮动单位不为空
            if (detail.FloatUID != null && detail.FloatUID != -1)
            {
                if ((detail.MaxFloatQty ?? 0) < 0)
                {
                    return "浮动数量上限不能为负";
                }
                if ((detail.MinFloatQty ?? 0) < 0)
                {
                    return "浮动数量下限不能为负";
                }
                // A missing or zero minimum floating quantity clears the rate, and the floating
                // quantities then default to 0 in range mode.
                if ((detail.MinFloatQty ?? 0) == 0 || detail.MinFloatQty == null)
                {

                    detail.FloatUnitRate = 0;
                }

                if (detail.MaxFloatQty < detail.MinFloatQty && detail.MaxFloatQty != null)
                {
                    return "浮动数量上限不能小于浮动数量下限！";
                }

                if (detail.ARType == "单一")
                {
                    // Single mode copies the minimum floating quantity to the maximum and derives
                    // neither from the base quantities.
                    detail.MaxFloatQty = detail.MinFloatQty;
                }
                else
                {
                    // In range mode the floating quantities are derived from the base quantities.
                    // For example, MinQty 36 with FloatUnitRate 12 gives MinFloatQty 3.
                    if (detail.MinQty != null && detail.FloatUnitRate != 0)
                    {
                        detail.MinFloatQty = (detail.MinQty / detail.FloatUnitRate).Value.ToTotal();

                    }
                    if (detail.MaxQty != null && detail.FloatUnitRate != 0)
                    {

                        detail.MaxFloatQty = (detail.MaxQty / detail.FloatUnitRate).Value.ToTotal();
                    }
                    // Only a rate of exactly 0 fills empty floating bounds with 0; a null rate
                    // leaves them null.
                    if (detail.FloatUnitRate == 0 && detail.FloatUnitRate != null)//浮动单位比率给值
                    {
                        if (detail.MaxFloatQty == null)
                        {
                            detail.MaxFloatQty = 0;
                        }
                        if (detail.MinFloatQty == null)
                        {
                            detail.MinFloatQty = 0;
                        }
                    }
                }


                // The digit checks run on the final floating bounds, including values just derived
                // from the base quantities.
                if (!CheckNumberLength(detail.MinFloatQty.ToString(), qtyLen))
                {
                    return "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                }
                if (!CheckNumberLength(detail.MaxFloatQty.ToString(), qtyLen))
                {
                    return "数量小数位数不能超过系统配置" + qtyLen + "小数位数，请确认后重试！";
                }


            }
            else
            {
                //总体计算
                detail.FloatQty = 0;
                // Without a floating unit, both floating bounds are cleared to null, while
                // FloatQty is set to 0.
                detail.MinFloatQty = null;
                detail.MaxFloatQty = null;
            }

            return "";



        }

        /// <summary>
        /// 即时物流仿给的数量都是0   计算明细
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string ZeroDetailCurrency<T>(T detail) where T : GridRowDataEntity
        {
            // The discount is set to 1 and every price, total and tax field is zeroed before
            // quantities are computed, so none of the row's imported amounts survive.
            int discount = 1;//折扣
            #region 合同价格清空   赋值0  因为仿导入的数量都是0
            //仿导入Excell和Zero这两个代码只此另外两处
            detail.SetPropertyValue("Price", 0M);
            detail.SetPropertyValue("NMPrice", 0M);
            detail.SetPropertyValue("NPrice", 0M);
            detail.SetPropertyValue("MPrice", 0M);
            detail.SetPropertyValue("DiscountPrice", 0M);
            detail.SetPropertyValue("NDiscountPrice", 0M);
            detail.SetPropertyValue("NMDiscountPrice", 0M);
            detail.SetPropertyValue("TaxPrice", 0M);
            detail.SetPropertyValue("NTaxPrice", 0M);
            detail.SetPropertyValue("NMTaxPrice", 0M);


            detail.SetPropertyValue("TaxTotal", 0M);
            detail.SetPropertyValue("NTaxTotal", 0M);
            detail.SetPropertyValue("DiscountTotal", 0M);

            detail.SetPropertyValue("NDiscountTotal", 0M);
            detail.SetPropertyValue("Total", 0M);
            detail.SetPropertyValue("NTotal", 0M);

            detail.SetPropertyValue("TaxMoney", 0M);
            detail.SetPropertyValue("NTaxMoney", 0M);
            detail.Discount = discount;
            detail.SetPropertyValue("Tax", 0M);
            #endregion

            string errMsg = "";



            //计算单位、数量
            if ((int)_configInfo.billtype != 185 && (int)_configInfo.billtype != 184)
            {
                // Only quantities are computed: no price check, serial step or calculator call
                // follows, and bundled bills are routed to CalculateFloatUnit here too.
                errMsg = CalculateFloatUnit(detail);
            }
            else
            {
                errMsg = AskPriceCalculateFloatUnit(detail);
            }


            // The range totals are cleared only for the bound that exists, so the fields of a
            // missing bound are left as they were.
            if (detail.MaxMQty != null)
            {
                detail.SetPropertyValue("NMaxDiscountTotal", 0M);
                detail.SetPropertyValue("NMaxTaxMoney", 0M);
                detail.SetPropertyValue("NMaxTotal", 0M);
                detail.SetPropertyValue("NMaxTaxTotal", 0M);
                detail.SetPropertyValue("MaxDiscountTotal", 0M);
                detail.SetPropertyValue("MaxTaxMoney", 0M);
                detail.SetPropertyValue("MaxTotal", 0M);
                detail.SetPropertyValue("MaxTaxTotal", 0M);
            }
            if (detail.MinMQty != null)
            {
                detail.SetPropertyValue("NMinDiscountTotal", 0M);
                detail.SetPropertyValue("NMinTaxMoney", 0M);
                detail.SetPropertyValue("NMinTotal", 0M);
                detail.SetPropertyValue("NMinTaxTotal", 0M);
                detail.SetPropertyValue("MinDiscountTotal", 0M);
                detail.SetPropertyValue("MinTaxMoney", 0M);
                detail.SetPropertyValue("MinTotal", 0M);
                detail.SetPropertyValue("MinTaxTotal", 0M);
            }



            // The range totals are zeroed before the quantity error is returned, so a failing row
            // still has its totals cleared.
            if (!string.IsNullOrEmpty(errMsg))
                return errMsg;

            return "";


        }

        #endregion
    }

}
