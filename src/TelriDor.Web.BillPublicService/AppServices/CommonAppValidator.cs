/*
 * Static checks run on bill rows before approval. Each one compares a single aspect of a row
 * (expiry date, floating-unit quantities, unit, free item, batch number, produce and valid dates,
 * business type, currency, serial numbers) against the global UserConfigSetting flags and database
 * lookups. Each method returns at the first failing check with whatever AddError gives back for
 * one message tied to a row and grid field, and returns null when the row passes. The overloads
 * taking IDbContextFactory open and dispose their own context. Most of them delegate to the
 * IDbContext overload. The list overloads check many rows with one query by comma-joining ids and
 * splitting them in SQL through dbo.f_split.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.AppServices {
    /// <summary>
    /// 单据审核前公用的验证
    /// </summary>
    public class CommonAppValidator {
        #region 审核前公用验证

        /// <summary>
        /// 单据审核前公用验证
        /// </summary>
        /// <returns></returns>
        public static List<ValidationResult> CheckPtypeValidate(string validate, int rowindex, string name, string field) {
            // The expiry check only runs when the setting to forbid selling invalid goods is off,
            // valid dates are in use, and a date string was supplied. In any other case the method
            // returns null at once.
            if (!UserConfigSetting.InvalidGoodsForbidSale && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(validate)) {
                var results = new List<ValidationResult>();

                // If parsing fails, validateDate is left at DateTime.MinValue. That value is
                // earlier than today, so an unreadable date string is reported as expired.
                DateTime.TryParse(validate, out var validateDate);
                
                // Only the date part of today is used. A validate of today's date passes, and
                // yesterday's date fails.
                if (validateDate < DateTime.Now.Date && !UserConfigSetting.InvalidGoodsForbidSale) {
                    // The error is attached to the usercode column, not to the field argument the
                    // caller passed in.
                    return results.AddError(string.Format("单据第{0}行商品 [{1}] 已超过有效期{2}，不能销售！", rowindex, name, validate), rowindex, "usercode");
                }
            }

            // Null means no error. Callers distinguish pass from fail by null rather than by an
            // empty list.
            return null;
        }

        /// <summary>
        /// 验证浮动单位
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckFloatQty(TelriDor.Web.Models.IBillDetailsFloatQtyPropertyAgreeOn item, int rowIndex, string gridTypeMsg = "单据明细") {
            // A missing detail item is treated as passing.
            if (item == null) { return null; }
            var results = new List<ValidationResult>();
            var msg = $"{gridTypeMsg}第{rowIndex}行";

            // Without a floating unit (FloatUID <= 0), neither a quantity nor a rate may be set.
            // For example, FloatUID 0 with FloatQty 2 is rejected.
            if (item.FloatUID <= 0 && (item.FloatQty > 0 || item.FloatUnitRate > 0)) {
                return results.AddError($"{msg}不存在浮动单位的情况下，浮动单位数量异常！", rowIndex, "floatqty");
            }
            // With a floating unit and a positive rate, a quantity is required. For example,
            // FloatUID 5, FloatUnitRate 1.5 and FloatQty 0 fails. A rate of 0 lets any quantity
            // through.
            if (item.FloatUID > 0) {
                if (item.FloatUnitRate > 0 && item.FloatQty <= 0) {
                    return results.AddError(msg + "浮动单位数量不能小于零或者为空！", rowIndex, "floatqty");
                }
            }
            return null;
        }

        /// <summary>
        /// 审核前验证单位
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <param name="isbaseunit">是否验证基本单位</param>
        /// <returns></returns>
        public static List<ValidationResult> CheckUnit(IDbContext db, int pid, int uid, int rowindex, string name, string field, bool isValidationFloatUnit = false, bool isbaseunit = false) {
            var results = new List<ValidationResult>();
            // A missing or non-positive unit id is rejected before any database access.
            if (uid <= 0) {
                return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位不正确，请确认后重试！", rowindex, name), rowindex, field);
            }
            // When pid is not positive, the database check is skipped and the unit is accepted.
            if (uid > 0 && pid > 0) {
                // ratetype is cast to INT in SQL so the later comparison with 1 works on an
                // integer. TOP 1 is taken because only one row for the pid and uid pair is needed.
                var sqlwhere = @"SELECT TOP 1  cast(ratetype as INT) as ratetype,isbaseunit  FROM dbo.Bas_PType_Unit_Assist WHERE pid = @pid AND UID = @uid ";
                var ptype = db.QueryFirstOrDefault(sqlwhere, new { pid, uid }, db.Transaction);
                if (ptype == null) {
                    return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位不存在，请确认后重试！", rowindex, name), rowindex, field);
                }
                // Runs only when the caller asks for the base unit, and fails if this unit row is
                // not flagged as the base unit.
                if (isbaseunit && !ptype.isbaseunit) {
                    return results.AddError(string.Format("单据第{0}商品 [{1}] 的基本单位与商品基本单位不一致，请确认后重试！", rowindex, name), rowindex, field);
                }
                // A ratetype of 1 is rejected as a floating unit unless the caller opts in with
                // isValidationFloatUnit.
                if (!isValidationFloatUnit && ptype.ratetype == 1) {
                    return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位为浮动单位，请确认后重试！", rowindex, name), rowindex, field);
                }
            }
            return null;
        }


        /// <summary>
        /// 审核前验证单位
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <param name="isbaseunit">是否验证基本单位</param>
        /// <returns></returns>
        public static List<ValidationResult> CheckUnit(IDbContextFactory dbConnect, int pid, int uid, int rowindex, string name, string field, bool isbaseunit = false) {
            // The context is disposed once the check finishes. This overload always passes false
            // for isValidationFloatUnit, so floating units are always rejected here.
            using (var db = dbConnect.Create()) {
                return CheckUnit(db, pid, uid, rowindex, name, field, false, isbaseunit);
            }
        }

        /// <summary>
        /// 审核前验证商品单位
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entities"></param>
        /// <param name="isValidationFloatUnit">是否验证浮动单位</param>
        /// <param name="isbaseunit"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckUnit(IDbContext db, List<ListUnitValidationEntity> entities, bool isValidationFloatUnit = false, bool isbaseunit = false) {
            List<ValidationResult> results = new List<ValidationResult>();

            #region 表体不存在单位
            // The first row with a non-positive UID is reported by its Order and Name. Later rows
            // are not examined.
            if (entities.Any(a => a.UID <= 0)) {
                var param = entities.FirstOrDefault(a => a.UID <= 0);
                return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位不正确，请确认后重试！", param.Order, param.Name), param.Order, param.Field);
            }
            #endregion

            // pids and uids are matched with two independent IN lists. The query can therefore
            // return pid and uid combinations that no single row asked for.
            var sqlwhere = @"SELECT pid,uid,ratetype,isbaseunit  FROM dbo.Bas_PType_Unit_Assist WHERE pid in (select a from dbo.f_split(@pids,',')) AND UID in (select a from dbo.f_split(@uids,',')) ";
            var unitEntities = db.Query(sqlwhere, new { pids = string.Join(",", entities.Select(a => a.PID)), uids = string.Join(",", entities.Select(a => a.UID)) }, db.Transaction);


            if (unitEntities == null && !unitEntities.Any()) {
                return results.AddError(string.Format("单据不存在有效单位！"), "");
            }

            // 筛选可用的数据
            unitEntities = unitEntities.Where(a => entities.Any(b => a.pid == b.PID && a.uid == b.UID));

            #region 判断单位是否存在
            // Finds the first row whose exact pid and uid pair was not returned, and reports that
            // unit as not existing.
            if (entities.Any(a => unitEntities.Where(b => a.PID == b.pid && a.UID == b.uid).FirstOrDefault() == null)) {
                var param = entities.FirstOrDefault(a => unitEntities.Where(b => a.PID == b.pid && a.UID == b.uid).FirstOrDefault() == null);
                return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位不存在，请确认后重试！", param.Order, param.Name), param.Order, param.Field);
            }
            #endregion


            #region 判断基本单位是否正确
            // The first filtered unit that is not a base unit is mapped back to the first row with
            // the same pid and uid for the message.
            if (isbaseunit && unitEntities.Any(entity => !entity.isbaseunit)) {
                var unit = unitEntities.FirstOrDefault(entity => !entity.isbaseunit);
                var param = entities.FirstOrDefault(a => (a.PID == unit.pid && a.UID == unit.uid));
                return results.AddError(string.Format("单据第{0}商品 [{1}] 的基本单位与商品基本单位不一致，请确认后重试！", param.Order, param.Name), param.Order, param.Field);
            }
            #endregion

            #region 判断是否为浮动单位
            // Here ratetype is used directly as a truth value. The first floating unit is reported
            // unless the caller allows floating units.
            if (!isValidationFloatUnit && unitEntities.Any(entity => entity.ratetype)) {
                var unit = unitEntities.FirstOrDefault(entity => entity.ratetype);
                var param = entities.FirstOrDefault(a => (a.PID == unit.pid && a.UID == unit.uid));
                return results.AddError(string.Format("单据第{0}商品 [{1}] 的单位为浮动单位，请确认后重试！", param.Order, param.Name), param.Order, param.Field);
            }
            #endregion

            return null;
        }

        /// <summary>
        /// 自由项验证
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="itemid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckFreeItem(IDbContext db, int pid, int itemid, int rowindex, string name, string field) {
            // Rows without a positive product id pass without any lookup.
            if (pid <= 0) {
                return null;
            }
            var results = new List<ValidationResult>();

            #region  表体自由项未填写
            // Any non-zero itemid must exist in Bas_PType_Item, including negative ids.
            if (itemid != 0) {
                var item = db.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM dbo.Bas_PType_Item WHERE itemid = @itemid", new { itemid }, null);
                if (item == null) {
                    return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 自由项不存在，请重新填写自由项信息！", rowindex, name), rowindex, field);
                }
            }
            #endregion

            // A non-null result means the product has ItemTypeid > 0, which the messages treat as
            // under free-item management.
            var ptype = db.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid }, null);
            // A managed product with itemid 0 must fill in a free item. An unmanaged product with
            // a positive itemid must clear it.
            if (ptype != null && itemid == 0) {
                return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 属于自由项管理，请填写自由项信息！", rowindex, name), rowindex, field);
            }
            if (ptype == null && itemid > 0) {
                return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 不属于自由项管理，请清空自由项信息！", rowindex, name), rowindex, field);
            }
            return null;
        }

        /// <summary>
        /// 自由项验证
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="itemid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckFreeItem(IDbContextFactory dbConnect, int pid, int itemid, int rowindex, string name, string field) {
            // Opens its own context, runs the single-row check, and disposes the context
            // afterwards.
            using (var db = dbConnect.Create()) {
                return CheckFreeItem(db, pid, itemid, rowindex, name, field);
            }
        }

        /// <summary>
        /// 验证商品是否属于自由项管理
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckFreeItem(IDbContext db, List<FreeItemValidationEntity> entities) {
            var results = new List<ValidationResult>();

            #region  表体自由项未填写
            // Fetches which of the requested item ids exist. Ids that are 0 or negative are sent
            // but never treated as missing.
            var itemType = db.Query<int>("SELECT itemid FROM dbo.Bas_PType_Item WHERE itemid in (select a from dbo.f_split(@itemids,','))", new { itemids = string.Join(",", entities.Select(a => a.ItemID)) }, null);
            // Except leaves the positive ids that were not found. For example, rows with ItemID 7
            // and 9 where only 7 exists leave 9, and the first row holding 9 is reported.
            if (entities.Where(a => a.ItemID > 0).Select(a => a.ItemID).Except(itemType).Any()) {
                var param = entities.FirstOrDefault(b => b.ItemID == entities.Where(a => a.ItemID > 0).Select(a => a.ItemID).Except(itemType).FirstOrDefault());
                return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 自由项不存在，请重新填写自由项信息！", param.Order, param.Name), param.Order, param.Field);
            }
            #endregion

            var type = db.Query("SELECT pid,ItemTypeid FROM dbo.bas_PType WHERE pid in (select a from dbo.f_split(@pids,','))", new { pids = string.Join(",", entities.Select(a => a.PID)) }, null);
            // Products are split by ItemTypeid into managed and unmanaged pid sets.
            var enablePids = type.Where(a => (int)a.ItemTypeid > 0).Select(a => (long)a.pid);
            var noEnablePids = type.Where(a => (int)a.ItemTypeid <= 0).Select(a => (long)a.pid);

            // A product that is absent from bas_PType falls in neither set, so it passes both of
            // these checks.
            if (entities.Any(a => enablePids.Contains(a.PID) && !(a.ItemID > 0))) {
                var param = entities.FirstOrDefault(a => enablePids.Contains(a.PID) && !(a.ItemID > 0));
                return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 属于自由项管理，请填写自由项信息！", param.Order, param.Name), param.Order, param.Field);
            }
            // A row whose product is unmanaged may not carry a positive ItemID.
            if (entities.Any(a => noEnablePids.Contains(a.PID) && a.ItemID > 0)) {
                var param = entities.FirstOrDefault(a => noEnablePids.Contains(a.PID) && a.ItemID > 0);
                return results.AddError(string.Format("单据表体第{0}行商品 [{1}] 不属于自由项管理，请清空自由项信息！", param.Order, param.Name), param.Order, param.Field);
            }
            return null;
        }



        /// <summary>
        /// 批号验证
        /// </summary>
        /// <param name="db"></param>
        /// <param name="draft"></param>
        /// <param name="pid"></param>
        /// <param name="pidcosting"></param>
        /// <param name="goodsnumber"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <param name="inorout">出入库单批号名称调整为[批次号]</param>
        /// <returns></returns>
        public static List<ValidationResult> CheckGoodsNumber(IDbContext db, bool draft, int pid, int pidcosting, string goodsnumber, int rowindex, string name, string field, bool inorout = false) {
            var results = new List<ValidationResult>();
            // Batch checks run only when batch numbers are enabled globally and the product id is
            // positive. Otherwise the method returns null.
            if (UserConfigSetting.IfUseGoodsNumber && pid > 0) {
                // A non-null result means this product has IfUseGoodsNum = 1, that is, batch
                // management.
                var ptype = db.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid }, null);
                // A missing batch number is an error only for a non-draft row. It also needs
                // Costing 0, 2 or 3, or Costing 4 with the product's pidcosting of 0, 2 or 3.
                // Under Costing 4, the product's own value decides.
                if (ptype != null && (!draft && string.IsNullOrEmpty(goodsnumber)) && (UserConfigSetting.Costing == 0
                    || UserConfigSetting.Costing == 2
                    || UserConfigSetting.Costing == 3
                    || (UserConfigSetting.Costing == 4 && (pidcosting == 0 || pidcosting == 3 || pidcosting == 2)))) {
                    // The message wording depends on inorout: in-out bills ask the user to type
                    // the batch number, and other bills ask the user to double-click to select
                    // one.
                    return results.AddError(string.Format("单据第{0}行商品 [{1}] 采用批号管理，" + (inorout ? "请输入批号信息！" : "请双击“批号”选择批号信息！"), rowindex, name), rowindex, field);
                }
                // Only for in-out bills, under the same costing conditions: a product without
                // batch management must not carry a batch number.
                if (inorout && ptype == null && !string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0
                    || UserConfigSetting.Costing == 2
                    || UserConfigSetting.Costing == 3
                    || (UserConfigSetting.Costing == 4 && (pidcosting == 0 || pidcosting == 3 || pidcosting == 2)))) {
                    return results.AddError(string.Format("单据第{0}行商品 [{1}] 未采用批号管理，请清空批号信息！", rowindex, name), rowindex, field);
                }
                // For a non-draft row, any batch number is refused when the costing the message
                // calls first-in-first-out applies. That is Costing 1, or Costing 4 with
                // pidcosting 1.
                if (!draft && !string.IsNullOrEmpty(goodsnumber)) {
                    if (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && pidcosting == 1)) {
                        return results.AddError(string.Format("单据第{0}行商品 [{1}] 属于先进先出成本算法，不允许录入批号！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 批号验证
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="pid"></param>
        /// <param name="pidcosting"></param>
        /// <param name="goodsnumber"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <param name="inorout">出入库单批号名称调整为[批次号]</param>
        /// <returns></returns>
        public static List<ValidationResult> CheckGoodsNumber(IDbContextFactory dbConnect, bool draft, int pid, int pidcosting, string goodsnumber, int rowindex, string name, string field, bool inorout = false) {
            // Repeats the same three batch checks with a context it creates and disposes. Any
            // change to the IDbContext overload needs the same change here.
            var results = new List<ValidationResult>();
            using (var db = dbConnect.Create()) {
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0) {
                    var ptype = db.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid }, null);
                    if (ptype != null && (!draft && string.IsNullOrEmpty(goodsnumber)) && (UserConfigSetting.Costing == 0
                        || UserConfigSetting.Costing == 2
                        || UserConfigSetting.Costing == 3
                        || (UserConfigSetting.Costing == 4 && (pidcosting == 0 || pidcosting == 3 || pidcosting == 2)))) {
                        return results.AddError(string.Format("单据第{0}行商品 [{1}] 采用批号管理，" + (inorout ? "请输入批号信息！" : "请双击“批号”选择批号信息！"), rowindex, name), rowindex, field);
                    }
                    if (inorout && ptype == null && !string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0
                        || UserConfigSetting.Costing == 2
                        || UserConfigSetting.Costing == 3
                        || (UserConfigSetting.Costing == 4 && (pidcosting == 0 || pidcosting == 3 || pidcosting == 2)))) {
                        return results.AddError(string.Format("单据第{0}行商品 [{1}] 未采用批号管理，请清空批号信息！", rowindex, name), rowindex, field);
                    }
                    if (!draft && !string.IsNullOrEmpty(goodsnumber)) {
                        if (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && pidcosting == 1)) {
                            return results.AddError(string.Format("单据第{0}行商品 [{1}] 属于先进先出成本算法，不允许录入批号！", rowindex, name), rowindex, field);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 出入库单生产日期验证
        /// </summary>
        /// <param name="ptypecosting"></param>
        /// <param name="producedate"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckProducedateValidate(int ptypecosting, string producedate, int rowindex, string name, string field) {
            // Under the costing that is Costing 1, or Costing 4 with ptypecosting 1, any produce
            // date entered is an error, but only while produce dates are enabled.
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && ptypecosting == 1))
                && UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(producedate)) {
                var results = new List<ValidationResult>();

                return results.AddError(string.Format("单据第{0}行商品 [{1}] 录入了生产日期{2}！", rowindex, name, producedate), rowindex, field);
            }
            return null;
        }

        /// <summary>
        /// 出入库单效期验证
        /// </summary>
        /// <param name="validate"></param>
        /// <param name="ptypecosting"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckValiddateValidate(int ptypecosting, string validate, int rowindex, string name, string field) {

            // Same rule as the produce-date check, applied to the valid-until date when valid
            // dates are enabled.
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && ptypecosting == 1))
                && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(validate)) {
                var results = new List<ValidationResult>();

                return results.AddError(string.Format("单据第{0}行商品 [{1}] 录入了效期至{2}！", rowindex, name, validate), rowindex, field);
            }
            return null;
        }



        /// <summary>
        /// 单据审核前公用验证 - 验证单据业务类别是否有效
        /// 查询单据 业务类别是否为有效的【由其他系统生成】类别
        /// 业务类型不存在或业务类型中的项目未含有当前用户操作的单据
        /// </summary>
        /// <returns></returns>
        public static List<ValidationResult> CheckBusinessType(IDbContextFactory dbConnect, BillType billtype, int otherinouttype, string field) {
            using (var db = dbConnect.Create()) {
                var results = new List<ValidationResult>();

                var msg = string.Empty;
                // A business type id of zero or less is rejected before the database is opened for
                // a query. The error carries a field but no row.
                if (!(otherinouttype > 0)) {
                    msg = "请选择 [业务类型]！";
                    return results.AddError(msg, field);
                }

                // The stored procedure receives the bill type, the current operator from
                // SessionManager.EID, and the chosen business type.
                var parameters = new SqlDbParameters();
                parameters.Add("@billtype", billtype);
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@othertypeid", otherinouttype);

                var obj = db.Select("GP_BusinessTypeOperationCheck", parameters, db.Transaction, null, CommandType.StoredProcedure, true);

                // The check fails when the procedure returns no rows or the first row's deleted
                // column is empty. Any non-empty deleted value passes.
                if (obj == null || obj.Count == 0 || string.IsNullOrEmpty(obj[0].GetValue<string>("deleted", string.Empty))) {
                    msg = string.Format("业务类别不存在或业务类别中的项目不在权限范围内！");
                    return results.AddError(msg, field);
                }
                return null;
            }
        }

        /// <summary>
        /// 货币
        /// </summary>
        /// <param name="dbConnect"></param>
        /// <param name="cid"></param>
        /// <param name="cfullname"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<ValidationResult> CheckCurrencyalidate(IDbContextFactory dbConnect, int cid, string cfullname, int rowindex, string field) {
            var results = new List<ValidationResult>();
            // Currency is only checked when foreign currency is enabled. Otherwise every cid
            // passes.
            if (UserConfigSetting.IsForeignCurrency) {
                if (cid == 0) {
                    return results.AddError("币种不能为空！", rowindex, field);
                }
                using (var db = dbConnect.Create()) {
                    // Only a non-deleted currency counts. A negative cid reaches this query and
                    // fails if no such row exists.
                    var currency = db.QueryFirstOrDefault(@"SELECT TOP 1  1 FROM dbo.Ac_Currency WHERE cid=@cid  AND Deleted=0", new { cid });
                    if (currency == null) {
                        return results.AddError(string.Format("币种 {0} 不是一个有效的币种！", cfullname), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 序列号检测(单据序列号检测)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billtype">billtype 基本单据类型(选择需要检查的序列号明细)</param>
        /// <param name="pid">物料代码</param>
        /// <param name="serial">序列号明细字符串</param>
        /// <param name="rowIndex">表格行号</param>
        /// <param name="isBaseUid">是否是基本单位（如果录入序列号必须是基本单位）</param>
        /// <param name="qty">数量</param>
        /// <param name="ifCheckSerialCount">■是否检查序列号编码的长度【是否按照物料设置的检查】</param>
        /// <param name="ifCheckKSQty">■是否检查输入的序列号数量是否包含在【表格数量之内】</param>
        /// <param name="isProductGrid">是否是产成品网格</param>
        /// <returns></returns>
        public static List<ValidationResult> CheckSeriaDetails(IDbContext db, bool draft, BillType billtype, int pid, string fullname, string serial, int rowIndex, bool isBaseUid, decimal qty, bool ifCheckSerialCount = false, bool ifCheckKSQty = false, bool isProductGrid = false) {
            var results = new List<ValidationResult>();

            // When serial numbers are not allowed at the application level, every row passes.
            var IfUseSerial = ApplicationSetting.CheckCanSerial();

            var name = "物料";
            // The message label changes from material to finished product only on product grids of
            // the three product bill types.
            if (isProductGrid && (billtype == BillType.ProductOutOrder || billtype == BillType.ProductIn || billtype == BillType.ProductOut)) {
                name = "产成品";
            }

            if (IfUseSerial) {
                // Serial numbers arrive as one string separated by 'я'. Trimming both ends first
                // stops stray separators from adding empty entries to the count.
                serial = serial.TrimEnd('я');
                serial = serial.TrimStart('я');
                var serials = serial.Split('я');
                //■检查当前物料是否采用序列号管理
                var serialCount = false;
                //■获取当前单据当前物料信息
                var sqlwhere = @"SELECT TOP 1 IfSerial,SerialCount FROM Bas_PType WHERE PID=@PID AND deleted=0";
                var pObj = db.QueryFirstOrDefault(sqlwhere, new { pid }, null);
                //■获取序列号长度
                Int32 serialCountSet = 0;
                // If the product is missing or deleted, serialCount stays false, and the row is
                // checked under the not-serial-managed branch.
                if (pObj != null) {
                    serialCount = pObj.IfSerial;
                    serialCountSet = pObj.SerialCount;
                }


                #region 序列号信息验证
                if (serialCount) {
                    // The presence and count checks apply on approval, and on drafts only when
                    // DraftSaveNeedSerial is set. The quantity's sign is ignored, so qty -3 with
                    // "AяBяC" passes.
                    if (!draft || (draft && UserConfigSetting.DraftSaveNeedSerial)) {
                        //■当前物料在账套中设置为序列号管理，必须选择序列号
                        if (string.IsNullOrEmpty(serial)) {
                            return results.AddError(
                                string.Format("单据第 [ {0} ] 行的{1}【{2}】采用了序列号强制管理，请您输入序列号！",
                                rowIndex,
                                name,
                                fullname)
                                , rowIndex, "serialsel");
                        }

                        //■表体数量 与 序列号数量 是否与录入数量信息符合
                        if (Math.Abs(qty) != Convert.ToDecimal(serials.Length)) {
                            // Reached when the absolute quantity differs from the number of split
                            // serials. For example, qty 2 with three serials fails.
                            return results.AddError(
                                string.Format("单据第 [ {0} ] 行的{1}数量与序列号数量不一致 ，请确认后重试！",
                                rowIndex,
                                name)
                                , rowIndex, "qty");
                        }
                        if (Math.Abs(qty) != Convert.ToDecimal(serials.Length)) {
                            return results.AddError(
                                  string.Format("单据第 [ {0} ] 行的{1}数量与序列号数量不一致 ，请确认后重试！",
                                  rowIndex,
                                 name)
                                 , rowIndex, "qty");
                        }
                    }


                    // The length check runs even for drafts. It needs a configured length and a
                    // non-empty serial string.
                    if (ifCheckSerialCount && !string.IsNullOrEmpty(serial) && serialCountSet != 0) {
                        //解析字符串并且检测录入的序列号是否符合设定
                        if (Convert.ToDecimal((serial.Length + 1.0) / (serialCountSet + 1)) != Convert.ToDecimal(serials.Length)) {
                            return results.AddError(string.Format(
                                "单据第 [ {0} ] 行{1}存在序列号长度与设置长度 {2} 不符的情况，请确认后重试！",
                                rowIndex,
                                name,
                                serialCountSet)
                                , rowIndex, "serialsel");
                        }
                    }
                }
                else {
                    // For products without serial management, mngSerial forbids entering any
                    // serial number at all.
                    if (UserConfigSetting.mngSerial) {
                        if (!string.IsNullOrEmpty(serial)) {
                            return results.AddError(
                                string.Format("单据第 [ {0} ] 行的{1}没有采用序列号强制管理，不能录入序列号，请确认后重试！",
                                rowIndex,
                                name)
                                , rowIndex, "serialsel");
                        }
                    }
                    else {
                        // Without mngSerial, serials are allowed only on the base unit.
                        if (!isBaseUid && !string.IsNullOrEmpty(serial)) {
                            //■ 验证序列号必须保存是小基本单位，不能保存是大计量单位 
                            return results.AddError(
                            string.Format("单据第 [ {0} ] 行的{1}已录入了序列号，必须使用小计量单位，不能换算为大计量单位！",
                            rowIndex,
                            name)
                            , rowIndex, "serialsel");
                        }

                        // With ifCheckKSQty, the signed quantity must be at least the serial
                        // count. Product grids report against qty, and other grids report against
                        // mqty.
                        if (!string.IsNullOrEmpty(serial) & ifCheckKSQty && qty < Convert.ToDecimal(serials.Length)) {
                            return results.AddError(string.Format(
                               "单据第 [ {0} ] 行的{1}数量小于序列号数量，请确认后重试！",
                               rowIndex,
                               name)
                                , rowIndex, isProductGrid ? "qty" : "mqty");
                        }
                    }
                }
                #endregion
            }
            // Every path that does not return an error ends here with null, meaning the row
            // passed.
            return null;
        }
        #endregion
    }
}
