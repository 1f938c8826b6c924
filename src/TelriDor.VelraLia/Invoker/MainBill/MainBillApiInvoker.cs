/*
 * Routes an API call to a bill-related handler by a case-insensitive match on the method name,
 * then returns an ExecuteResult built by that handler. The handlers shown here parse the JSON
 * request held in Param into an input object and open a database connection for the account
 * database named by ZTDBName. The serial lookup runs the stored procedure Wlt_Web_GetPTypeSerial,
 * and the serial check builds and runs its own SQL batch. Bill code generation reads a bill head
 * and an employee name, then calls Gp_GetBillCode. Every public handler catches exceptions, logs
 * the message and returns an Error result with a fixed user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System.Text;
using System.Data;
using TelriDor.VelraLia.Dto;

using TelriDor.Web.Core.Billings;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using Galbenia.Dependency;
using TelriDor.Web.Models;

using TelriDor.Web.Config;

using System.Data.SqlClient;
using System.Data.SqlTypes;


using Newtonsoft.Json.Linq;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {


        #region 成员属性

        /// <summary>
        /// 单据类型Easyui前台专用
        /// </summary>
        protected BillType BillType { get; set; }

        public BillResultOutput _BillResultOutput { get; private set; }

        private object lockObject = new object();

        #endregion


        #region 构造函数

        /// <summary>
        /// Passes the service type, method name and parameter to the base invoker; Invoke and the
        /// handlers later read them back through MethodName and Param.
        /// </summary>
        public MainBillApiInvoker(Type serviceType, string methodName, object param)
            : base(serviceType, methodName, param)
        {
        }
        #endregion



        #region 调用API
        /// <summary>
        /// 调用Api并返回结果
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {

            // Stays as an Error result with an empty message when no case below matches the method
            // name.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lower-casing makes matching case-insensitive, so "GetBillCode" and "getbillcode"
            // both reach the same handler.
            switch (MethodName.ToLower())
            {

                #region Get

                case "getbillcode"://获取系统单据编码
                    result = GetBillCode();
                    break;

                case "submitbillofptype":
                    result = SubmitBillOfPType();
                    break;
                case "submitbillofmoney":
                    result = SubmitBillOfMoney();
                    break;
                case "submitbillpass":
                    result = SubmitBillPass();
                    break;
                case "submitbillredword":
                    result = SubmitBillRedWord();
                    break;
                case "billbodygetptypebyserial":
                    result = BillBodyGetPTypeBySerial();
                    break;
                case "billbodyptypecheckserial":
                    result = BillBodyPTypeCheckSerial();
                    break;

                #endregion
            }
            return result;
        }
        #endregion
        #region 方法封装

        /// <summary>
        /// 验证商品和配比关联的供应商是否和填写一致
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsPtypeUnit(SubmitBillReqData model)
        {
            // Starts true, so a request with an empty BillBodyData list passes the check.
            bool check = true;
            var sql = "SELECT COUNT(1) CountNum FROM dbo.Bas_PType_Unit_Assist WHERE PID=@PID AND UId=@MUID";
            // A single connection serves every row of the loop.
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                foreach (var item in model.BillBodyData)
                {
                    // Counts rows pairing the product PID with the unit MUID; a count of 0 means
                    // that pair is not registered.
                    int IsTrue = db.ExecuteSingle<int>(0, sql, new { MUID = item.MUID, PID = item.PID });
                    if (IsTrue == 0)
                    {
                        check = false;
                        // Stops at the first unmatched row, so the rows after it are never
                        // queried.
                        break;
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// 根据序列号查询商品
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillBodyGetPTypeBySerial()
        {
            try
            {
                BillBodyGetPTypeBySerialInputDto input = JsonConvert.DeserializeObject<BillBodyGetPTypeBySerialInputDto>(Param.ToString());
                List<BillBodyGetPTypeBySerialOutputDto> list = new List<BillBodyGetPTypeBySerialOutputDto>();
                if (input.SID.IsNullOrWhiteSpace())
                {
                    // A blank SID defaults to "2".
                    input.SID = "2";
                }
                if (input.BillType.IsNullOrWhiteSpace())
                {
                    // A blank bill type becomes the name "NULL" before Enum.Parse; a name that is
                    // not a BillTypeToId member makes Parse throw, and the catch below turns that
                    // into an Error result.
                    input.BillType = "NULL";
                }
                BillTypeToId billType = (BillTypeToId)Enum.Parse(typeof(BillTypeToId), input.BillType);
                int inOrOut = 0;
                // These bill type ids mark an inbound lookup (InOrOut = 1); every other type is
                // sent as 0.
                if (new int[] { 34, 45, 46, 215, 403, 160 }.Contains((int)billType))
                {
                    inOrOut = 1;
                }
                // int.Parse throws on a non-numeric PID, which also ends in the catch block.
                int costingMethod = GetPTypeCostingMethod(input.ZTDBName, int.Parse(input.PID));
                int serialRelation = SerialRelation(input.ZTDBName);
                // && binds tighter than ||, so the cost price is kept only when the costing method
                // is 3 and the serial relation is 1. For example, costing method 3 with serial
                // relation 0 resets the cost price to "-1".
                if (costingMethod != 3 || costingMethod == 3 && serialRelation != 1)
                {
                    input.GoodsCostPrice = "-1";
                }
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", input.LoginID);
                parameters.Add("@InOrOut", inOrOut);
                parameters.Add("@BillType", (int)billType);
                parameters.Add("@PID", input.PID);
                parameters.Add("@KID", input.KID);
                parameters.Add("@CargoId", input.CargoID);
                parameters.Add("@WID", 0);
                parameters.Add("@SubcontractBID", 0);
                parameters.Add("@ItemId", 0);
                parameters.Add("@WID", 0);
                parameters.Add("@GoodsNumber", input.GoodsNumber);
                parameters.Add("@ProduceDate", input.ProduceDate);
                parameters.Add("@ValidDate", input.ValidDate);
                // A blank cost price is sent as "-1", the same value used above to disable price
                // matching.
                parameters.Add("@CostPrice", input.GoodsCostPrice.IsNullOrWhiteSpace() ? "-1" : input.GoodsCostPrice);
                parameters.Add("@WxProperty", 0);
                parameters.Add("@LendToSaleOrBuy", 0);
                parameters.Add("@Serial", input.Serial);
                // Page must parse as an int, and the page size is fixed at 50 rows; RowCount is
                // declared as an output parameter.
                parameters.Add("@PageNo", int.Parse(input.Page));
                parameters.Add("@PageSize", 50);
                parameters.Add("@FilterRemarks", 0);
                parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // Rows from the stored procedure are mapped onto the output DTO by column name
                    // and returned as a list.
                    list = db.Query<BillBodyGetPTypeBySerialOutputDto>("Wlt_Web_GetPTypeSerial", parameters, commandType: CommandType.StoredProcedure).ToList();
                }
                return new ExecuteResult(ApiCode.Success, "", list);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                Logger.Error("wlt接口：BillBodyGetPTypeBySerial ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 校验商品序列号
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillBodyPTypeCheckSerial()
        {
            try
            {
                BillBodyPTypeCheckSerialInputDto input = JsonConvert.DeserializeObject<BillBodyPTypeCheckSerialInputDto>(Param.ToString());
                List<BillBodyPTypeCheckSerialOutputDto> list = new List<BillBodyPTypeCheckSerialOutputDto>();
                StringBuilder sql = new StringBuilder();
                StringBuilder filter = new StringBuilder();
                string serialTable = "";
                string stateWhere = "";
                string serials = "";
                // Joins the serials with the separator "я", which is also bound as @Split so that
                // f_split cuts the string at the same character. A null or empty list leaves
                // serials as an empty string.
                if (input.SerialList != null && input.SerialList.Count > 0)
                {
                    serials = string.Join("я", input.SerialList.ToArray());
                }
                // Picks the serial table by bill type: 72 and 78 use the lend table, 419 and 420
                // use the fact table, and every other type uses Main_CruPtypeSerial.
                switch ((int)input.BillType)
                {
                    case 72:
                    case 78:
                        serialTable = "Main_LendPTypeSerial";
                        break;
                    case 419:
                    case 420:
                        serialTable = "Main_FactPtypeSerial";
                        break;
                    default:
                        serialTable = "Main_CruPtypeSerial";
                        break;
                }
                // Builds the state and flag condition that is appended to the join on the serial
                // table.
                switch ((int)input.BillType)
                {
                    case 9:
                        stateWhere = " AND S.State IN (1,7) AND S.Flag = 1 ";
                        break;
                    case 6:
                    case 14:
                    case 166:
                    case 168:
                    case 172:
                    case 173:
                    case 187:
                    case 202:
                        stateWhere = " AND S.State = 1 AND S.Flag = 1 ";
                        break;
                    case 174:
                    case 175:
                        stateWhere = " AND S.State = 25 AND S.Flag = 1 ";
                        break;
                    case 34:
                    case 45:
                    case 46:
                    case 160:
                    case 215:
                    case 403:
                        // For these types, a non-"In" request leaves stateWhere empty, so no state
                        // condition is applied.
                        if (input.InOutType == "In")
                        {
                            stateWhere = " AND S.State IN (2,9,14,21) ";
                        }
                        break;
                    case 72:
                        stateWhere = " AND S.State IN (17,20) AND S.Flag = 1 AND S.BFlag = 1 ";
                        break;
                    case 88:
                        stateWhere = " AND S.State = 18 AND S.Flag = 1 ";
                        break;
                    case 412:
                        stateWhere = " AND S.State IN (1,7,40)";
                        break;
                    case 413:
                        stateWhere = " AND S.State IN (2,3,9,11,13,14,15,30,21,31)";
                        break;
                    default:
                        // For unlisted types, an inbound check accepts only state 2 and any other
                        // check accepts states 1 or 7.
                        stateWhere = input.InOutType == "In" ? "AND S.State IN (2)" : " AND S.State IN (1,7) ";
                        break;
                }
                int costingMethod = GetPTypeCostingMethod(input.ZTDBName, int.Parse(input.PID));
                int serialRelation = SerialRelation(input.ZTDBName);
                // Uses the same cost-price rule as BillBodyGetPTypeBySerial: any case other than
                // costing method 3 with serial relation 1 sets the price to "-1".
                if (costingMethod != 3 || costingMethod == 3 && serialRelation != 1)
                {
                    input.GoodsCostPrice = "-1";
                }
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The extra attribute filters are built only when the serial relation is 1,
                    // and only the non-"In" query below uses them.
                    if (serialRelation == 1)
                    {
                        if (input.CargoID.IsNotNullOrWhiteSpace())
                        {
                            filter.AppendLine(" AND S.CargoID = @CargoID");
                        }
                        if (input.ItemID.IsNotNullOrWhiteSpace())
                        {
                            filter.AppendLine(" AND S.ItemID = @ItemID");
                        }
                        if (input.ProduceDate.IsNotNullOrWhiteSpace())
                        {
                            filter.AppendLine(" AND S.ProduceDate = @ProduceDate");
                        }
                        if (input.ValidDate.IsNotNullOrWhiteSpace())
                        {
                            filter.AppendLine(" AND S.ValidDate = @ValidDate");
                        }
                        if (input.GoodsNumber.IsNotNullOrWhiteSpace())
                        {
                            filter.AppendLine(" AND S.GoodsNumber = @GoodsNumber");
                        }
                        // Requires an exact cost-price match only when a real price is given and
                        // the bill type is neither 72 nor 88.
                        if (input.GoodsCostPrice.IsNotNullOrWhiteSpace() && input.GoodsCostPrice != "-1" && !new int[] { 72, 88 }.Contains((int)input.BillType))
                        {
                            filter.AppendLine(" AND S.CostPrice = SerialT.CostPrice");
                        }
                    }
                    // Loads one row per non-empty serial into #TempSerial, carrying the request's
                    // PID, KID, batch data and cost price, so the join can compare those columns
                    // per serial.
                    sql.AppendLine(" SELECT A Serial,@PID AS PID,@KID AS KID,@CargoID AS CargoID,@ItemID AS ItemID ,@GoodsNumber AS GoodsNumber ,@GoodsOrder AS GoodsOrder , ");
                    sql.AppendLine(" CONVERT(NUMERIC(28,8),@CostPrice) AS CostPrice ,@ProduceDate AS ProduceDate ,@ValidDate AS ValidDate  ");
                    sql.AppendLine(" INTO #TempSerial FROM dbo.f_split(@Serial,@Split)  ");
                    sql.AppendLine(" WHERE ISNULL(A,'')<>'' ");
                    if (input.InOutType == "In")
                    {
                        // Inbound check: CheckStatus is 1 when the serial exists in the chosen
                        // table under the state condition, and 0 otherwise; only the serial value
                        // is matched.
                        sql.AppendLine(" SELECT SerialT.Serial,CASE WHEN ISNULL(s.Serial,'') = '' THEN  0 ELSE 1 END CheckStatus   ");
                        sql.AppendLine(" FROM #TempSerial SerialT ");
                        // Only table names and state conditions chosen from the fixed literals
                        // above are concatenated into the SQL text; request values reach the query
                        // as parameters.
                        sql.AppendLine(" LEFT JOIN dbo." + serialTable + " s ON s.Serial = SerialT.Serial " + stateWhere + "  ");
                    }
                    else
                    {
                        // Outbound check gives three outcomes. CheckStatus is 1 when the serial
                        // matches the chosen table with the same PID, KID, state and filters. It
                        // is 2 when that match fails but the serial exists anywhere in
                        // Main_CruPtypeSerial, and 0 when the serial exists nowhere.
                        sql.AppendLine(" SELECT SerialT.Serial,  ");
                        sql.AppendLine(" CASE WHEN ISNULL(s.Serial,'') = ''  ");
                        sql.AppendLine(" THEN CASE WHEN ISNULL((SELECT s.Serial FROM dbo.Main_CruPtypeSerial s WHERE SerialT.Serial = s.Serial),'') = ''  ");
                        sql.AppendLine(" \tTHEN 0 \tELSE 2 END  ");
                        sql.AppendLine(" ELSE 1 END CheckStatus  ");
                        sql.AppendLine(" FROM #TempSerial SerialT ");
                        sql.AppendLine(string.Format(" LEFT JOIN dbo.{0} s ON s.Serial = SerialT.Serial AND s.PID = SerialT.PID AND s.KID = SerialT.KID {1} {2} ", serialTable, stateWhere, filter));
                    }
                    // Dropping the temp table at the end of the batch matters because SELECT INTO
                    // would fail on a later run in the same session if #TempSerial still existed.
                    sql.AppendLine(" DROP TABLE #TempSerial ");
                    // GoodsOrder is filled from GoodsCostOrder, and a blank cost price is bound as
                    // "-1", matching the CONVERT to NUMERIC in the temp table.
                    list = db.Query<BillBodyPTypeCheckSerialOutputDto>(sql.ToString(), new
                    {
                        SID = input.SID,
                        PID = input.PID,
                        KID = input.KID,
                        CargoID = input.CargoID,
                        ItemID = input.ItemID,
                        GoodsNumber = input.GoodsNumber,
                        GoodsOrder = input.GoodsCostOrder,
                        CostPrice = input.GoodsCostPrice.IsNullOrWhiteSpace() ? "-1" : input.GoodsCostPrice,
                        ProduceDate = input.ProduceDate,
                        ValidDate = input.ValidDate,
                        Serial = serials,
                        Split = "я"
                    }).ToList();
                }
                return new ExecuteResult(ApiCode.Success, "", list);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：BillBodyPTypeCheckSerial ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取系统单据编码
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBillCode()
        {
            try
            {
                // The private overload does the work; this method only wraps its result.
                GetBillCodeReqData input = JsonConvert.DeserializeObject<GetBillCodeReqData>(Param.ToString());
                Dictionary<string, object> data = new Dictionary<string, object>();
                // The code is returned inside a dictionary under the key "BillCode".
                data.Add("BillCode", GetBillCode(input));
                return new ExecuteResult(ApiCode.Success, "", data);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetBillCode ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "提交单据失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 生成单据编码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string GetBillCode(GetBillCodeReqData model)
        {
            string where = string.Empty;
            string billCode = string.Empty;
            bool needUpdateCodeSeed = false;
            // Looks up the bill head by BillTypeID when one is supplied, and by BillType
            // otherwise.
            if (string.IsNullOrEmpty(model.BillTypeID))
            {
                where = "WHERE BillType = @BillType";
            }
            else
            {
                where = "WHERE BillTypeID = @BillTypeID";
            }
            // Only the first BillHead row is used; when no row is found, billHead is null and is
            // sent as an empty string further down.
            string sql = string.Format("SELECT TOP 1 BillHead FROM dbo.Wlt_Sys_BillName {0}", where);
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                string billHead = db.ExecuteSingle<string>("", sql, new { BillTypeID = model.BillTypeID, BillType = model.BillType });
                // Reads the full name of the logged-in employee, skipping employees marked as
                // deleted.
                string employeeName = db.ExecuteSingle<string>("", "SELECT fullname FROM dbo.Bas_Employee WHERE Deleted=0 AND EID=@LoginID;", new { LoginID = model.LoginID });
                SqlDbParameters parameters = new SqlDbParameters();
                // @BCode is an output parameter; its value is read back only after the procedure
                // has run.
                parameters.Add("@BCode", string.Empty, DbType.String, ParameterDirection.Output);
                parameters.Add("@BType", model.BillTypeID);
                parameters.Add("@BillDate", model.BillDate);
                // Month and day come from the server clock, not from BillDate.
                parameters.Add("@MONTH", Convert.ToString(DateTime.Now.Month));
                parameters.Add("@DAY", Convert.ToString(DateTime.Now.Day));
                parameters.Add("@BillFlag", billHead ?? "");
                // A blank SID defaults to 2; a non-numeric SID makes int.Parse throw, and the
                // public GetBillCode catches it.
                parameters.Add("@SID", string.IsNullOrEmpty(model.SID) ? 2 : int.Parse(model.SID));
                parameters.Add("@DFullName", "");
                parameters.Add("@CEFullName", employeeName);
                parameters.Add("@BillNumberId", -1);
                // needUpdateCodeSeed is always false here.
                parameters.Add("@needUpdateCodeSeed", needUpdateCodeSeed);
                // The procedure is called for its output parameter; any rows it returns are not
                // used.
                db.Query("Gp_GetBillCode", parameters, commandType: CommandType.StoredProcedure);
                billCode = parameters.Get<string>("@BCode");
            }
            return billCode;
        }

        /// <summary>
        /// 读取第三方支付配置
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <returns></returns>
        private bool Isusedthirdpartypay(string ZTDBName)
        {
            bool result = false;
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Returns true only when the configured usedthirdpartypay value reads as "0"; any
                // other value yields false.
                if (db.ExecuteSingle<string>("0", " SELECT [Value] as config FROM dbo.Sys_Userconfig WHERE ConfigName='usedthirdpartypay' ") == "0")
                {
                    result = true;
                }
            }
            return result;
        }

        #endregion
    }
}
