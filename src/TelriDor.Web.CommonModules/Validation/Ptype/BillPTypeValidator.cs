/*
 * Checks product (Bas_PType) rows referenced by bill lines and reports only the first problem
 * found. The row checks run in a fixed order: a product was chosen, it exists, it is not deleted
 * and has no children (Sonnum 0), it is not a combination product, it is not stopped for purchase
 * on purchase-type bills, and, outside drafts, that stock bills name a batch when costing is by
 * specified batch. The ValidationResult-returning checks return null when nothing fails, so
 * callers test for null, not emptiness. Overloads without an IDbContext open and dispose one from
 * the factory.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CommonModules.Validation.Ptype
{
    public class BillPTypeValidator : ValidatorBase, IBillPTypeValidator
    {
        public IDbContextFactory _dbConnectionFactory;

        public BillPTypeValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            return null;
        }

        /// <summary>
        /// Returns the names of items whose costing method is neither AVE nor WeightedAVE. A pid of
        /// zero or less checks every entry in the list, while a positive pid checks only entries
        /// with that Pid.
        /// </summary>
        public IList<string> Manufacture_CheckIsNotWeightedAVEAndAVE(IList<PtypeValidationEntity> list, int pid)
        {
            IList<string> names = new List<string>();
            if (pid <= 0)
            {
                names = list.Where(selector => selector.CostingMethod != (int)CostType.AVE && selector.CostingMethod != (int)CostType.WeightedAVE).Select(selector => selector.FullName).ToList();
            }
            else
            {
                names = list.Where(selector => selector.Pid == pid && (selector.CostingMethod != (int)CostType.AVE && selector.CostingMethod != (int)CostType.WeightedAVE)).Select(selector => selector.FullName).ToList();
            }
            return names ?? new List<string>();
        }

        /// <summary>
        /// Loads the product rows for the given IDs in one query; a null or empty list returns
        /// null.
        /// </summary>
        public List<PtypeValidationEntity> Validate(IDbContext db, List<int> pids)
        {

            if (pids == null || pids.Count <= 0)
            {
                return null;
            }
            string sql = @"SELECT p.PID,p.UserCode,p.FullName,p.Deleted,p.FullName,p.Sonnum,
                                  p.Stopbuy,p.IsCombinationProduct,p.IsService,p.CostingMethod,p.IfSerial,p.SerialCount as serialLength  
                            FROM Bas_PType  p where P.PID IN(SELECT a FROM dbo.f_split(@pid,',')) ";
            var p = new SqlDbParameters();
            // The IDs are joined into one comma string that dbo.f_split turns back into rows.
            p.Add("@pid", string.Join(",", pids));
            return db.Query<PtypeValidationEntity>(sql, p, db.Transaction).ToList();
        }


        /// <summary>
        /// Validates one bill row against its product row. Each check returns a one-entry list at
        /// the first failure, tagged with the row number and field, and null means the row passed.
        /// </summary>
        public virtual List<ValidationResult> Validate(IDbContext db, int billtype,
            bool draft, object id, object costprice, int pidcosting, int order,
            string name, string field,int inoutflag = 0)
        {
            var list = new List<ValidationResult>();

            if (id == null)
            {
                // A null id stops before any query is made.
                return list.AddError(string.Format("单据第{0}行请选择商品！", order), order, field);
            }

            var ptypentity = db.QueryFirstOrDefault<PtypeValidationEntity>(@"SELECT p.PID,p.UserCode,p.FullName,p.Deleted,p.FullName,p.Sonnum,
                                  p.Stopbuy,p.IsCombinationProduct,p.IsService,p.CostingMethod,p.IfSerial,p.SerialCount as serialLength   FROM Bas_PType p WHERE p.Pid=@id", new { id });

            if (ptypentity == null)
            {
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 不存在！", order, name), order, field);
            }

            //客户化过滤删除的商品
            if (ptypentity.Deleted || ptypentity.Sonnum > 0)
            {
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 不是一个有效的商品！", order, name), order, field);
            }
            if (ptypentity.IsCombinationProduct)
            {
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 为组合商品！", order, name), order, field);
            }
            // Stop-buy is enforced only for bill types 301, 34, 204 and 185, or for an exchange
            // bill whose inoutflag is 1.
            if (Array.IndexOf(new[] { 301, 34, 204, 185 }, billtype) != -1 || (billtype == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && inoutflag == 1))
            {
                if (ptypentity.Stopbuy)
                {
                    return list.AddError(string.Format("单据第{0}行商品 [{1}] 已停止采购！", order, name), order, field);
                }
            }

            // Bill types for which a batch must be picked when costing is by specified batch; the
            // packet bill joins them only when inoutflag is 0.
            var sbillTypeList = new[] { (int)BillType.BR_CANCELRETURNFORM, (int)BillType.BR_CANCELINSTORE, (int)BillType.BR_PROMY_INSTORE_M, (int)BillType.BR_PROMY_RETURN_M, (int)BillType.BR_PROMY_INSTORE_R, (int)BillType.BR_PROMY_RETURN_R, (int)BillType.BR_OTHERINSTORE, (int)BillType.BR_OTHERISSUE, (int)BillType.BR_APPROPRIATION, (int)BillType.BR_PAYMENTORDER, (int)BillType.BR_REQUREFORM,21 };

            // Service items skip the batch check; combination items have already returned an error
            // above.
            if (!ptypentity.IsService && !ptypentity.IsCombinationProduct)
            {
                if (Array.IndexOf(sbillTypeList, billtype) != -1 || (billtype == (int)BillType.PACKET_VCHTYPE && inoutflag == 0))
                {
                    if (!draft)
                    {
                        //批号强制指定
                        if (UserConfigSetting.Costing == (int)CostType.Specified || (UserConfigSetting.Costing == (int)CostType.预设 && pidcosting == (int)CostType.Specified))
                        {
                            var description = "";

                            description = "“生产日期”或“效期至”或“批号”";

                            // The error is attached to the first enabled batch column, checked in
                            // the order goods number, produce date, valid date, and otherwise to
                            // an empty field name.
                            var batchField = UserConfigSetting.IfUseGoodsNumber ? "goodsnumber" : UserConfigSetting.IfUseProduceDate ? "producedate" : UserConfigSetting.IfUseValidDate ? "validdate" : "";
                            // A cost price of -1 is read as no batch chosen. When costprice is not
                            // null it must be a boxed decimal, because an unboxing cast accepts no
                            // other type.
                            if (costprice != null && (decimal)costprice == -1m)
                            {
                                return list.AddError(string.Format("单据第[{0}]行商品[{1}]，没有指定批次，请双击{2}输入框进行选择！", order, name, description), order, batchField);
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Validates all bill rows with one query, running the same checks in the same order as the
        /// single-row overload. For each check the reported row is found by taking the first
        /// failing product from the query result and then the first bill row with that PID, so two
        /// bad rows report whichever product the query returned first.
        /// </summary>
        public virtual List<ValidationResult> Validate(IDbContext db, int billtype,
           List<ListPtypeValidationEntity> entities, bool draft, int inoutflag = 0)
        {

            var list = new List<ValidationResult>();
            // Any row with a PID of zero or less fails at once, reported on the first such row.
            if (entities.Any(a => a.PID <= 0))
            {
                var item = entities.FirstOrDefault(a => a.PID <= 0);
                return list.AddError(string.Format("单据第{0}行请选择商品！", item.Order), item.Order, item.Field);
            }

            // Duplicate PIDs are removed before joining, so rows 1 and 3 both holding PID 7 send 7
            // once.
            var ptypEntities = db.Query<PtypeValidationEntity>(@"SELECT p.PID,p.UserCode,p.FullName,p.Deleted,p.FullName,p.Sonnum,
                                  p.Stopbuy,p.IsCombinationProduct,p.IsService,p.CostingMethod,p.IfSerial,p.SerialCount as serialLength   FROM Bas_PType p WHERE p.Pid in (select a from dbo.f_split(@ids,','))", new
            {
                Ids = string.Join(",", entities.Select(a => a.PID).Distinct())
            });

            if (ptypEntities == null || !ptypEntities.Any())
            {
                return list.AddError(string.Format("单据不存在有效商品！"),"");
            }

            // Except yields the PIDs that have no product row; the first of them picks the row
            // reported as missing.
            if (entities.Select(a => a.PID).Except(ptypEntities.Select(a => a.Pid)).Any())
            {
                var item = entities.FirstOrDefault(a => a.PID == entities.Select(b => b.PID).Except(ptypEntities.Select(b => b.Pid)).FirstOrDefault());
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 不存在！", item.Order, item.Name), item.Order, item.Field);
            }

            // Deleted products and products with children (Sonnum above 0) both count as invalid.
            if (ptypEntities.Any(entity => entity.Deleted || entity.Sonnum > 0))
            {
                var item = entities.FirstOrDefault(a => a.PID == ptypEntities.FirstOrDefault(entity => entity.Deleted || entity.Sonnum > 0).Pid);
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 不是一个有效的商品！", item.Order, item.Name), item.Order, item.Field);
            }
            if (ptypEntities.Any(entity => entity.IsCombinationProduct))
            {
                var item = entities.FirstOrDefault(a => a.PID == ptypEntities.FirstOrDefault(entity => entity.IsCombinationProduct).Pid);
                return list.AddError(string.Format("单据第{0}行商品 [{1}] 为组合商品！", item.Order, item.Name), item.Order, item.Field);
            }

            if (Array.IndexOf(new[] { 301, 34, 204, 185 }, billtype) != -1 || (billtype == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && inoutflag == 1))
            {
                if (ptypEntities.Any(entity => entity.Stopbuy))
                {
                    var item = entities.FirstOrDefault(a => a.PID == ptypEntities.FirstOrDefault(entity => entity.Stopbuy).Pid);
                    return list.AddError(string.Format("单据第{0}行商品 [{1}] 已停止采购！", item.Order, item.Name), item.Order, item.Field);
                }
            }

            var sbillTypeList = new[] { (int)BillType.BR_CANCELRETURNFORM, (int)BillType.BR_CANCELINSTORE, (int)BillType.BR_PROMY_INSTORE_M, (int)BillType.BR_PROMY_RETURN_M, (int)BillType.BR_PROMY_INSTORE_R, (int)BillType.BR_PROMY_RETURN_R, (int)BillType.BR_OTHERINSTORE, (int)BillType.BR_OTHERISSUE, (int)BillType.BR_APPROPRIATION, (int)BillType.BR_PAYMENTORDER, (int)BillType.BR_REQUREFORM,21 };

            // This gate passes if at least one product is a plain stock item; the per-row test
            // below repeats that filter for each row.
            if (ptypEntities.Any(entity => !entity.IsService && !entity.IsCombinationProduct))
            {
                if (Array.IndexOf(sbillTypeList, billtype) != -1 || (billtype == (int)BillType.PACKET_VCHTYPE && inoutflag == 0))
                {
                    //批号强制指定
                    if (!draft && entities.Any(a => ptypEntities.Where(entityfilter => !entityfilter.IsService && !entityfilter.IsCombinationProduct).Select(b => (long)b.Pid).Contains(a.PID) && (UserConfigSetting.Costing == (int)CostType.Specified || (UserConfigSetting.Costing == (int)CostType.预设 && a.PidCosting == (int)CostType.Specified)) && a.CostPrice != null && (decimal)a.CostPrice == -1m))
                    {
                        var description = "";

                        description = "“生产日期”或“效期至”或“批号”";

                        var field = UserConfigSetting.IfUseGoodsNumber ? "goodsnumber" : UserConfigSetting.IfUseProduceDate ? "producedate" : UserConfigSetting.IfUseValidDate ? "validdate" : "";
                        // The same predicate is run again to find the first failing row for the
                        // message.
                        var entity = entities.FirstOrDefault(a => ptypEntities.Where(entityfilter => !entityfilter.IsService && !entityfilter.IsCombinationProduct).Select(b => (long)b.Pid).Contains(a.PID) && (UserConfigSetting.Costing == (int)CostType.Specified || (UserConfigSetting.Costing == (int)CostType.预设 && a.PidCosting == (int)CostType.Specified)) && a.CostPrice != null && (decimal)a.CostPrice == -1m);
                        return list.AddError(string.Format("单据第[{0}]行商品[{1}]，没有指定批次，请双击{2}输入框进行选择！", entity.Order, entity.Name, description), entity.Order, field);
                    }
                }
            }
            return null;
        }

        public virtual List<ValidationResult> Validate(int billtype,
            bool draft, object id, object costprice, int pidcosting, int order,
            string name, string field, int inoutflag = 0)
        {
            var list = new List<ValidationResult>();

            if (id == null)
            {
                return list.AddError(string.Format("单据第{0}行请选择商品！", order), order, field);
            }
            // The context opened here is disposed when the single-row check returns, whether it
            // passes or fails.
            using (IDbContext db = _dbConnectionFactory.Create())
            {
                return Validate(db, billtype, draft, id, costprice, pidcosting, order,
            name, field, inoutflag);
            }
        }

        /// <summary>
        /// Checks a product picked in a single field, where classify is the label shown in the
        /// message. An order below zero drops the row prefix, so order 3 gives 单据第3行 and order -1
        /// gives none.
        /// </summary>
        public List<ValidationResult> Validate(object id, int order, string name, string field, string classify, bool isexcludeservice = false)
        {
            var prefix = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            var list = new List<ValidationResult>();

            // The id must convert to a positive integer; zero or less counts as nothing chosen.
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                return list.AddError(string.Format("{0}请选择[ {1} ]！", prefix, classify), order, field);
            }
            using (IDbContext db = _dbConnectionFactory.Create())
            {
                // The filter on sonnum and deleted means a null result covers a missing, deleted
                // or parent product alike.
                var entity = db.QueryFirstOrDefault<PtypeValidationEntity>(@"SELECT PID,UserCode,FullName,IsService FROM dbo.Bas_PType WHERE PID=@id AND sonnum=0 AND deleted=0", new { id });
                if (entity == null)
                {
                    return list.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的商品！", prefix, classify, name), order, field);
                }

                // Service items are rejected only when isexcludeservice is set.
                if (isexcludeservice && entity.IsService)
                {
                    return list.AddError(string.Format("{0}{1} [ {2} ] 是服务商品！", prefix, classify, name), order, field);
                }
            }
            return null;
        }

        /// <summary>
        /// Same check on the caller's context and transaction, without the service-item option.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext db, object id, int order, string name, string field, string classify)
        {
            var prefix = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            var list = new List<ValidationResult>();

            if (id == null || Convert.ToInt32(id) <= 0)
            {
                return list.AddError(string.Format("{0}请选择[ {1} ]！", prefix, classify), order, field);
            }

            var entity = db.QueryFirstOrDefault<PtypeValidationEntity>(@"SELECT PID,UserCode,FullName FROM dbo.Bas_PType WHERE PID=@id AND sonnum=0 AND deleted=0", new { id }, db.Transaction);
            if (entity == null)
            {
                return list.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的商品！", prefix, classify, name), order, field);
            }
            return null;
        }
    }
}
