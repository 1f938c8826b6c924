/*
 * Validates bill and item-archive fields (units, batch numbers, free items, production and
 * validity dates, currency, other in/out business types) as static checks. Some methods pass
 * straight through to BillPublicService.AppServices.CommonAppValidator; the rest read
 * UserConfigSetting flags and query bas_PType, Ac_Currency or the GP_OtherInOutBillOperationCheck
 * procedure themselves. In each method here that does its own checking, a pass returns null and a
 * failure returns a list holding one error built with AddError, so callers must treat null as
 * success. Only the first failing rule in a method is reported, because each AddError result is
 * returned at once.
 */
using TelriDor.Web.BillPublicService.AppServices;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
namespace TelriDor.Web.CoreModules.Application.Common.Validation
{
    /// <summary>
    /// 提供基础数据相关DTO的验证功能。
    /// </summary>
    public class CommonAppValidator
    {
        /// <summary>
        /// 计量单位校验
        /// </summary>
        /// <param name="dbConnect">dbConnect</param>
        /// <param name="pid">商品内码</param>
        /// <param name="uid">计量单位编码</param>
        /// <param name="rowindex">所在单据行号</param>
        /// <param name="name">商品名称</param>
        /// <param name="field">字段名称</param>
        /// <param name="isbaseunit">是否验证是否是基本计量单位</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckUnit(IDbContextFactory dbConnect, int pid, int uid, int rowindex, string name, string field, bool isbaseunit = false)
        {
            // Forwards every argument unchanged, including the isbaseunit default of false.
            return BillPublicService.AppServices.CommonAppValidator.CheckUnit(dbConnect, pid, uid, rowindex, name, field, isbaseunit);
        }
        /// <summary>
        /// 计量单位校验
        /// </summary>
        /// <param name="dbConnect">DbContext</param>
        /// <param name="entities">实体列表</param>
        /// <param name="isbaseunit">是否验证是否是基本计量单位</param>
        /// <returns>返回列表信息</returns>
        public static List<ValidationResult> CheckUnit(IDbContext dbConnect, List<ListUnitValidationEntity> entities, bool isbaseunit = false)
        {
            // Passes a fixed false in the third position, which callers of this overload cannot
            // change, and forwards isbaseunit after it.
            return BillPublicService.AppServices.CommonAppValidator.CheckUnit(dbConnect, entities, false, isbaseunit);
        }
        /// <summary>
        /// 商品批号管理： 不用于出口CheckLotNoMgr
        /// </summary>
        /// <param name="dbConnect">DbContextFactory对象</param>
        /// <param name="draft">是否草稿</param>
        /// <param name="pid">商品内码</param>
        /// <param name="pidcosting">商品成本计算方式</param>
        /// <param name="goodsnumber">批号</param>
        /// <param name="rowindex">单据行号</param>
        /// <param name="name">商品名称</param>
        /// <param name="field">属性名称</param>
        /// <param name="inorout">出入库：true -表示出入库； false - 表示其它出入库</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckGoodsNumber(IDbContextFactory dbConnect, bool draft, int pid, int pidcosting, string goodsnumber, int rowindex, string name, string field, bool inorout = false)
        {
            List<ValidationResult> result = new List<ValidationResult>();

            // The context is created before the IfUseGoodsNumber test, so a connection is opened
            // even when batch numbers are off or pid is not positive.
            using (var db = dbConnect.Create())
            {
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    // Yields a row only when the item exists and has IfUseGoodsNum = 1; null
                    // covers both a missing item and an item without batch management.
                    var ifusegoodsnum = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid = pid });

                    // Since && binds tighter than ||, the costing clause reads Costing 0, 2 or 3,
                    // or (Costing 4 and pidcosting 0, 2 or 3). With Costing 2 it holds for any
                    // pidcosting; with Costing 4 and pidcosting 1 it is false, so a missing batch
                    // number is not reported.
                    if (!draft
                        && (ifusegoodsnum != null)
                        && string.IsNullOrEmpty(goodsnumber)
                        && (UserConfigSetting.Costing == 0
                        || UserConfigSetting.Costing == 3
                        || UserConfigSetting.Costing == 2
                        || UserConfigSetting.Costing == 4
                        && (pidcosting == 0
                        || pidcosting == 3
                        || pidcosting == 2)))
                    {
                        // The ending of the message depends on inorout: true asks the user to type
                        // a batch number, false asks them to double-click the batch field and
                        // choose one.
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 采用批号管理，" + (inorout ? "请输入批号信息！" : "请双击“批号”选择批号信息！"), rowindex, name), rowindex, field);
                    }

                    // Runs only when inorout is true and draft is not checked: an item without
                    // batch management that still carries a batch number fails, under the same
                    // costing grouping as above.
                    if (inorout
                        && (ifusegoodsnum == null)
                        && !string.IsNullOrEmpty(goodsnumber)
                        && (UserConfigSetting.Costing == 0
                        || UserConfigSetting.Costing == 3
                        || UserConfigSetting.Costing == 2
                        || UserConfigSetting.Costing == 4
                        && (pidcosting == 0
                        || pidcosting == 3
                        || pidcosting == 2)))
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 未采用批号管理，请清空批号信息！", rowindex, name), rowindex, field);
                    }

                    // Reached only after both rules above pass. It applies to any non-draft row
                    // with a batch number, whether or not the item uses batch management.
                    if (!draft && !string.IsNullOrEmpty(goodsnumber))
                    {
                        //先进先出算法不允录入生产批号
                        if (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && pidcosting == 1))
                        {
                            return result.AddError(string.Format("单据第{0}商品 [{1}] 属于先进先出成本算法，不允许录入批号！", rowindex, name), rowindex, field);
                        }
                    }
                }
            }
            // Returns null rather than the empty result list when every rule passes.
            return null;
        }

        /// <summary>
        /// 自由项校验
        /// </summary>
        /// <param name="dbConnect">dbConnect</param>
        /// <param name="pid">商品内码</param>
        /// <param name="itemid">自由项内码</param>
        /// <param name="rowindex">当前行号</param>
        /// <param name="name">当前商品的名称</param>
        /// <param name="field">字段名称</param>
        /// <returns>返回校验结果</returns>
        public static List<ValidationResult> CheckFreeItem(IDbContextFactory dbConnect, int pid, int itemid, int rowindex, string name, string field)
        {
            // With free items switched off, returns null without calling the shared validator, so
            // no database work happens.
            if (!UserConfigSetting.IsFreeItem) return null;
            return BillPublicService.AppServices.CommonAppValidator.CheckFreeItem(dbConnect, pid, itemid, rowindex, name, field);
        }

        /// <summary>
        /// 自由项校验
        /// </summary>
        /// <param name="dbConnect">dbContext</param>
        /// <param name="entities">实体列表</param>
        /// <returns>返回校验结果</returns>
        public static List<ValidationResult> CheckFreeItem(IDbContext dbConnect, List<FreeItemValidationEntity> entities)
        {
            // Same switch as the single-item overload, applied to the whole list before
            // delegating.
            if (!UserConfigSetting.IsFreeItem) return null;
            return BillPublicService.AppServices.CommonAppValidator.CheckFreeItem(dbConnect, entities);
        }
        public static List<ValidationResult> CheckFreeItem(IDbContextFactory dbConnect, int pid, int itemid, int rowindex, string name, string field, BillType billtype)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            using (var db = dbConnect.Create())
            {
                // Unlike the overloads above, this one does its own query and only runs when pid
                // is positive.
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    // Reduces to (bill is SALE or SALEBACK and
                    // allowsaleswithoutcheckfreeitemstosave is off) or (bill is BUY and
                    // allowpurchasewithoutcheckfreeitemstosave is off). For example, a SALE bill
                    // with the sales flag on skips both checks, and any other bill type always
                    // skips them.
                    if (!(billtype != BillType.SALE_VCHTYPE && billtype != BillType.SALEBACK_VCHTYPE || UserConfigSetting.allowsaleswithoutcheckfreeitemstosave) || (billtype == BillType.BUY_VCHTYPE && !UserConfigSetting.allowpurchasewithoutcheckfreeitemstosave))
                    {
                        // Despite the variable name, this row exists only when the item has
                        // ItemTypeid > 0, so a non-null value means the item uses free items.
                        var ifusegoodsnum = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid = pid });
                        // An item with free items needs a nonzero itemid; the reverse case below
                        // rejects a positive itemid on an item without them.
                        if ((ifusegoodsnum != null) && (itemid == 0))
                        {
                            return result.AddError(string.Format("单据第{0}商品 [{1}] 属于自由项管理，请填写自由项信息！", rowindex, name), rowindex, field);
                        }

                        if ((ifusegoodsnum == null) && (itemid > 0))
                        {
                            return result.AddError(string.Format("单据第{0}商品 [{1}] 不属于自由项管理，请清空自由项信息！", rowindex, name), rowindex, field);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 余额明细账校验
        /// </summary>
        /// <param name="dbConnect">DbContextFactory对象</param>
        /// <param name="sid">科目内码</param>
        /// <param name="multAtype">余额明细账类别列表</param>
        /// <param name="sfullname">科目全名称</param>
        /// <param name="field">属性名称</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckStypeAccount(IDbContextFactory dbConnect, int sid, List<ATypeDetailEntity> multAtype, string sfullname, string field)
        {
            return null;
        }

        /// <summary>
        /// 商品管理/档案的属性选项中至少需要勾选如下三项中的一项：存货，固定费用，委托代销
        /// </summary>
        /// <param name="validate">要验证的内容</param>
        /// <param name="rowindex">行</param>
        /// <param name="name">验证内容名称</param>
        /// <param name="field">属性名称</param>
        /// <returns>返回验证结果</returns>
        public static List<ValidationResult> CheckPtypeValidate(string validate, int rowindex, string name, string field)
        {
            return BillPublicService.AppServices.CommonAppValidator.CheckPtypeValidate(validate, rowindex, name, field);
        }

        /// <summary>
        /// 商品批号管理
        /// </summary>
        /// <param name="dbContext">DBContext对象</param>
        /// <param name="pid">商品内码</param>
        /// <param name="producedate">生产日期</param>
        /// <param name="goodNum">商品批号</param>
        /// <param name="validate">效期至</param>
        /// <param name="item">商品项目</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckProduceValiGoods(IDbContext dbContext, int pid, string producedate, string goodNum, string validate, int item)
        {
             List<ValidationResult> result = new List<ValidationResult>();
            // Reads the item's batch flag, full name and own costing method in one row; the checks
            // below use this costing method where the other methods take it from the caller.
            var pTypeCosting = dbContext.SelectFirstRow("SELECT IfUseGoodsNum,FullName,CostingMethod FROM dbo.bas_PType WHERE pid = @pid", new { pid = pid });
            bool ifUseGoodsNum = pTypeCosting.GetValue<bool>("ifusegoodsnum");

            int costingmethod = pTypeCosting.GetValue<int>("costingmethod");
            string ptypefullname = pTypeCosting.GetValue<string>("fullname");

            //1:成本算法为先进先出：不允许输入生产日期
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && costingmethod == 1)) && UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(producedate))
            {
                return result.AddError("导入商品的成本算法为先进先出，不能录入生产日期！", 0, "");
            }

            //2:成本算法为先进先出：不允许输入效期至
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && costingmethod == 1)) && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(validate))
            {
                return result.AddError("导入商品的成本算法为先进先出，不能录入效期至！", 0, "");
            }

            //7:批号管理--非先进先出成本计算方法的批次管理商品如果需要录入生产批号，请勾选“采用批号管理”复选框。
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // An empty batch number passes this block, so the not-batch-managed rule is only
                // applied when a number was entered.
                if (!string.IsNullOrEmpty(goodNum))
                {
                    //先进先出算法不允录入生产批号
                    if (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && costingmethod == 1))
                    {
                        // The item argument is used only as the row number in the message; the
                        // error itself is attached to row 0.
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 属于先进先出成本算法，不允许录入批号！", item, ptypefullname), 0, "");
                    }
                    //是否启用批号管理
                    else if (!ifUseGoodsNum)
                    {
                        // This error names the "goodnum" field, while every other error in this
                        // method uses an empty field name.
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 未采用批号管理，不允许录入批号！", item, ptypefullname), 0, "goodnum");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 生产日期校验
        /// </summary>
        /// <param name="ptypecosting">商品成本算法</param>
        /// <param name="producedate">生产日期</param>
        /// <param name="rowindex">当前行</param>
        /// <param name="name">当前商品名称</param>
        /// <param name="field">字段名称</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckProducedateValidate(int ptypecosting, string producedate, int rowindex, string name, string field)
        {
            // Uses the caller-supplied costing method with no database access. For example, with
            // Costing 4, ptypecosting 1, IfUseProduceDate on and a non-empty producedate, the
            // error is raised for rowindex.
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && ptypecosting == 1)) && UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(producedate))
            {
                List<ValidationResult> result = new List<ValidationResult>();
                return result.AddError(string.Format("单据第{0}行商品 [{1}] 录入了生产日期{2}！", rowindex, name, producedate), rowindex, field);
            }
            return null;
        }

        /// <summary>
        /// 效期至校验
        /// </summary>
        /// <param name="ptypecosting">商品成本算法</param>
        /// <param name="validate">效期至</param>
        /// <param name="rowindex">当前行</param>
        /// <param name="name">当前商品名称</param>
        /// <param name="field">字段名称</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckValiddateValidate(int ptypecosting, string validate, int rowindex, string name, string field)
        {
            // Mirror of CheckProducedateValidate for the validity date, gated by IfUseValidDate.
            if ((UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && ptypecosting == 1)) && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(validate))
            {
                List<ValidationResult> result = new List<ValidationResult>();
                return result.AddError(string.Format("单据第{0}行商品 [{1}] 录入了效期至{2}！", rowindex, name, validate), rowindex, field);
            }
            return null;
        }

        /// <summary>
        /// 生产日期校验
        /// </summary>
        /// <param name="entities">列表实体</param>
        /// <param name="dateType">类型： 0 : 生产日期 1: 效期至</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckProducedateAndValiddateValidate(List<ListProducedateAndValiddateValidationEntity> entities, int dateType)
        {
            // dateType 0 checks production dates; any other value, not just 1, checks validity
            // dates.
            if (dateType == 0)
            {
                // Any and FirstOrDefault use the same predicate, so item is non-null once Any is
                // true. Only the first matching entity in list order is reported, with its own
                // Order and Field.
                if (entities.Any(a=> (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && a.PtypeCosting == 1)) && UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(a.Date)))
                {
                    List<ValidationResult> result = new List<ValidationResult>();
                    var item = entities.FirstOrDefault(a => (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && a.PtypeCosting == 1)) && UserConfigSetting.IfUseProduceDate && !string.IsNullOrEmpty(a.Date));
                    return result.AddError(string.Format("单据第{0}行商品 [{1}] 录入了生产日期{2}！", item.Order, item.Name, item.Date), item.Order, item.Field);
                }
            }
            else
            {
                // Each entity's PtypeCosting matters only when the global Costing is 4.
                if (entities.Any(a => (UserConfigSetting.Costing == 1 ||(UserConfigSetting.Costing == 4 &&  a.PtypeCosting == 1)) && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(a.Date)))
                {
                    List<ValidationResult> result = new List<ValidationResult>();
                    var item = entities.FirstOrDefault(a => (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && a.PtypeCosting == 1)) && UserConfigSetting.IfUseValidDate && !string.IsNullOrEmpty(a.Date));
                    return result.AddError(string.Format("单据第{0}行商品 [{1}] 录入了效期至{2}！", item.Order, item.Name, item.Date), item.Order, item.Field);
                }
            }
            return null;
        }

        /// <summary>
        /// 币种校验
        /// </summary>
        /// <param name="dbConnect">dbConnect</param>
        /// <param name="cid">币种内码</param>
        /// <param name="cfullname">币种名称</param>
        /// <param name="rowindex">行号</param>
        /// <param name="field">属性名称</param>
        /// <returns>校验结果</returns>
        public static List<ValidationResult> CheckCurrencyalidate(IDbContextFactory dbConnect, int cid, string cfullname, int rowindex, string field)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            // With foreign currency off, nothing is checked and null is returned even for cid 0.
            if (UserConfigSetting.IsForeignCurrency)
            {
                // A zero cid is rejected before any connection is opened.
                if (cid == 0)
                {
                    return result.AddError("币种不能为空！", rowindex, field);
                }
                using (var db = dbConnect.Create())
                {
                    // A currency counts as valid only if a row with this cid exists and is not
                    // flagged deleted.
                    var currencycode = db.QueryFirstOrDefault("SELECT TOP 1  1 FROM dbo.Ac_Currency WHERE cid=@cid  AND Deleted=0", new { cid = cid });
                    if (currencycode == null)
                    {
                        return result.AddError(string.Format("币种 {0} 不是一个有效的币种！", cfullname), rowindex, field);
                    }
                }
            }
            return null;
        }
        public static List<ValidationResult> CheckOtherType(IDbContextFactory dbConnect, BillType billtype, int sid, int otherinouttype, string field)
        {
            using (var db = dbConnect.Create())
            {

                List<ValidationResult> result = new List<ValidationResult>();
                string difvalidations = string.Empty;
                // The procedure receives the bill type, sid, the current session's EID as operator
                // and the selected business type id.
                var param = new SqlDbParameters();
                param.Add("@billtype", billtype);
                param.Add("@sid", sid);
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@othertypeid", otherinouttype);
                // Runs in the context's current transaction as a stored procedure and returns its
                // rows as a list of hash objects.
                IHashObjectList dblists = db.Select("GP_OtherInOutBillOperationCheck", param, db.Transaction, null, System.Data.CommandType.StoredProcedure);
                // Only the first row is inspected. The check fails when no rows come back, or when
                // that row's "deleted" value is empty, since a missing value defaults to
                // string.Empty.
                if (dblists == null || dblists.Count == 0 || string.IsNullOrEmpty(dblists[0].GetValue<string>("deleted", string.Empty)))
                {
                    // The extra clause about a mismatched branch is added to the message only when
                    // VersionInfo.IsS9Version() returns true.
                    difvalidations = string.Format("业务类别不存在{0}或业务类别中的项目不在权限范围内！",VersionInfo.IsS9Version()?"或与所选分支机构不匹配":string.Empty);
                    // This AddError overload takes no row index, so the error is tied only to the
                    // field name.
                    return result.AddError(difvalidations, field);
                }
                return null;
            }

        }
    }
}
