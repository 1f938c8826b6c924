/*
 * Holds the checks that batch posting of business draft bills runs on each draft, each reading the
 * draft and related tables through the caller's IDbContext inside its open transaction. Every
 * private check first clears msg. It returns true with a message naming the bill code when the
 * draft fails, and false when it passes, so a caller can stop at the first failure. The checks
 * cover the maker's rounding-off limit, row salesmen, stopped orders and tasks, quantities against
 * referenced orders, retail amounts, expired batches, red-reversed originals and mixed source
 * types on sale returns. CheckOrderToBill uses ControlQtyCondition and the bills in
 * billInfoDto.BillInfos to weigh quantities against what the orders still have open.
 */
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        #region 检验抹零
        /// <summary>
        /// 检验抹零
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckPreferenceMoney(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;

            // One row is read joining the bill index to the maker's employee record. T is the
            // bill's rounding-off amount minus the maker's MaxPre, with a null amount taken as 0.
            // Makers whose MaxPre is -1 are filtered out, as are bill types outside the listed
            // set, so no row comes back and the check passes. For example, a rounding-off of 5
            // with MaxPre 3 gives T = 2, which fails; a rounding-off equal to MaxPre gives 0 and
            // passes.
            string sql = @"SELECT TOP 1 ISNULL(PreferenceMoney,0)-MaxPre AS T FROM V_BillIndexTable b ,Bas_Employee_Assist e WHERE b.BillnumberID = @billnumberid
                AND b.BillType =@billtype AND b.BillType IN (11,45,34,6,305,4,66,160,161,167,168,170,172,178) AND b.maker=e.eid AND e.MaxPre<>-1";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billnumberid", bill.GetValue<int>("billnumberid"));
            pars.Add("@billtype", bill.GetValue<int>("billtype"));
            IHashObject res = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
            // Only a strictly positive T fails. A missing row or a null T, which falls back to 0,
            // both pass.
            if (res != null && res.GetValue<decimal>("t", 0) > 0)
            {
                msg = string.Format("单据【{0}】的抹零金额大于制单人的每单最大抹零金额！", bill.GetValue<string>("billcode"));
                return true;
            }
            return false;
        }
        #endregion

        #region 检验行业务员

        /// <summary>
        /// 检验行业务员
        /// </summary>
        /// <returns></returns>
        private bool CheckBusinessMan(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            BillType vType = (BillType)bill.GetValue<int>("billtype");
            int ID = bill.GetValue<int>("billnumberid");
            string tableName = string.Empty;
            // The detail table is chosen from the bill type. Only these four types are mapped to a
            // table.
            if (vType == BillType.RetailBackBill) tableName = "dbo.Bill_RetailBackBill";
            else if (vType == BillType.RETAILSALE_VCHTYPE) tableName = "dbo.Bill_RetailBill";
            else if (vType == BillType.SALE_VCHTYPE) tableName = "dbo.Bill_SaleBill";
            else if (vType == BillType.SALEBACK_VCHTYPE) tableName = "dbo.Bill_SaleBackBill";
            var sql = string.Format("SELECT  * FROM {0} WHERE BillnumberID=@billnumberid", tableName);
            var dbPar = new SqlDbParameters();
            dbPar.Add("@billnumberid", ID);
            var detailDt = dbContext.Select(sql.ToString(), dbPar, dbContext.Transaction);
            // A bill with no detail rows is treated as a failure, not as a pass.
            if (detailDt == null || detailDt.Count == 0)
            {
                msg = string.Format("单据【{0}】的明细不存在！", bill.GetValue<string>("billcode"));
                return true;
            }
            // Rows are checked in order, and the first row that breaks any of the three rules ends
            // the check. Its showorder is put into the message.
            for (int i = 0; i < detailDt.Count; i++)
            {
                IHashObject rowDetail = detailDt[i];
                if (rowDetail.GetValue<int>("eid") <= 0)
                {
                    msg = string.Format("单据【{0}】第{1}行业务员为空，不能过账！", bill.GetValue<string>("billcode"), rowDetail.GetValue<int>("showorder"));
                    return true;
                }
                // The row's eid must match a Bas_Employee record with SonNum = 0.
                sql = "SELECT TOP 1 1 FROM Bas_Employee WHERE SonNum = 0  AND eid = @eid";
                dbPar = new SqlDbParameters();
                dbPar.Add("@eid", rowDetail.GetValue<int>("eid"));
                if (dbContext.SelectFirstRow(sql.ToString(), dbPar, dbContext.Transaction) == null)
                {
                    msg = string.Format("单据【{0}】第{1}行业务员不是一个有效的内部职员！", bill.GetValue<string>("billcode"), rowDetail.GetValue<int>("showorder"));
                    return true;
                }
                // The employee must also be among those returned by F_GetManDetailEType for the
                // current session operator (SessionManager.EID), leaving out TypeID '00001'. A row
                // can pass the previous query and still fail here.
                sql = "SELECT 1 FROM F_GetManDetailEType(@operatorid) WHERE TypeID<>'00001' AND eid=@eid";
                dbPar = new SqlDbParameters();
                dbPar.Add("@eid", rowDetail.GetValue<int>("eid"));
                dbPar.Add("@operatorid", SessionManager.EID);
                if (dbContext.SelectFirstRow(sql.ToString(), dbPar, dbContext.Transaction) == null)
                {
                    msg = string.Format("单据【{0}】第{1}行业务员不是一个有效的内部职员，或者该职员不在您的管辖范围内！", bill.GetValue<string>("billcode"), rowDetail.GetValue<int>("showorder"));
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 是否订单是否已中止

        /// <summary>
        /// 订单是否已中止
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billID"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <param name="detailTable"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckOrderBillIsStop(IDbContext dbContext, long billID, int billtype, string billcode, string detailTable, ref string msg)
        {
            msg = string.Empty;
            string showOrder = string.Empty;
            SqlDbParameters orderDbPar = new SqlDbParameters();
            orderDbPar.Add("@billnumberid", billID);
            // Only detail rows that reference an order (OrderBillID > 0) are read. Each one is
            // then checked on its own by the stored procedure.
            IHashObjectList orderIds = dbContext.Select(string.Format("SELECT OrderBillID,ShowOrder FROM {0} WHERE billNumberID=@billNumberID ANd OrderBillID>0", detailTable), orderDbPar, dbContext.Transaction);
            foreach (var item in orderIds)
            {
                orderDbPar = new SqlDbParameters();
                orderDbPar.Add("@billType", billtype);
                orderDbPar.Add("@orderid", item.GetValue<int>("orderbillid", -1));

                // The procedure reports its result through this output parameter, which is read
                // back after Execute. A fresh parameter set is built for every row so the output
                // value from an earlier row is not reused.
                orderDbPar.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                int returnResult = 0;
                dbContext.Execute("Web_CheckOrderBillIsStop", orderDbPar, dbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnResult = orderDbPar.Get<int>("@returnValue");
                // A result of 2 fails the bill at once. A result of 1 only records the row, so
                // every stopped row can be listed together after the loop.
                if (returnResult == 2)
                {
                    msg = string.Format("单据编号【{0}】的单据中调用的单据已被中止，禁止过账！", billcode);
                    return true;
                }
                if (returnResult == 1)
                {
                    showOrder += item.GetValue<int>("showorder", 0) + ",";
                }
            }
            // Row numbers build up with a trailing comma, and Substring drops the last one. For
            // example, rows 3 and 5 give "3,5," and the message shows "3,5".
            if (showOrder != "")
            {
                msg = string.Format("单据编号【{0}】的单据中调用的行数为{1}的明细已被中止，禁止过账！", billcode, showOrder.Substring(0, showOrder.Length - 1));
                return true;
            }
            return false;
        }
        #endregion

        #region 是否自制任务单

        /// <summary>
        /// 任务单是否已中止
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billID"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <param name="detailTable"></param>
        /// <param name="IsSelMade"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckSelfMadeBillIsStop(IDbContext dbContext, long billID, int billtype, string billcode, string detailTable, bool IsSelMade, ref string msg)
        {
            msg = string.Empty;
            string showOrder = string.Empty;
            SqlDbParameters orderDbPar = new SqlDbParameters();
            orderDbPar.Add("@billnumberid", billID);
            // Same flow as CheckOrderBillIsStop, but keyed on Taskbillid and calling
            // Web_CheckSelfMadeTaskIsStop with the IsSelMade flag. The query adds 1 to ShowOrder,
            // so the reported row number is one more than the stored value, while
            // CheckOrderBillIsStop reports the stored value unchanged.
            IHashObjectList orderIds = dbContext.Select(string.Format("SELECT Taskbillid,ShowOrder+1 as ShowOrder FROM {0} WHERE billNumberID=@billNumberID ANd Taskbillid>0", detailTable), orderDbPar, dbContext.Transaction);
            foreach (var item in orderIds)
            {
                orderDbPar = new SqlDbParameters();
                orderDbPar.Add("@billType", billtype);
                orderDbPar.Add("@IsSelMade", IsSelMade);
                orderDbPar.Add("@taskbillid", item.GetValue<int>("taskbillid", -1));

                orderDbPar.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                int returnResult = 0;
                dbContext.Execute("Web_CheckSelfMadeTaskIsStop", orderDbPar, dbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnResult = orderDbPar.Get<int>("@returnValue");
                if (returnResult == 2)
                {
                    msg = string.Format("单据编号【{0}】的单据中调用的单据已被中止，禁止过账！", billcode);
                    return true;
                }
                if (returnResult == 1)
                {
                    showOrder += item.GetValue<int>("showorder", 0) + ",";
                }
            }
            if (showOrder != "")
            {
                msg = string.Format("单据编号【{0}】的单据中调用的行数为{1}的明细已被中止，禁止过账！", billcode, showOrder.Substring(0, showOrder.Length - 1));
                return true;
            }
            return false;
        }
        #endregion

        #region 校验引用订单

        #region  校验订单记录
        /// <summary>
        /// 校验订单记录
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billID"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <param name="detailTable"></param>
        /// <param name="billtime"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckOrderToBill(IDbContext dbContext, long billID, int billtype, string billcode, string detailTable, DateTime billtime, ref string msg)
        {
            msg = string.Empty;
            // The bill type name comes from ApplicationUtil.CheckBillInfo and is used only in the
            // messages.
            string billTypeString = ApplicationUtil.CheckBillInfo(billtype, 2, 0); ;
            //销售出库单
            string sql = string.Empty;
            string orderTable = "Bill_OrderBill";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billnumberid", billID);
            // The sale branch and the purchase branch below both run the same three steps: rows
            // not taken from an order, rows whose order record is gone, and the quantity check.
            // Each step can be switched on or off by its own config flag.
            if (billtype == (int)BillType.SALE_VCHTYPE)
            {
                #region
                // OrderBillID = -1 marks a row not taken from an order. The row is found in any
                // case, but it fails only when OrderToSaleBillAudit is on.
                sql = "SELECT TOP 1 b.FullName FROM " + detailTable + " a,Bas_PType b WHERE a.BillnumberID=@billnumberid AND a.OrderBillID=-1 AND a.PID=b.PID";
                IHashObject d = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (d != null && UserConfigSetting.OrderToSaleBillAudit)
                {
                    msg = string.Format("单据编号【{0}】的{1}草稿，由于当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”\n单据中的商品【{2}】不是引用订单的记录，请删除该记录后继续！", billcode, billTypeString, d.GetValue<string>("fullname"));
                    return true;
                }
                // This catches rows that reference an order record no longer present in
                // Bill_OrderBill. It runs whatever the config says.
                sql = "SELECT TOP 1 b.FullName FROM " + detailTable + " a,Bas_PType b WHERE a.BillNumberID=@billnumberid AND a.OrderBillID<>-1 AND a.OrderBillID NOT IN (SELECT ID FROM " + orderTable + ") AND a.PID=b.PID";
                d = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (d != null)
                {
                    msg = string.Format("单据编号【{0}】的{1}草稿，商品【{2}】引用的订单记录已被删除或修改，请确认后重试！", billcode, billTypeString, d.GetValue<string>("fullname"));
                    return true;
                }
                //累计数量大于订单未完成数量
                if (UserConfigSetting.CheckSaleQty)
                {
                    // Rows are grouped per referenced order row and product name. unqty is the
                    // order row's open quantity: qty - ReachQty + BackQty. MAX only picks that
                    // single value out of the group.
                    sql = @" SELECT a.orderbillid,C.fullname,SUM(a.qty) AS qty,max(b.qty-b.ReachQty+b.BackQty) AS unqty FROM " + detailTable + " a JOIN " + orderTable + @" b ON a.orderbillid=b.ID join Bas_PType C ON a.PID=C.PID WHERE a.BillNumberId=@billnumberid GROUP BY a.orderbillid,C.fullname";
                    IHashObjectList drArray = dbContext.Select(sql, pars, dbContext.Transaction);
                    if (drArray != null && drArray.Count() > 0)
                    {
                        foreach (IHashObject dr in drArray)
                        {
                            int orderBillid = dr.GetValue<int>("orderbillid", 0);
                            decimal unqty = dr.GetValue<decimal>("unqty", 0);
                            // Open quantity is reduced by what other bills in
                            // billInfoDto.BillInfos have already drawn from the same order row.
                            // Those bills have the same type, a bill time no later than this
                            // bill's, and a different id. For example, an open 70 with 20 on an
                            // earlier bill leaves 50.
                            var normalbillList = billInfoDto.BillInfos.Where(i => i.BillTime <= billtime && (int)i.BillType == billtype && i.BillNumberID != billID).ToList();
                            if (normalbillList != null && normalbillList.Count > 0)
                            {
                                foreach (var ls in normalbillList)
                                {
                                    sql = @" SELECT SUM(a.qty) AS qty FROM " + detailTable + " a WHERE a.BillNumberId=@otherbillnumberid AND a.orderbillid=@orderbillid";
                                    SqlDbParameters qtyPars = new SqlDbParameters();
                                    qtyPars.Add("@otherbillnumberid", ls.BillNumberID);
                                    qtyPars.Add("@orderbillid", orderBillid);
                                    IHashObject d1 = dbContext.SelectFirstRow(sql, qtyPars, dbContext.Transaction);
                                    // A bill with no matching rows returns a null SUM, which
                                    // GetValue turns into 0 and so does not change unqty.
                                    if (d1 != null && d1.Count() > 0)
                                    {
                                        unqty -= d1.GetValue<decimal>("qty", 0);
                                    }
                                }
                            }
                            string flag = string.Empty;
                            // With ControlSaleQty set to 1, a bill quantity of 60 against the
                            // reduced open 50 fails. The message then shows the flag text for that
                            // option.
                            if (!ControlQtyCondition(billtype, dr.GetValue<decimal>("qty", 0), unqty, out flag))
                            {
                                msg = string.Format("单据编号【{0}】的{1}草稿，商品【{2}】的销售数量【{3}】未完成订单数量，请确认后重试！", billcode, billTypeString, dr.GetValue<string>("fullname"), flag);
                                return true;
                            }
                        }
                    }
                }
                #endregion
            }
            //采购入库单
            if (billtype == 34 || billtype == 144 || billtype == 400)
            {
                #region
                // The purchase branch covers bill types 34, 144 and 400 and is gated by
                // OrderToBuyBillAudit, CheckBuyQty and, inside ControlQtyCondition, ControlBuyQty.
                sql = "SELECT TOP 1 b.FullName FROM " + detailTable + " a,Bas_PType b WHERE a.BillnumberID=@billnumberid AND a.OrderBillID=-1 AND a.PID=b.PID";
                IHashObject d = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (d != null && UserConfigSetting.OrderToBuyBillAudit)
                {
                    msg = string.Format("单据编号【{0}】的{1}草稿，由于当前系统配置中设置了“只有通过引用订单的采购入库单才允许过账”\n单据中的商品【{2}】不是引用订单的记录，请删除该记录后继续！", billcode, billTypeString, d.GetValue<string>("fullname"));
                    return true;
                }

                // Unlike the sale branch, this branch skips rows with OrderBillID 0 as well as -1
                // before looking for a missing order record.
                sql = "SELECT TOP 1 b.FullName FROM " + detailTable + " a,Bas_PType b WHERE a.BillNumberID=@billnumberid AND a.OrderBillID<>-1  AND a.OrderBillID<>0 AND a.OrderBillID NOT IN (SELECT ID FROM " + orderTable + ") AND a.PID=b.PID";
                d = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (d != null)
                {
                    msg = string.Format("单据编号【{0}】的{1}草稿，商品【{2}】引用的订单记录已被删除或修改，请确认后重试！", billcode, billTypeString, d.GetValue<string>("fullname"));
                    return true;
                }

                //累计数量大于订单未完成数量
                if (UserConfigSetting.CheckBuyQty)
                {
                    sql = @" SELECT a.orderbillid,C.fullname,SUM(a.qty) AS qty,max(b.qty-b.ReachQty+b.BackQty) AS unqty FROM " + detailTable + " a JOIN " + orderTable + @" b ON a.orderbillid=b.ID join Bas_PType C ON a.PID=C.PID WHERE a.BillNumberId=@billnumberid GROUP BY a.orderbillid,C.fullname";
                    IHashObjectList drArray = dbContext.Select(sql, pars, dbContext.Transaction);
                    if (drArray != null && drArray.Count() > 0)
                    {
                        foreach (IHashObject dr in drArray)
                        {
                            int orderBillid = dr.GetValue<int>("orderbillid", 0);
                            decimal unqty = dr.GetValue<decimal>("unqty", 0);
                            var normalbillList = billInfoDto.BillInfos.Where(i => i.BillTime <= billtime && (int)i.BillType == billtype && i.BillNumberID != billID).ToList();
                            if (normalbillList != null && normalbillList.Count > 0)
                            {
                                foreach (var ls in normalbillList)
                                {
                                    sql = @" SELECT SUM(a.qty) AS qty FROM " + detailTable + " a WHERE a.BillNumberId=@otherbillnumberid AND a.orderbillid=@orderbillid";
                                    SqlDbParameters qtyPars = new SqlDbParameters();
                                    qtyPars.Add("@otherbillnumberid", ls.BillNumberID);
                                    qtyPars.Add("@orderbillid", orderBillid);
                                    IHashObject d1 = dbContext.SelectFirstRow(sql, qtyPars, dbContext.Transaction);
                                    if (d1 != null && d1.Count() > 0)
                                    {
                                        unqty -= d1.GetValue<decimal>("qty", 0);
                                    }
                                }
                            }
                            string flag = string.Empty;
                            if (!ControlQtyCondition(billtype, dr.GetValue<decimal>("qty", 0), unqty, out flag))
                            {
                                msg = string.Format("单据编号【{0}】的{1}草稿，商品【{2}】的采购数量【{3}】未完成订单数量，请确认后重试！", billcode, billTypeString, dr.GetValue<string>("fullname"), flag);
                                return true;
                            }
                        }
                    }
                }
                #endregion
            }
            return false;
        }
        #endregion

        #region 校验数量

        /// <summary>
        /// 校验数量
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="qty"></param>
        /// <param name="unqty"></param>
        /// <param name="flag"></param>
        public bool ControlQtyCondition(int billtype, decimal qty, decimal unqty, out string flag)
        {
            bool result = false;
            int configCtr = 0;
            // Send, sale and combination-sale bills follow ControlSaleQty. Every other type,
            // including the purchase types CheckOrderToBill passes, follows ControlBuyQty.
            if (billtype == (int)BillType.SEND_VCHTYPE || billtype == (int)BillType.SALE_VCHTYPE || billtype == (int)BillType.COMBINATION_SALEBILL_VCHTYPE)
            {
                configCtr = UserConfigSetting.ControlSaleQty;
            }
            else
            {
                configCtr = UserConfigSetting.ControlBuyQty;
            }
            flag = ""; //flag是控制选项string用于提示，无实际作用
            // Option 0 requires qty to equal unqty, 1 requires qty <= unqty, and 2 requires qty >=
            // unqty. Any other value leaves result false and flag empty, so the caller reports a
            // failure. For example, with option 1, qty 60 and unqty 50 return false with flag
            // "大于".
            switch (configCtr)
            {
                case 0:
                    result = qty == unqty;
                    flag = "不等于";
                    break;
                case 1:
                    result = (qty < unqty || qty == unqty);
                    flag = "大于";
                    break;
                case 2:
                    result = (qty > unqty || qty == unqty);
                    flag = "小于";
                    break;

            }
            return result;
        }
        #endregion

        #endregion

        #region 校验零售单金额
        private bool CheckRetailBill(IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            BillType vType = (BillType)bill.GetValue<int>("billtype");
            string billcode = bill.GetValue<string>("billcode");
            decimal totalmoney = bill.GetValue<decimal>("ntotalmoney");   //总金额
            decimal preferenceMoney = bill.GetValue<decimal>("npreferencemoney");  //抹零金额
            decimal totalInmoney = bill.GetValue<decimal>("ntotalinmoney");  //收款金额
            decimal changemoney = bill.GetValue<decimal>("nchange"); //找零金额
            if (vType == BillType.RETAILSALE_VCHTYPE)
            {
                // A single-account retail bill (ifmulaccount 0) with no account (aid <= 0) fails
                // only when it actually received money. A received amount of 0 passes this step.
                if (bill.GetValue<int>("ifmulaccount") == 0 && bill.GetValue<int>("aid") <= 0 && totalInmoney != 0)
                {
                    msg = string.Format("单据编号【{0}】的零售单账户不能为空,请确认后重试！", billcode);
                    return true;
                }
                // A shortfall is reported first with its own message. Only after that does the
                // two-sided equality check run.
                if (totalmoney > preferenceMoney + totalInmoney)
                {
                    msg = string.Format("单据编号【{0}】的零售单收现金额不足,请确认后重试！", billcode);
                    return true;
                }
                // The bill amount must equal received plus rounding-off within 0.0011, which
                // allows for small rounding differences. For example, 100.00 against 99.50
                // received plus 0.50 rounding-off gives 0 and passes.
                if (Math.Abs(totalmoney - totalInmoney - preferenceMoney) > 0.0011m)
                {
                    // The saved received amount is already net of change (the retail bill's save
                    // takes the change off), so it is shown as it is compared.
                    msg = string.Format("单据编号【{0}】的零售单草稿，单据金额【{1}】不等于收款金额【{2}】与抹零金额【{3}】之和！\n请将此单据修改后，再过账。\n或不选中此张单据，将其单独处理！", billcode, totalmoney.FormatNumberZero(2), totalInmoney.FormatNumberZero(2), preferenceMoney.FormatNumberZero(2));
                    return true;
                }
            }
            if (vType == BillType.RetailBackBill)
            {
                // Retail return bills get only this equality check. They have no account check and
                // no separate shortfall message.
                if (Math.Abs(totalmoney - totalInmoney - preferenceMoney) > 0.0011m)
                {
                    msg = string.Format("单据编号【{0}】的零售退货单草稿，单据金额【{1}】不等于应收金额【{2}】与抹零金额【{3}】之和！\n请将此单据修改后，再过账。\n或不选中此张单据，将其单独处理！", billcode, totalmoney.FormatNumberZero(2), totalInmoney.FormatNumberZero(2), preferenceMoney.FormatNumberZero(2));
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 校验过效期批次
        /// <summary>
        /// 校验过效期批次
        /// </summary>
        /// <returns></returns>
        private bool CheckInvalidGoodsNumber(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // The check runs only when Costing is 0, 3 or 4, InvalidGoodsForbidSale is off, and
            // BillTypesHelper.IfCheckValidDate accepts the bill type.
            if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4)
            {
                //配置：过效期批次禁止销售（选中）
                if (!UserConfigSetting.InvalidGoodsForbidSale && BillTypesHelper.IfCheckValidDate(billtype))
                {
                    string detail = string.Empty;
                    string billtypename = string.Empty;
                    switch (billtype)
                    {
                        // Only sale, retail and sale-exchange bills are mapped to a detail table
                        // and a display name here.
                        case BillType.SALE_VCHTYPE:
                            detail = "Bill_SaleBill";
                            billtypename = "销售出库单";
                            break;
                        case BillType.RETAILSALE_VCHTYPE:
                            detail = "Bill_RetailBill";
                            billtypename = "零售单";
                            break;
                        case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                            detail = "Bill_SaleGoodsExchangeBill";
                            billtypename = "销售换货单";
                            break;
                        default:
                            detail = string.Empty;
                            billtypename = string.Empty;
                            break;
                    }
                    // Rows with a blank ValidDate are skipped. Today's date is rebuilt from its
                    // year, month and day, so the time of day is dropped. A batch valid until
                    // today therefore passes, and one that expired yesterday fails. The first
                    // expired row found is reported with its product and batch number.
                    var sql = "SELECT TOP 1 a.PID,a.GoodsNumber,b.FullName FROM " + detail + " a,Bas_PType b WHERE a.BillNumberID=@billnumberid AND a.ValidDate <> '' AND CAST(a.ValidDate AS datetime) < CAST((CAST(YEAR(GETDATE()) AS varchar(10)) + '-' + CAST(MONTH(GETDATE()) AS varchar(10)) + '-'+ CAST(DAY(GETDATE()) AS varchar(10))) AS datetime) AND a.PID = b.PID";
                    var pars = new SqlDbParameters();
                    pars.Add("@billnumberid", billnumberid);
                    IHashObject dr = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                    if (dr != null)
                    {
                        msg = string.Format("单据编号【{0}】的{1}草稿，商品【{2}】的批次{3}已过效期，不允许过账，请重选批次！", billcode, billtypename, dr.GetValue<string>("fullname"), dr.GetValue<string>("goodsnumber"));
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region 红冲单据暂时不提供批量过账
        /// <summary>
        /// 红冲单据暂不提供批量过账
        /// </summary>
        /// <returns></returns>
        private bool CheckBackBillRedWord(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // The return's detail rows point at the original bill through OldBillnumberID. If any
            // referenced original has a nonzero Redword in the sale index, the draft is refused
            // here and must be posted from the bill itself.
            if (billtype == BillType.SALEBACK_VCHTYPE)
            {
                var sql = "SELECT TOP 1 b.BillCode FROM Bill_SaleBackBill a,Bill_SaleIndex b WHERE a.OldBillnumberID=b.BillNumberID AND a.BillNumberid=@billnumberid AND b.Redword<>0";
                var pars = new SqlDbParameters();
                pars.Add("@billnumberid", billnumberid);
                IHashObject dr = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (dr != null)
                {
                    msg = string.Format("单据编号【{0}】的销售退货单草稿所参照的编号为【{1}】的原销售出库单已被红冲！\n不能在业务草稿处批量过账,请在单据里面采用【调入草稿】的方式过账！", billcode, dr.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            // Same rule for purchase returns, checked against the purchase index.
            if (billtype == BillType.BUYBACK_VCHTYPE)
            {
                var sql = "SELECT TOP 1 b.BillCode FROM Bill_BuyBackBill a,Bill_BuyIndex b WHERE a.OldBillnumberID=b.BillNumberID AND a.BillNumberid=@billnumberid AND b.Redword<>0";
                var pars = new SqlDbParameters();
                pars.Add("@billnumberid", billnumberid);
                IHashObject dr = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                if (dr != null)
                {
                    msg = string.Format("单据编号【{0}】的采购退货单草稿所参照的编号为【{1}】的原采购入库单已被红冲！\n不能在业务草稿处批量过账,请在单据里面采用【调入草稿】的方式过账！", billcode, dr.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 销售退货时，网格模式下不允许同时引用零售单与销售单
        /// <summary>
        /// 销售退货时，网格模式下不允许同时引用零售单与销售单
        /// </summary>
        /// <continue>true:检测不过；false：检测通过</continue>
        private bool CheckSaleBackRelateSaleAndRetail(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            //check：网格模式下的销售退货单
            if (billtype == BillType.SALEBACK_VCHTYPE && UserConfigSetting.Gridtype == 1)
            {
                // Counts the distinct bill types among the original bills the return references.
                // Rows with OldBillNumberID 0 are left out, so return rows with no source do not
                // count.
                var sql = @"SELECT COUNT(DISTINCT BillType) AS BillTypeNum FROM Bill_SaleIndex WHERE BillNumberID IN
                    (SELECT DISTINCT OldBillNumberID FROM Bill_SaleBackBill WHERE BillNumberID=@billnumberid AND OldBillNumberID<>0)";
                var pars = new SqlDbParameters();
                pars.Add("@billnumberid", billnumberid);
                var dr = dbContext.SelectFirstRow(sql, pars, dbContext.Transaction);
                // Only a count of exactly 2 fails. One source type, or none, passes.
                if (dr != null && dr.GetValue<int>("billtypenum", 0) == 2)
                {
                    msg = string.Format("单据编号【{0}】的销售退货单，税率格式下，不允许同时关联销售出库单与零售单进行按单退货，请确认后重试！", billcode);
                    return true;
                }

            }
            return false;
        }
        #endregion
    }
}
