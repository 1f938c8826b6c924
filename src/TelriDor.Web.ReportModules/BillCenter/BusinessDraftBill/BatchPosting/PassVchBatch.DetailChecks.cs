/*
 * Runs the per-bill checks that batch posting applies to a draft before posting it. Each check
 * returns true when the bill must be refused, with a message naming the bill code in msg, and
 * false when it passes. CheckDetail chains three groups in order: regrouped or deleted reference
 * data, extra detail columns keyed on bill type, and manufacturing detail tables. The last two
 * share CheckDetailPtypeInfo, whose option flags and grid type choose which batch-number,
 * free-item and storage-location queries run. A separate check passes user-defined bill data to
 * BillDefineValidator.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;


namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 批量过账
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 验证单据自定义资料列是否必填（True存在必填为空，False不存在必填为空）
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="msg"></param>
        private bool ValidCustomRequired(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            // msg is cleared first, so a passing bill leaves an empty message rather than text the
            // caller passed in.
            msg = string.Empty;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", (int)billtype);
            // The same parameter set serves both stored procedures; the index query gets the bill
            // id and bill type.
            UserDefineBillIndexEntity userDefineBillIndexEntity = dbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryCustom_BillIndex]", param, dbContext.Transaction, null, CommandType.StoredProcedure);
            //获取单据的单据表体信息
            param.Add("@InOrOut", 0);
            // Detail rows are read twice, with @InOrOut 0 and then 1, and the second result is
            // appended so the validator sees both sides of the bill in one list.
            List<UserDefineBillDetailEntity> userDefineBillDetailList = dbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            param.Add("@InOrOut", 1);
            userDefineBillDetailList.AddRange(dbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList());
            BillDefineInfo billDefineInfo = new BillDefineInfo
            {
                BillNumberId = billnumberid,
                BillType = billtype,
                UserDefineIndex = userDefineBillIndexEntity,
                UserDefineDetail = userDefineBillDetailList
            };
            // The validator is built with a context factory resolved from the container rather
            // than with the passed dbContext.
            var validator = new BillDefineValidator(IocInstance.Resolve<IDbContextFactory>(""));
            List<ValidationResult> results = validator.Validate(billDefineInfo);
            // Any non-empty result means a required field is empty and returns true; only the
            // first error message is reported, prefixed with the bill code.
            if (results != null && results.Count() > 0)
            {
                msg = string.Format("单据编号【{0}】，", billcode) + results[0].ErrorMessage;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops at the first failing group, so msg holds only that group's text. Reference-data
        /// problems from CheckDbType are therefore reported before missing batch numbers or
        /// locations on the same bill.
        /// </summary>
        private bool CheckDetail(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            if (CheckDbType(dbContext, billtype, billnumberid, billcode, ref msg))
            {
                return true;
            }
            if (CheckDetailNewCol(dbContext, billtype, billnumberid, billcode, ref msg))
            {
                return true;
            }
            if (CheckDetails_Manufacture(dbContext, billtype, billnumberid, billcode, ref msg))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查制造的单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckDetails_Manufacture(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            // Only the eleven listed bill types get manufacturing checks; any other type returns
            // false without touching msg.
            if (Array.IndexOf(new[] { 703, 704, 705, 802, 803, 804, 805, 711, 712, 809, 810 }, billtype.ToInt()) < 0)
            {
                return false;
            }
            msg = string.Empty;
            string detailtalbe = BillTypeOfTable.GetDetailTable2(billtype);
            // For the first detail table, the first two flags combine the goods-number and
            // free-item settings with membership of 705, 804 or 805, and the third depends on that
            // membership alone. Example: type 703 gives three false flags, so this table adds no
            // failure.
            var opDetails = new CheckPtypeOption(UserConfigSetting.IfUseGoodsNumber && !(Array.IndexOf(new[] { 705, 804, 805 }, billtype.ToInt()) < 0)
                                                , UserConfigSetting.IsFreeItem && !(Array.IndexOf(new[] { 705, 804, 805 }, billtype.ToInt()) < 0)
                                                , (Array.IndexOf(new[] { 705, 804, 805 }, billtype.ToInt()) >= 0));
            if (CheckDetailPtypeInfo(dbContext, billtype, opDetails, detailtalbe, billnumberid, billcode, 1, ref msg))
            {
                return true;
            }
            string detailtalbe2 = BillTypeOfTable.GetDetailTable(billtype);
            // The second detail table uses a wider list for the setting-based flags and only 703,
            // 704, 802 and 803 for the third. Type 705 is in neither list here, so only its first
            // table is checked, while 804 and 805 get the setting-based checks on both tables.
            var opDetails2 = new CheckPtypeOption(UserConfigSetting.IfUseGoodsNumber && !(Array.IndexOf(new[] { 703, 704, 802, 803, 804, 805, 711, 712, 809, 810 }, billtype.ToInt()) < 0)
                                                , UserConfigSetting.IsFreeItem && !(Array.IndexOf(new[] { 703, 704, 802, 803, 804, 805, 711, 712, 809, 810 }, billtype.ToInt()) < 0)
                                                , (Array.IndexOf(new[] { 703, 704, 802, 803 }, billtype.ToInt()) >= 0));
            // Both tables are checked with grid type 1, so any location check reads kid and
            // cargoid from each detail row.
            if (CheckDetailPtypeInfo(dbContext, billtype, opDetails2, detailtalbe2, billnumberid, billcode, 1, ref msg))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查单据表体是否被删除、停止采购、往来单位被分类等相关的问题
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        private bool CheckDbType(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // GetDataTableName maps the bill type to a detail table (dbname), a reference table
            // (dbtype) and the key column joining them (dbtypeid). An empty dbname means the type
            // has no such check and passes.
            var dataTable = GetDataTableName(billtype);
            string dbname = dataTable.GetValue<string>("dbname");
            if (dbname == "")
            {
                return false;
            }
            string dbtype = dataTable.GetValue<string>("dbtype");
            string dbtypeid = dataTable.GetValue<string>("dbtypeid");
            string sqlStr = string.Empty;
            IHashObject row = null;
            // Rows of Bill_AccountCredence point at different reference tables depending on AID,
            // so this table gets several joins instead of the single generic one.
            if (dbname == "Bill_AccountCredence")
            {
                // A referenced entry whose SonNum is not 0 has child entries and is refused as
                // having been made a category. TOP 1 means only the first such entry is named in
                // the message.
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a," + dbtype + " b\r\n                    WHERE a.BillNumberID=" + billnumberid + " AND  a." + dbtypeid + "=b." + dbtypeid + " AND (b.SonNum<>0)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被分类，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
                // The same category check is applied to Bas_BType through the BID column.
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a,Bas_BType b\r\n                    WHERE a.BillNumberID=" + billnumberid + " AND  a.BID=b.BID AND (b.SonNum<>0)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被分类，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
                
                // When the BtypeAll setting is off, rows with AID 33 or 39 may not use a BType
                // whose TypeID starts with 00002, and rows with AID 27, 35 or 59 may not use one
                // starting with 00001. A match is reported as not a valid counterparty.
                if (!UserConfigSetting.BtypeAll)
                {
                    sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a,Bas_BType b\r\n                        WHERE a.BillNumberID=" + billnumberid + " AND a.AID IN ('33','27','39','35','59') AND a.BID=b.BID  AND ((a.AID IN ('33','39') AND b.TypeID LIKE '00002%') OR (a.AID IN ('27','35','59') AND b.TypeID LIKE '00001%')) ";
                    row = dbContext.SelectFirstRow(sqlStr);
                    if (row != null)
                    {
                        msg = string.Format("单据【{0}】明细中的 [{1}]{2} 不是一个有效的往来单位明细，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                        return true;
                    }
                }
                // Rows with AID 28 reference Bas_SType through SID and get the same SonNum check.
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a,Bas_SType b\r\n                    WHERE a.BillNumberID=" + billnumberid + " AND a.AID IN ('28') AND a.SID=b.SID AND (b.SonNum<>0)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被分类，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
            }
            else
            {
                // Every other detail table gets one join to its reference table on dbtypeid.
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a," + dbtype + " b\r\n                    WHERE a.BillNumberID=" + billnumberid + "  AND a." + dbtypeid + "=b." + dbtypeid + " AND (b.SonNum<>0)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被分类，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
            }
            // The deletion check runs only after the category checks have passed, for both kinds
            // of table.
            if (dbname == "Bill_AccountCredence")
            {
                // A voucher row fails in three cases: its AID is missing from AC_items and is not
                // one of the six listed AIDs; its BID is missing from Bas_BType for AID 33, 27,
                // 39, 35 or 59; or its SID is missing from Bas_SType for AID 28.
                sqlStr = "SELECT TOP 1 1 FROM " + dbname + " WHERE BillNumberID=" + billnumberid + " AND ( (AID NOT IN (SELECT AID FROM AC_items) AND AID NOT IN ('33','27','39','35','28','59')) OR (BID NOT IN (SELECT BID FROM Bas_BType) AND AID IN ('33','27','39','35','59')) OR (SID NOT IN (SELECT SID FROM Bas_SType) AND AID IN ('28')) )";
            }
            else
            {
                // A row fails when its key no longer exists in the reference table; the message
                // asks for the draft to be posted on its own instead of in the batch.
                sqlStr = "SELECT TOP 1 1 FROM " + dbname + " WHERE BillNumberID=" + billnumberid + " AND " + dbtypeid + " NOT IN (SELECT " + dbtypeid + " FROM " + dbtype + ")";
            }
            row = dbContext.SelectFirstRow(sqlStr);
            if (row != null)
            {
                msg = string.Format("单据【{0}】明细中的的基本信息有被删除的情况，不能批量过账，请单独在单据中调入该草稿过账！", billcode);
                return true;
            }

            // BUY_VCHTYPE refuses any detail row whose referenced entry has StopBuy = 1.
            if (billtype == BillType.BUY_VCHTYPE)
            {
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a," + dbtype + " b\r\n                    WHERE a.BillNumberID=" + billnumberid + " AND a." + dbtypeid + "=b." + dbtypeid + " AND (b.StopBuy=1)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被停止采购，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
            }
            else if (billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE)
            {
                // For BUYGOODS_EXCHANGE_VCHTYPE only rows with InOrOut 0 are tested for StopBuy,
                // so rows on the other side pass this check whatever their flag.
                sqlStr = "SELECT TOP 1 b.UserCode,b.FullName FROM " + dbname + " a," + dbtype + " b\r\n                    WHERE a.BillNumberID=" + billnumberid + " AND a.InOrOut=0 AND a." + dbtypeid + "=b." + dbtypeid + " AND (b.StopBuy=1)";
                row = dbContext.SelectFirstRow(sqlStr);
                if (row != null)
                {
                    msg = string.Format("单据【{0}】明细中的 [{1}]{2} 已被停止采购，不能过账，请确认后重试！", billcode, row.GetValue("usercode", string.Empty), row.GetValue("fullname", string.Empty));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检查单据表体新增列数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billcode">单据编码</param>
        /// <param name="msg">输出提示信息</param>
        private bool CheckDetailNewCol(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // Holds the three flags later passed to CheckPtypeOption, in the order goods-number
            // setting, free-item setting, then a per-group value. It stays null for types in no
            // list, which skips the whole check.
            bool[] ifByproducts = null; //“明细表头自由项、商品是否控批号”，结果数组
            string detailtbName = null; //表体名
            int gridType = 0;

            // Types are matched as decimal strings of the enum value against these comma lists, so
            // type 17 matches "17" in the first list. A type is handled by the first list that
            // contains it.
            string in_5_table = "400,401,402,403,17,21,187,188,201,202,87,71,88,72,16,34,6,161,126,144,146,140,142,11,45,160,139,162,163,301,300,305,215,166,168,172,183";
            string in_2_table = "173,174,141,145,184,148,150,149,151,169,165";
            string in_1_table = "204,167,170,171,175";
            string in_kd_xs_table = "9,14";

            if (Array.IndexOf(in_5_table.Split(','), ((int)billtype).ToString()) != -1)
            {
                ifByproducts = new[] { UserConfigSetting.IfUseGoodsNumber, UserConfigSetting.IsFreeItem, true };
                detailtbName = GetDetailTableName(dbContext, billtype);

                // Within the first list, gridType sets how CheckCargo reads locations: 3 for 305
                // and 215, 2 for 17, 21, 187 and 188, 4 for 166, 168 and 172, and 1 otherwise.
                // Types 87, 71, 88 and 72 get 5 with the third flag cleared. CheckCargo has no
                // case for 4 or 5, so bills with those grid types pass the location step.
                if (Array.IndexOf("305,215".Split(','), ((int)billtype).ToString()) != -1)
                {
                    gridType = 3;
                }
                else if (Array.IndexOf("17,21,187,188".Split(','), ((int)billtype).ToString()) != -1)
                {
                    gridType = 2;
                }
                else if (Array.IndexOf("166,168,172".Split(','), ((int)billtype).ToString()) != -1)
                {
                    gridType = 4;
                }
                else if (Array.IndexOf("87,71,88,72".Split(','), ((int)billtype).ToString()) != -1)
                {
                    ifByproducts[2] = false;
                    gridType = 5;
                }
                else
                {
                    gridType = 1;
                }
            }
            else if (Array.IndexOf(in_2_table.Split(','), ((int)billtype).ToString()) != -1)
            {
                ifByproducts = new[] { UserConfigSetting.IfUseGoodsNumber, UserConfigSetting.IsFreeItem, false };
                detailtbName = GetDetailTableName(dbContext, billtype);
                gridType = 1;
            }
            else if (Array.IndexOf(in_1_table.Split(','), ((int)billtype).ToString()) != -1)//“明细表头自由项”,商品不控批号
            {
                // This group ignores the goods-number setting and clears the third flag, and
                // gridType stays 0.
                ifByproducts = new[] { false, UserConfigSetting.IsFreeItem, false };
                detailtbName = GetDetailTableName(dbContext, billtype);
            }
            else if (Array.IndexOf(in_kd_xs_table.Split(','), ((int)billtype).ToString()) != -1)
            {
                // Types 9 and 14 use grid type 3, whose location check takes the warehouse from
                // the bill's index row.
                ifByproducts = new[] { UserConfigSetting.IfUseGoodsNumber, UserConfigSetting.IsFreeItem, true };
                detailtbName = GetDetailTableName(dbContext, billtype);
                gridType = 3;
            }
            // GET_TO_INIT_VCHTYPE is tested after the lists and replaces any earlier result with
            // all flags off and grid type 1. Its ptype checks are skipped, and the later steps of
            // the inner overload decide the result.
            if (billtype == BillType.GET_TO_INIT_VCHTYPE)
            {
                detailtbName = GetDetailTableName(dbContext, billtype);
                ifByproducts = new[] { false, false, false };
                gridType = 1;
            }
            // A null array means the type matched nothing, so it passes without any query.
            if (ifByproducts != null)
            {
                var op = new CheckPtypeOption(ifByproducts[0], ifByproducts[1], ifByproducts[2]);
                return CheckDetailNewCol(dbContext, billtype, op, detailtbName, billnumberid, billcode, gridType, ref msg);
            }
            return false;
        }

        /// <summary>
        /// 检查单据表体是否缺少商品自由项、批号、货位等信息
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="tablename">表体表名</param>
        /// <param name="billNumberID">单据Id</param>
        /// <param name="msg">提示信息</param>
        private bool CheckDetailPtypeInfo(IDbContext dbContext, BillType billtype, CheckPtypeOption op, string tablename, long billNumberID, string billcode, int gridType, ref string msg)
        {
            // A blank table name means the type has no such detail table, so it passes.
            if (string.IsNullOrWhiteSpace(tablename))
            {
                return false;
            }
            msg = string.Empty;
            // The checks run in a fixed order: batch number, free item, then location, each only
            // when its option flag is set. The first failure ends the method and leaves its
            // message in msg.
            if (op.CheckGoodsNumber && CheckGoodsNumber(dbContext, billtype, tablename, billNumberID, billcode, ref msg))
            {
                return true;
            }

            if (op.CheckItem && CheckItemId(dbContext, tablename, billNumberID, billcode, ref msg))
            {
                return true;
            }

            if (op.CheckCargo && CheckCargo(dbContext, billtype, tablename, billNumberID, billcode, gridType, ref msg))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查新增列
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="op"></param>
        /// <param name="tablename"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billcode"></param>
        /// <param name="gridType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckDetailNewCol(IDbContext dbContext, BillType billtype, CheckPtypeOption op, string tablename, long billNumberID, string billcode, int gridType, ref string msg)
        {
            // Product information is checked first, then cost price, then the packet rules; only
            // PACKET_VCHTYPE bills reach the packet check.
            if (CheckDetailPtypeInfo(dbContext, billtype, op, tablename, billNumberID, billcode, gridType, ref msg))
            {
                return true;
            }

            if (CheckGoodsCostPrice(dbContext, billtype, tablename, billNumberID, billcode, ref msg))
            {
                return true;
            }

            //单据框架调整单
            if (billtype == BillType.PACKET_VCHTYPE)//单据框架调整单
            {
                if (CheckPacketBillDetail(dbContext, billtype, tablename, billNumberID, billcode, ref msg))
                {
                    return true;
                }
            }

            return false;
        }
        private bool CheckPacketBillDetail(IDbContext dbContext, BillType billtype, string tablename, long billNumberID, string billcode, ref string msg)
        {
            msg = string.Empty;
            // Only rows whose stock index has packetdiff = 1 are read; without that flag no rows
            // return and the bill passes.
            string sql = "SELECT a.pid,p.FullName,p.CostingMethod,a.total,a.costtotal,a.inorout  FROM " + tablename + " a  INNER JOIN Bas_ptype p ON a.pid=p.pid inner join bill_stockindex c on a.billnumberid=c.billnumberid and a.billtype=c.billtype WHERE a.BillNumberId=" + billNumberID + " AND c.packetdiff=1";
            IHashObjectList rows = dbContext.Select(sql);
            if (rows != null && rows.Count > 0)
            {
                // Out rows (inorout true) add costtotal to decOutTotalMoney, and in rows add total
                // to decInTotalMoney. countIn1 and countIn4 count out rows with costing method 0
                // and 2, and countOut2 counts in rows with method 1 or 3. The messages name method
                // 0 moving weighted and method 2 monthly average.
                decimal decInTotalMoney = 0;
                decimal decOutTotalMoney = 0;
                int countIn1 = 0;
                int countOut2 = 0;
                int countIn4 = 0;
                bool isCoNo = false;
                bool isCoNO2 = false;
                foreach (HashObject row in rows)
                {
                    if (row.GetValue("inorout", false))
                    {
                        decOutTotalMoney += row.GetValue("costtotal", 0.00M);
                        if (row.GetValue("costingmethod", 0) == 0)
                        {
                            countIn1 += 1;
                        }
                        if (row.GetValue("costingmethod", 0) == 2)
                        {
                            countIn4 += 1;
                        }
                    }
                    else
                    {
                        decInTotalMoney += row.GetValue("total", 0.00M);
                        if (row.GetValue("costingmethod", 0) == 1 || row.GetValue("costingmethod", 0) == 3)  //先进先出或手工指定，不能按比例重新计算
                        {
                            countOut2 += 1;
                        }
                    }
                    // These two flags record method 0 or 2 on any row, in or out.
                    if (row.GetValue("costingmethod", 0) == 0)
                    {
                        isCoNo = true;
                    }
                    if (row.GetValue("costingmethod", 0) == 2)
                    {
                        isCoNO2 = true;
                    }
                }
                // The messages say the difference is shared by amount ratio, which a zero in total
                // cannot support, so the user is told to book it to the packet difference instead.
                if (decInTotalMoney == 0)
                {
                    msg = string.Format("单据【{0}】：由于入库成本金额合计为0，拆装差价按金额比例无法计算，请选择“计入拆装差价”后重试！", billcode);
                    return true;
                }
                // A negative out total is refused as well, but a zero out total passes.
                if (decOutTotalMoney < 0)
                {
                    msg = string.Format("单据【{0}】：由于出库成本金额合计为负数，拆装差价按金额比例无法计算，请选择“计入拆装差价”后重试！", billcode);
                    return true;
                }
                // The mixing rules apply only when the Costing setting is 4. Example: one out row
                // with method 0 and one in row with method 1 give countIn1 = 1 and countOut2 = 1.
                // isCoNO2 stays false, so the second message is returned. The same rows under any
                // other Costing setting pass.
                if (UserConfigSetting.Costing == 4)
                {
                    // Methods 0 and 2 may not both appear anywhere on the bill, whichever side
                    // they are on.
                    if (isCoNo && isCoNO2)
                    {
                        msg = string.Format("单据【{0}】：使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！", billcode);
                        return true;
                    }

                    if (countIn1 > 0 && countOut2 > 0)
                    {
                        msg = string.Format("单据【{0}】：当出库商品成本算法为“移动加权”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！", billcode);
                        return true;
                    }
                    if (countIn4 > 0 && countOut2 > 0)
                    {
                        msg = string.Format("单据【{0}】：当出库商品成本算法为“全月平均”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！", billcode);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 如果是严格批号管理，检查单据明细表是否已填写批号
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="tablename"></param>
        /// <param name="billNumberID"></param>
        /// <param name="msg"></param>
        private bool CheckGoodsNumber(IDbContext dbContext, BillType billtype, string tablename, long billNumberID, string billcode, ref string msg)
        {
            string goodsCostPrice = "";
            if (BillTypeOfTable.GetBillModule(billtype) != 100)  //暂估单的影响库存成本
            {
                goodsCostPrice = ",a.GoodsCostPrice";
            }
            msg = string.Empty;
            // Only products with IfUseGoodsNum = 1 and costing method 0, 2 or 3 need a batch
            // number; products with method 1 are not read.
            string sql = "SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod " + goodsCostPrice + "  FROM " + tablename + " a  INNER JOIN Bas_ptype p ON a.pid=p.pid WHERE BillNumberId=" + billNumberID + " AND p.IfUseGoodsNum=1 AND p.CostingMethod IN (0,2,3) ";
            if (billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE)
            {
                sql = "SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod " + goodsCostPrice + " ,a.InOrOut  FROM " + tablename + " a  INNER JOIN Bas_ptype p ON a.pid=p.pid WHERE BillNumberId=" + billNumberID + " AND p.IfUseGoodsNum=1 AND p.CostingMethod IN (0,2,3) ";
            }
            IHashObjectList rows = dbContext.Select(sql);
            if (rows != null && rows.Count > 0)
            {
                foreach (HashObject row in rows)
                {
                    // An empty GoodsNumber fails and the first such product is named. A value of
                    // spaces counts as filled, because IsNullOrEmpty is used.
                    if (string.IsNullOrEmpty(row.GetValue("goodsnumber", string.Empty).ToString()))
                    {
                        msg = string.Format("单据【{0}】中商品【{1}】采用严格批号管理，请填写批号信息", billcode, row.GetValue("fullname", string.Empty).ToString());
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 检查表头自由项是否填加了自由项类型，但表头因自由项为0
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="tablename"></param>
        /// <param name="billNumberID"></param>
        /// <param name="msg"></param>
        private bool CheckItemId(IDbContext dbContext, string tablename, long billNumberID, string billcode, ref string msg)
        {
            msg = string.Empty;
            // Only products whose ItemTypeid is above 0 are read; a row fails when its itemid is 0
            // or less, and the first such product is named.
            var sql = "SELECT p.itemtypeid,a.itemid,p.FullName FROM " + tablename + " a INNER JOIN bas_ptype p ON a.pid=p.pid WHERE BillNumberId=" + billNumberID + " AND  p.ItemTypeid > 0";
            var rows = dbContext.Select(sql);
            if (rows != null && rows.Count > 0)
            {
                foreach (HashObject row in rows)
                {
                    if (row.GetValue("itemid", 0) <= 0)
                    {
                        msg = string.Format("单据【{0}】中商品【{1}】属于自由项管理，请填写自由项信息", billcode, row.GetValue("fullname", string.Empty).ToString());
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否启用仓库货位
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="tablename"></param>
        /// <param name="billNumberID"></param>
        /// <param name="msg"></param>
        private bool CheckCargo(IDbContext dbContext, BillType billtype, string tablename, long billNumberID, string billcode, int gridType, ref string msg)
        {
            msg = string.Empty;
            string sql = string.Empty;
            // gridType selects the row layout. In 1, each row carries one warehouse and location.
            // In 2, each row carries an out pair and an in pair. In 3, the warehouse comes from
            // the bill's index row. Any other value reads nothing and passes.
            switch (gridType)
            {
                case 1:
                    sql = "SELECT kid,cargoid FROM " + tablename + " WHERE BillNumberId=" + billNumberID + "";
                    var rows = dbContext.Select(sql);
                    if (rows != null && rows.Count > 0)
                    {
                        foreach (HashObject row in rows)
                        {
                            // getCargoID gets the warehouse id and the location id; a null result
                            // is reported as a location that is blank or not in that warehouse.
                            var cargoID = getCargoID(dbContext, row.GetValue("kid", 0), Convert.ToInt32(row.GetValue("cargoid", 0)));
                            if (cargoID == null)
                            {
                                msg = string.Format("单据【{0}】中商品货位没有填写或不属于该仓库，不能过账", billcode);
                                return true;
                            }
                        }
                    }
                    break;
                case 2:
                    sql = "SELECT kinid,koutid,outcargoid,incargoid FROM " + tablename + " where BillNumberId=" + billNumberID + "";

                    var rows1 = dbContext.Select(sql);
                    if (rows1 != null && rows1.Count > 0)
                    {
                        foreach (HashObject row in rows1)
                        {
                            // The out side is tested before the in side, so a row wrong on both
                            // reports the out message.
                            var cargoID = getCargoID(dbContext, row.GetValue("koutid", 0), Convert.ToInt32(row.GetValue("outcargoid", 0)));
                            if (cargoID == null)
                            {
                                msg = string.Format("单据【{0}】中商品调出货位没有填写或不属于该仓库，不能过账", billcode);
                                return true;
                            }

                            cargoID = getCargoID(dbContext, row.GetValue("kinid", 0), Convert.ToInt32(row.GetValue("incargoid", 0)));
                            if (cargoID == null)
                            {
                                msg = string.Format("单据【{0}】中商品调入货位没有填写或不属于该仓库，不能过账", billcode);
                                return true;
                            }
                        }
                    }
                    break;
                case 3:
                    sql = "SELECT cargoid FROM " + tablename + " WHERE BillNumberId=" + billNumberID + "";
                    var rows2 = dbContext.Select(sql);
                    sql = "SELECT kid FROM Bill_StockIndex WHERE BillNumberId=" + billNumberID + "";
                    // The default source is kid in Bill_StockIndex. Types 305 and 215 read the
                    // index from Bill_RetailIndex instead; 305 and 9 take koutid, and 215 and 14
                    // take kinid. Example: type 215 selects kinid as kid from Bill_RetailIndex.
                    var IndexTbName = Array.IndexOf("305,215".Split(','), ((int)billtype).ToString()) == -1 ? "Bill_StockIndex" : "Bill_RetailIndex";
                    if (Array.IndexOf("305,9".Split(','), ((int)billtype).ToString()) != -1)
                    {
                        sql = "SELECT koutid as kid FROM " + IndexTbName + " WHERE BillNumberId=" + billNumberID + "";
                    }
                    if (Array.IndexOf("215,14".Split(','), ((int)billtype).ToString()) != -1)
                    {
                        sql = "SELECT kinid as kid FROM " + IndexTbName + " WHERE BillNumberId=" + billNumberID + "";
                    }
                    // One warehouse id is read for the whole bill, and every detail row's location
                    // is tested against it.
                    var kid = dbContext.SelectFirstRow(sql);
                    if (rows2 != null && rows2.Count > 0)
                    {
                        foreach (HashObject row in rows2)
                        {
                            var cargoID = getCargoID(dbContext, kid.GetValue("kid", 0), Convert.ToInt32(row.GetValue("cargoid", 0)));
                            if (cargoID == null)
                            {
                                {
                                    msg = string.Format("单据【{0}】中商品货位没有填写或不属于该仓库，不能过账", billcode);
                                    return true;
                                }
                            }
                        }
                    }
                    break;
            }
            // Bills whose rows all pass, and grid types without a case, end here with no error.
            return false;
        }
    }
}
