/*
 * Validates bills before they are saved or posted, throwing BillHandleResultException either as a
 * hard error or as a confirmation the caller can answer. Database checks go through the injected
 * IDbContext, mixing inline SQL with stored procedures, and read switches from SysDataSetting,
 * UserConfigSetting, ApplicationSetting and LimitSetting. While walking detail rows, callers fill
 * lists with AppendVirtualToTable and AppendCostPriceToTable, then hand them to CheckVirtualStock,
 * CheckVirtualStockAfterSave or ValidateCostPrice, which send them to stored procedures as tables.
 * The class holds no state beyond the context. CheckUnderGoodsStocks and GetStockAlarmExList
 * report through their return values instead of throwing.
 */
using Galbenia;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.VipModules.Core.Common.Domain;
using TelriDor.Web.VipModules.Core.Common.Entities;
using VirtualStockEntity = TelriDor.Web.VipModules.Core.Common.Entities.VirtualStockEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
namespace TelriDor.Web.VipModules.Core.Common.Validation
{
    /// <summary>
    /// Each public check is independent: it reads what it needs, then either returns or throws
    /// through BillHandleResultException.
    /// </summary>
    public class CommonDomainValidator
    {
        #region 构造函数

        /// <summary>
        /// The context given here is the one every query in this class runs on.
        /// </summary>
        public CommonDomainValidator(IDbContext dbContext)
        {
            IDbContext = dbContext;
        }

        #endregion

        #region 属性

        /// <summary>
        /// Protected with a setter, so a derived validator can read or swap the connection these
        /// checks use.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        #endregion

        public void CheckValidateAccount()
        {
            // ThrowError(condition, message) throws only when the condition is true, so this fails
            // exactly when the account set is not flagged as activated.
            BillHandleResultException.ThrowError(!SysDataSetting.IfValidateAccount, "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！");
        }
        /// <summary>
        /// Rejects a bill code already used in the index table for this bill type. A positive
        /// billnumberid excludes the bill itself, so resaving bill 500 with its own code finds no
        /// row. A new bill passes 0, so any existing row counts. Even a match is allowed when
        /// BillCodeAllowRepeat is on.
        /// </summary>
        public void CheckBillCode(BillType billtype, string billcode, long billnumberid)
        {
            StringBuilder strSql = new StringBuilder(100);
            // Only the table name is formatted into the SQL text; the code and id travel as
            // parameters.
            strSql.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode", BillIndexHelper.GetIndexTableName(billtype));
            if (billnumberid > 0)
                strSql.Append(" AND BillNumberID <> @billnumberid");
            // Both values are always supplied, even when the BillNumberID clause was not appended.
            var model = IDbContext.QueryFirstOrDefault(strSql.ToString(), new { billnumberid = billnumberid, billcode = billcode });
            if (model != null && !UserConfigSetting.BillCodeAllowRepeat)
                BillHandleResultException.ThrowError(string.Format("系统数据库中已经存在与 [ {0} ] 相同编号的单据，不允许保存", billcode));
        }

        /// <summary>
        /// Same lookup as CheckBillCode, but it raises a confirmation of type MsgType.WithRecode
        /// instead of an error, so the caller can offer to generate a new code.
        /// </summary>
        public void CheckBillCodeWithConfirm(BillType billtype, string billcode, long billnumberid)
        {
            StringBuilder strSql = new StringBuilder(100);
            strSql.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode", BillIndexHelper.GetIndexTableName(billtype));
            if (billnumberid > 0)

                strSql.Append(" AND BillNumberID <> @billnumberid");

            var model = IDbContext.QueryFirstOrDefault(strSql.ToString(), new { billnumberid = billnumberid, billcode = billcode });

            BillHandleResultException.ThrowConfirm(model != null && !UserConfigSetting.BillCodeAllowRepeat, string.Format("【{0}】单据编号重复，不能过账。是否由系统自动生成新的单据编号？", billcode), MsgType.WithRecode);
        }
        public void CheckAcItems(int aid1, int sid)
        {
        }
        public void CheckCid(int aid1, int sid, int cid)
        {
        }

        /// <summary>
        /// Runs only when branches open independently; otherwise any bill date passes.
        /// </summary>
        public void CheckBillDateWhenStypeIndependentOpen(int sid, bool isini, string billdate)
        {
            if (UserConfigSetting.StypeIndependentOpen)
            {
                // Reads the period and year in which the branch was started.
                var stypeinfo = IDbContext.QueryFirstOrDefault("SELECT sfperiod,SFYear from sys_stype_userconfig where SID=@SID", new { SID = sid });

                // A missing row, or a start period of 0, counts as "not configured" and stops the
                // save.
                BillHandleResultException.ThrowError((stypeinfo == null || stypeinfo.Count == 0 || stypeinfo.GetValue<int>("sfperiod", 0) == 0), "本单对应分支机构未设置启用期间！");

                var period = stypeinfo.GetValue<int>("sfperiod");
                var fyear = stypeinfo.GetValue<int>("sfyear");

                var fbegindttype = IDbContext.QueryFirstOrDefault("select fbegin from ac_period where fperiod=@period and fyear=@fyear", new { period = period, fyear = fyear });

                // If ac_period has no row for that period and year, the date is not checked at
                // all.
                if (fbegindttype == null || fbegindttype.Count == 0)
                    return;

                var fbegin = fbegindttype.GetValue<DateTime>("fbegin");

                // Opening bills must be dated strictly before the period start, and normal bills
                // on or after it. For a period starting on day D, an opening bill dated D is
                // rejected and a normal bill dated D passes. An unparseable billdate makes
                // Convert.ToDateTime throw a FormatException.
                if (isini)
                    BillHandleResultException.ThrowError((Convert.ToDateTime(billdate) >= fbegin), string.Format("录单日期不能大于分支机构的启用期间（{0}期），请调整录单日期！", period));
                else
                    BillHandleResultException.ThrowError((Convert.ToDateTime(billdate) < fbegin), string.Format("单据日期不能早于分支机构的启用期间（{0}期），请调整单据日期！", period));
            }
        }

        /// <summary>
        /// 是否服务类商品
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool IsServicePType(int pid)
        {
            // True only when the product row exists and is flagged IsService=1; an unknown pid
            // gives false.
            return IDbContext.QueryFirstOrDefault("SELECT 1 FROM bas_Ptype WHERE pid=@pid AND IsService=1", new { pid = pid }) != null;
        }


        /// <summary>
        /// 检验单据中的币种是否符合业务逻辑
        /// 当币种转换率为1时，原币应等于本币
        /// </summary>
        public void CheckRate(decimal rate, decimal totalmoney, decimal ntotalmoney, decimal totalinmoney, decimal ntotalinmoney)
        {
            // Only an exact rate of 1 is checked. For example, rate 1 with totalmoney 100 and
            // ntotalmoney 99.99 throws, while any other rate skips both comparisons.
            if (rate == 1)
            {
                BillHandleResultException.ThrowError(totalmoney != ntotalmoney, "单据币种为人民币，但原币合计与本币合计不等，不能保存！");
                BillHandleResultException.ThrowError(totalinmoney != ntotalinmoney, "单据币种为人民币，但实收原币合计与本币合计不等，不能保存！");
            }
        }


        /// <summary>
        /// Adds one stock line to the caller's list. Null strings become empty strings. Unit is
        /// stored as a flag: 0 when munit equals unit, 1 otherwise (unit 2, munit 2 gives 0). An
        /// orderid of 0 is stored as -1.
        /// </summary>
        public void AppendVirtualToTable(List<VirtualStockEntity> virtualDt, int kid, int pid, string producedate, string validdate, int itemid, string goodsnumber, int cargoid, decimal qty, int unit, int munit, decimal costprice, int orderid = 0)
        {
            virtualDt.Add(new VirtualStockEntity()
            {
                KID = kid,
                PID = pid,
                ProduceDate = string.IsNullOrEmpty(producedate) ? string.Empty : producedate,
                ValidDate = string.IsNullOrEmpty(validdate) ? string.Empty : validdate,
                ItemID = itemid,
                GoodsNumber = string.IsNullOrEmpty(goodsnumber) ? string.Empty : goodsnumber,
                CargoID = cargoid,
                Qty = qty,
                Unit = munit == unit ? 0 : 1,
                CostPrice = costprice,
                OrderId = orderid == 0 ? -1 : orderid
            });
        }

        /// <summary>
        /// 负库存检查
        /// </summary>
        public void CheckVirtualStock(long billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // An empty list skips the stored procedure entirely.
            if (virtualdetails.Count > 0)
            {
                SqlDbParameters sqlparams = new SqlDbParameters();
                sqlparams.Add("@OperatorID", SessionManager.EID);
                sqlparams.Add("@intBillNumberId", billnumberid);
                sqlparams.Add("@intBillType", billtype);
                // The entity list is converted to a DataTable and passed as the @details table
                // parameter.
                sqlparams.Add("@details", DomianUtil.ListToTable(virtualdetails));
                DataTable dt = IDbContext.QueryDataTable("Web_QueryCompareVirtualStock", sqlparams, commandType: CommandType.StoredProcedure);
                // Any returned row raises a confirmation with an empty message and the rows
                // attached, so the caller decides from the returned data whether to continue.
                if (dt != null && dt.Rows.Count > 0)
                    BillHandleResultException.ThrowConfirmWithDt(true, string.Empty, MsgType.WithVirtualStockConfirm, dt);

            }
        }

        /// <summary>
        /// 保存后负库存检查(针对非审核过账.通常在审核后检查库存)
        /// </summary>
        public void CheckVirtualStockAfterSave(long billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // Unlike CheckVirtualStock, this call sends no bill number or type, and any reported
            // shortage is a hard error instead of a confirmation.
            if (virtualdetails.Count > 0)
            {
                string msg = string.Empty;
                SqlDbParameters sqlparams = new SqlDbParameters();
                sqlparams.Add("@OperatorID", SessionManager.EID);
                sqlparams.Add("@details", DomianUtil.ListToTable(virtualdetails));
                DataTable dt = IDbContext.QueryDataTable("Web_QueryCompareVirtualStockAfterSave", sqlparams, commandType: CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Joins the "msg" column of every row with a blank line between entries; rows
                    // "A" and "B" give "A\n\nB".
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            msg += dt.Rows[i]["msg"].ToString();
                        }
                        else
                        {
                            msg += "\n\n" + dt.Rows[i]["msg"].ToString();
                        }
                    }

                    // If every returned msg is empty, nothing is thrown even though rows came
                    // back.
                    if (!string.IsNullOrEmpty(msg))
                    {
                        BillHandleResultException.ThrowError(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Returns warning text for the caller to collect, or an empty string when there is nothing
        /// to warn about; it never throws.
        /// </summary>
        public string CheckUnderGoodsStocks(bool isini, int pid, int kid, decimal qty)
        {
            if (IsServicePType(pid)) return string.Empty;

            bool aa = false;
            // A store with no Bas_Stock row is treated as not allowing negative stock.
            var isAllowNegativeStcok = IDbContext.QueryFirstOrDefault("SELECT AllowNegativeStock FROM dbo.Bas_Stock WHERE KID=@kid", new { kid = kid });
            if (isAllowNegativeStcok == null)
            {
                aa = false;
            }
            else
            {
                aa = (isAllowNegativeStcok.AllowNegativeStock);
            }
            // A warning is possible only when all of these hold: the alert setting is on, Costing
            // is 0 or 2, the store forbids negative stock, and the bill is not an opening bill.
            if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
            {
                if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                {
                    if (!aa)
                    {
                        if (!isini)
                        {
                            decimal stockQty = 0;
                            var obj = IDbContext.QueryFirstOrDefault("SELECT ISNULL(SUM(Qty),0) AS Qty FROM Main_GoodsStocks WHERE pid=@pid AND kid=@kid",
                                                 new { pid = pid, kid = kid });
                            if (obj != null)
                                stockQty = obj.Qty;
                            // Warns when stock is already zero or below, or when the requested
                            // quantity exceeds it. For example, stock 5 with qty 6 warns, stock 5
                            // with qty 5 does not, and stock 0 warns for any qty.
                            if (stockQty <= 0 || (qty > stockQty))
                                return "◆ 过账后，会造成库存数量为负！" + "    \n\n";
                        }
                    }
                }
            }
            return string.Empty;
        }

        //过账前检查 库存预警
        public List<StockAlarmEntity> GetStockAlarmExList(int ModifyAuditBill, long billnumberid, BillType billtype, List<StockAlarmEntity> details, int inout = 0)
        {
            // Returns the detail rows that would cross a store alarm limit, or null when none do.
            // inout 0 checks outgoing quantities against the lower limit; any other value checks
            // against the upper limit.
            List<StockAlarmEntity> retListEntity = new List<StockAlarmEntity>(), allistEntity = new List<StockAlarmEntity>(), ModifyAuditlist = new List<StockAlarmEntity>();
            var sqlSb = new StringBuilder();
            var wheresql = string.Empty;
            // When ModifyAuditBill is 1, the quantities currently stored for this bill are summed
            // per product and store. That lets the current stock be adjusted by what the stored
            // bill already moved before the new quantities are compared.
            if (ModifyAuditBill == 1)
            {
                sqlSb.Append("SELECT PId,KID,SUM(QTY) AS QTY FROM ");
                switch (billtype)
                {
                    case BillType.SALE_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_SaleBill ");
                        break;
                    case BillType.BUY_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_BuyBill ");
                        break;
                    case BillType.BUYBACK_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_BuyBackBill ");
                        break;
                    case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_BuyGoodsExchangeBill ");
                        // Exchange bills keep both directions in one table, so only rows matching
                        // the requested direction are summed; "0" is used for inout 0 and "1"
                        // otherwise.
                        wheresql = " AND InOrOut=@InOrOut";
                        break;
                    case BillType.RetailBackBill:
                        sqlSb.Append(" dbo.Bill_RetailBackBill ");
                        break;
                    case BillType.SALEBACK_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_SaleBackBill ");
                        break;
                    case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                        sqlSb.Append(" dbo.Bill_SaleGoodsExchangeBill ");
                        wheresql = " AND InOrOut=@InOrOut";
                        break;
                }
                sqlSb.Append(" WHERE BillNumberId=@BillNumberId");
                if (!string.IsNullOrEmpty(wheresql))
                {
                    sqlSb.Append(wheresql);
                }
                sqlSb.Append(" GROUP BY PId,KID");
                // InOrOut is sent as the string "0" or "1" and is used only by the exchange-bill
                // query.
                ModifyAuditlist = this.IDbContext.Query<StockAlarmEntity>(sqlSb.ToString(), new
                {
                    InOrOut = inout == 0 ? "0" : "1",
                    BillNumberId = billnumberid
                }).AsList();
            }
            // The three totals are reset for each detail row, so values never carry over from the
            // previous product.
            decimal LimitQty = 0, stockQty = 0, clacAddQty = 0, TotalQty = 0;
            StockAlarmEntity ModifyEntity = new StockAlarmEntity();
            // Each detail row is checked on its own against current stock, so two rows for the
            // same product and store are not added together.
            foreach (var item in details)
            {
                var pid = Convert.ToInt32(item.PID);
                var kid = Convert.ToInt32(item.KID);
                LimitQty = 0;
                stockQty = 0;
                TotalQty = 0;
                // Service products never reach allistEntity, so they are never reported.
                if (!IsServicePType(pid))
                {
                    sqlSb.Clear();
                    sqlSb.Append("SELECT TOP 1 ISNULL(upLimitQty,0) AS upLimitQty, ISNULL(downLimitQty,0) AS downLimitQty FROM bas_StockAlarm WHERE PID=@pid And KID=@kid");
                    var tempObj = IDbContext.QueryFirstOrDefault(sqlSb.ToString(), new { pid = pid, kid = kid });
                    if (tempObj != null)
                    {
                        decimal uplimit = tempObj.upLimitQty;
                        decimal downlimit = tempObj.downLimitQty;
                        // A limit of 0 means none is set. LimitQty then stays 0, and the final
                        // filter drops the row.
                        if ((downlimit != 0 && inout == 0) || (uplimit != 0 && inout == 1))
                        {
                            sqlSb.Clear();
                            sqlSb.Append("SELECT ISNULL(SUM(Qty),0) AS stockQty FROM main_GoodsStocks Where PID=@pid AND KID=@kid");
                            var ac = IDbContext.QueryFirstOrDefault(sqlSb.ToString(), new { pid = pid, kid = kid });
                            if (ac != null)
                            {
                                // For outgoing checks, the bill's stored quantity is added back to
                                // stock. For incoming checks, it is subtracted. AddUpQty records
                                // stock minus the lower limit, or stock plus the upper limit.
                                stockQty = ac.stockQty;
                                if (inout == 0)
                                {
                                    if (ModifyAuditBill == 1)
                                    {
                                        ModifyEntity = ModifyAuditlist.Where(item1 => item1.PID == pid && item1.KID == kid).FirstOrDefault();
                                        stockQty += ModifyEntity == null ? 0 : ModifyEntity.Qty;
                                    }
                                    LimitQty = downlimit;
                                    TotalQty = stockQty - LimitQty;
                                }
                                else
                                {
                                    if (ModifyAuditBill == 1)
                                    {
                                        ModifyEntity = ModifyAuditlist.Where(item1 => item1.PID == pid && item1.KID == kid).FirstOrDefault();
                                        stockQty -= ModifyEntity == null ? 0 : ModifyEntity.Qty;
                                    }
                                    LimitQty = uplimit;
                                    TotalQty = stockQty + LimitQty;
                                }
                            }
                        }
                    }
                    allistEntity.Add(new StockAlarmEntity
                    {
                        PID = item.PID,
                        KID = item.KID,
                        Qty = item.Qty,
                        RowIndex = item.RowIndex,
                        FullName = item.FullName,
                        LimitQty = LimitQty,
                        StockQty = stockQty,
                        InOrOut = inout,
                        AddUpQty = TotalQty
                    });
                }
            }
            // Outgoing example: stock 10 plus stored 2 gives 12, qty 5 leaves 7, which is below a
            // lower limit of 8, so the row is flagged. Incoming example: stock 10 plus qty 5 gives
            // 15, which is above an upper limit of 12, so the row is flagged.
            if (inout == 0)
            {
                retListEntity = allistEntity.Where(item => (item.LimitQty != 0 && (item.StockQty - item.Qty) < item.LimitQty)).ToList();
            }
            else
            {
                retListEntity = allistEntity.Where(item => item.LimitQty != 0 && item.StockQty + item.Qty > item.LimitQty).ToList();
            }
            // Callers receive null rather than an empty list when nothing is flagged.
            if (retListEntity == null || retListEntity.Count == 0)
                return null;
            else
                return retListEntity;
        }

        /// <summary>
        /// 保存前验证
        /// </summary>
        /// <param name="billdate"></param>
        /// <param name="billtype"></param>
        /// <param name="sid"></param>
        /// <param name="isini"></param>
        /// <param name="importtype"></param>
        public void BeforeSaveIndexValidate(string billdate, BillType billtype, int sid, bool isini, int importtype = 0)
        {
            // The stored procedure reports its result as a code in the returnValue column of the
            // returned row; @returnValue is only sent with an initial 0.
            var parms = new SqlDbParameters();
            parms.Add("@BillDate", billdate);
            parms.Add("@BillType", (int)billtype);
            parms.Add("@SID", sid);
            parms.Add("@IsIni", isini);
            parms.Add("@ImportType", importtype);
            parms.Add("@returnValue", 0);
            var dr = IDbContext.QueryFirstOrDefault("Web_BeforeSaveIndexValidate", parms, commandType: CommandType.StoredProcedure);
            var outValue = Convert.ToInt32(dr.returnValue);
            // Only the listed negative codes throw. Codes -2 and -4 are ignored for opening bills,
            // and any other negative value passes silently.
            if (outValue < 0)//严重错误，不管时间点都去验证
            {
                BillHandleResultException.ThrowError((outValue == -1), "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                BillHandleResultException.ThrowError((outValue == -2 && !isini), "录单日期小于本期开始日期，不能保存！");
                BillHandleResultException.ThrowError((outValue == -3), "系统检测到您绑定的加密狗信息发生异常，请确定后，重新登录软件(-1002)！");
                BillHandleResultException.ThrowError((outValue == -4 && !isini), "录单日期必须与当前日期一致，请确认后重试！");
                BillHandleResultException.ThrowError((outValue == -8), "期初单据录单日期大于本期开始日期，不能保存！");
                BillHandleResultException.ThrowError((outValue == -102), "您的激活账套总数已超出限制,请与您的系统管理员联系！"); ;
            }
        }

        /// <summary>
        /// Checks the serial-number string of one bill row against the product's serial settings.
        /// Serials are joined by the 'я' character. rowIndex is zero-based, which is why messages
        /// show rowIndex + 1.
        /// </summary>
        public void CheckSeriaDetails(bool isini, bool draft, BillType billtype, int pid, string fullname, string serial, int rowIndex, bool isBaseUid, decimal qty, bool ifCheckSerialCount = false, bool ifCheckKSQty = false)
        {
            bool canSerial = ApplicationSetting.CheckCanSerial();

            // Opening bills are never checked for serials, whatever the application setting says.
            if (isini)
            {
                canSerial = false;
            }

            if (canSerial)
            {
                // Leading and trailing separators are trimmed first, so "яAяBя" becomes "AяB" and
                // splits into 2 serials.
                serial = serial.TrimEnd('я');
                serial = serial.TrimStart('я'); ;

                // An empty string yields zero serials; Split on "" would return one empty element
                // instead.
                string[] serialRows = serial.Length == 0 ? new string[] { } : serial.Split('я');

                bool IfSerial = false;
                int SerialCount = 0;
                string sql1 = "SELECT TOP 1 IfSerial,SerialCount FROM Bas_PType WHERE PID=@PID AND deleted=0";
                var ptypeinfo = IDbContext.QueryFirstOrDefault(sql1, new { PID = pid });
                // A missing or deleted product leaves IfSerial false and falls through to the
                // non-serial rules.
                if (ptypeinfo != null)
                {
                    IfSerial = (ptypeinfo.IfSerial);
                    SerialCount = (ptypeinfo.SerialCount);
                }
                if (IfSerial)
                {
                    // Drafts skip the presence and count checks unless drafts must carry serials
                    // or the bill type is lend/borrow.
                    if (!draft || (draft && (UserConfigSetting.DraftSaveNeedSerial || BillTypesHelper.IfLendBorrow(billtype))))
                    {
                        BillHandleResultException.ThrowError(
                             serial == "",
                             string.Format("单据第 [ {0} ] 行的商品采用了序列号强制管理，请您输入序列号！", rowIndex + 1));
                        BillHandleResultException.ThrowError(

                            //2017-01-15 对于期初销货,一折多件，输入一个序列号没有问题
                            (int)billtype != 201 && qty != Convert.ToDecimal(serialRows.Length),
                             string.Format("单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！", rowIndex + 1));
                        // Compares the absolute quantity for every bill type, including 201, so a
                        // row with 3 units and 2 serials fails here even where the previous check
                        // was skipped.
                        BillHandleResultException.ThrowError(
                            //对于零售退货 负值的4会跟4个序列号也禁止保存
                            Math.Abs(qty) != Convert.ToDecimal(serialRows.Length),
                             string.Format("单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！", rowIndex + 1));
                    }

                    // Verifies the configured length without splitting. With n serials each
                    // SerialCount characters long, the string holds n*SerialCount + (n-1)
                    // characters. So (length+1)/(SerialCount+1) must equal n: two 5-character
                    // serials give length 11, and 12/6 = 2. This runs for drafts too.
                    BillHandleResultException.ThrowError(ifCheckSerialCount
                                                         && serial != ""
                                                         && SerialCount != 0
                                                         && Convert.ToDecimal(
                                                             (serial.Length + 1.0)/(SerialCount + 1.0))
                                                         != Convert.ToDecimal(serialRows.Length),
                                                         string.Format("单据第 [ {0} ] 行商品[{1}]存在序列号长度与设置长度 {2} 不符的情况，请确认后重试！", rowIndex + 1, fullname,
                                                                       SerialCount));
                }
                else
                {
                    // For products without serial control, mngSerial forbids any serial at all.
                    // Without mngSerial, serials require the base unit, and with ifCheckKSQty the
                    // quantity may not be below the serial count.
                    if (UserConfigSetting.mngSerial)
                    {
                        BillHandleResultException.ThrowError(
                                serial != "",
                                string.Format("单据第 [ {0} ] 行的商品没有采用序列号强制管理，不能录入序列号，请确认后重试！", rowIndex + 1));
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(
                                !isBaseUid && serial != "",
                                string.Format("单据第 [ {0} ] 行的商品已录入了序列号，必须使用小计量单位，不能换算为大计量单位！",
                                              rowIndex + 1));
                        BillHandleResultException.ThrowError(serial != "" & ifCheckKSQty && qty < serialRows.Length,
                                    string.Format("单据第 [ {0} ] 行的商品数量小于序列号数量，请确认后重试！", rowIndex + 1));

                    }
                }
            }
        }
        /// <summary>
        /// Returns true when any account line has AID 34 while the bill currency cid is not the
        /// base currency. A null or empty account list gives false.
        /// </summary>
        public bool VipCardIsSysBaseAccount(List<ATypeDetailEntity> multAtype, int cid)
        {
            if (multAtype == null || multAtype.Count <= 0)
                return false;
            int rmbcid = GetSysBaseAccountCurrency();
            foreach (var item in multAtype)
            {
                if (item.AID == 34 && cid != rmbcid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据会员类型验证分支机构权限
        /// </summary>
        /// <param name="vipcardid"></param>
        /// <returns></returns>
        public void CheckVipApplyStype(int vipcardid, int sid)
        {
            // A card id of 0 or less means no card, so nothing is checked.
            if (vipcardid > 0)
            {
                string vipcardcodewherestr = "SELECT VipCardCode,deleted FROM dbo.Bas_VipCard WHERE ID=@vipcardid";
                var dr2 = IDbContext.QueryFirstOrDefault(vipcardcodewherestr, new { vipcardid = vipcardid });
                // An unknown card id returns quietly here.
                if (dr2 == null)
                    return;
                // Any non-zero deleted value is reported as lost or disabled.
                BillHandleResultException.ThrowError(Convert.ToInt32(dr2.deleted) != 0, string.Format("会员卡【{0}】已被挂失或者停用，请确认！", dr2.VipCardCode));

                if (!CheckVipCardApplyStype(vipcardid, sid))
                {
                    BillHandleResultException.ThrowError(string.Format("会员卡【{0}】不适用于当前分支机构！", dr2.VipCardCode));
                }
            }
        }

        //验证会员卡号是否唯一
        public void CheckVipCardNo(int vipcardid, string billdate)
        {
            if (vipcardid > 0)
            {
                SqlDbParameters param = new SqlDbParameters();
                // The card must exist, be undeleted, and have an EndDate on or after the bill
                // date, so it stays valid through its end date.
                string vipcardwherestr = "SELECT ID FROM Bas_VipCard WHERE ID=@vipcardid AND Deleted=0 AND EndDate>=@vipbilldate";
                param.Add("@vipcardid", vipcardid);
                param.Add("@vipbilldate", billdate);
                var dr1 = IDbContext.QueryFirstOrDefault(vipcardwherestr, param);
                BillHandleResultException.ThrowError(
                        dr1 == null || dr1.Count == 0,
                        "输入的会员卡无效，原因如下：\n\n1)卡号不存在\n\n2)该会员卡不是正常的启用状态\n\n3)单据日期不能大于会员卡的有效期\n\n请确认后重试！");
                BillHandleResultException.ThrowError(
                        dr1 != null && dr1.Count > 1,
                        "输入的会员卡号不是唯一，请确认后重试！");
            }
        }

        //已收款金额不为零时必须有收款账户
        public void CheckAtype(decimal totalInMoney, List<ATypeDetailEntity> multAtype)
        {
            // Any non-zero received amount, negative included, needs at least one account line.
            BillHandleResultException.ThrowError(totalInMoney != decimal.Zero
                && (multAtype == null || multAtype.Count == 0), "收款账户不能为空！");
        }
        #region 过账前成本价检查

        /// <summary>
        /// Adds one cost-price line to the caller's list, turning null strings into empty ones.
        /// InOrOut defaults to 1 when the caller does not pass it.
        /// </summary>
        public void AppendCostPriceToTable(List<CostPriceEntity> costpriceDt, int kid, int pid,
                                                        string producedate,
                                                        string validdate, int itemid, string goodsnumber,
                                                        int cargoid, int inorout = 1)
        {
            costpriceDt.Add(new CostPriceEntity()
            {
                KID = kid,
                PID = pid,
                ProduceDate = producedate.AsEmptyIfNull(),
                ValidDate = validdate.AsEmptyIfNull(),
                ItemID = itemid,
                GoodsNumber = goodsnumber.AsEmptyIfNull(),
                CargoID = cargoid,
                InOrOut = inorout
            });
        }

        /// <summary>
        /// Runs only for bill types that BillTypesHelper.IfKoutBill accepts, and only with a
        /// non-empty list. Every row the procedure returns blocks posting.
        /// </summary>
        public void ValidateCostPrice(List<CostPriceEntity> costpricedetails, BillType billtype, int sid, string billdate)
        {
            if (costpricedetails != null && costpricedetails.Count > 0 && BillTypesHelper.IfKoutBill(billtype))
            {
                var parms = new SqlDbParameters();
                parms.Add("@BillType", (int)billtype);
                parms.Add("@datBillDate", billdate);
                parms.Add("@SID", sid);
                parms.Add("@costpriceDT", DomianUtil.ListToTable(costpricedetails));
                DataTable dt = IDbContext.QueryDataTable("GP_ValidateCostPrice", parms, commandType: CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Users without the right to enter cost prices get a hard error. Others get a
                    // WithCostPriceInput confirmation carrying the rows, so prices can be entered.
                    if (!LimitSetting.LIMIT_INPUT_COSTPRICE)
                        BillHandleResultException.ThrowError("单据中商品没有成本单价，或成本单价小于0，且您没有录入成本价的权限，不能过账！");
                    else
                        BillHandleResultException.ThrowConfirmWithDt(true, string.Empty, MsgType.WithCostPriceInput,
                                                                     dt);
                }
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// Returns the cid of the currency row marked Sysrow=1, or 0 when there is none.
        /// </summary>
        private int GetSysBaseAccountCurrency()
        {
            //获取系统基本币种
            var cdr = IDbContext.QueryFirstOrDefault("SELECT distinct cid,usercode,fullname,basistype,Sysrow,dbo.F_RoundExchangeRate(rate) as rate " +
                                                                                   "FROM ac_currency where Sysrow=1");
            if (cdr == null) return 0;
            else return cdr.cid;
        }

        /// <summary>
        /// An OperatorId of 0 falls back to the current session's EID.
        /// </summary>
        private bool CheckVipCardApplyStype(int vipCardId, int sid, int OperatorId = 0)
        {
            if (OperatorId == 0)
                OperatorId = SessionManager.EID;

            // Looks up the branch's TypeId, which the next query uses to resolve the branches
            // visible to the operator.
            string OnlyStypeType = IDbContext.QueryFirstOrDefault("SELECT TypeId FROM dbo.Bas_SType WHERE SID=@sid", new { sid = sid }).TypeId;
            // Yields 1 when the card applies to all branches, or when one of its listed branches
            // is among those returned by F_BaseGetAllManagerBaseTypeId for this type and operator;
            // otherwise it yields 0.
            var canApplyVipCard = IDbContext.QueryFirstOrDefault(
             @"IF EXISTS(SELECT TOP 1 1 FROM dbo.Bas_VipCard WHERE isApplyAllStype = 1 AND ID = @vipCardId)
	OR EXISTS(SELECT TOP 1 1 FROM dbo. Bas_VipCard_ApplyStype s INNER JOIN dbo.F_BaseGetAllManagerBaseTypeId(@typeId,11,@operatorId) f
ON f.id = s.sid WHERE VipId = @vipCardId )
	SELECT 1 AS re
ELSE
	SELECT 0 AS re ", new { vipCardId = vipCardId, typeId = OnlyStypeType, operatorId = OperatorId.ToString() });

            return (canApplyVipCard.re==1);
        }
        #endregion
    }
}
