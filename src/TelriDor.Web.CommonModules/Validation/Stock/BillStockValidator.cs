/*
 * Checks the stock IDs picked on a bill. A stock must be chosen, must exist in Bas_Stock with
 * Deleted=0 and Sonnum=0 in the given SID, and must pass a permission lookup. Some methods also
 * require that a detail row uses the header's stock when multi-stock is off for the bill type. The
 * check methods return null when the input passes; otherwise they return a list holding one error
 * built from the row number, classify label, stock name and field. The checks run in a fixed
 * order: selection, existence, bill-type exemption, permission, then configuration. Overloads that
 * take an IDbContext run on the caller's context and transaction; the others create their own
 * context from the injected factory and dispose it.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Validation.Stock
{
    /// <summary>
    /// 仓库验证器
    /// </summary>
    public class BillStockValidator : IBillStockValidator
    {
        /// <summary>
        /// Used only by the overloads that have no caller-supplied context; each such call creates
        /// a context and disposes it in a using block.
        /// </summary>
        IDbContextFactory _dbConnectionFactory = null;

        private ITelriDorSession session;

        public BillStockValidator(IDbContextFactory dbConnectionFactory, ITelriDorSession session)
        {
            this.session = session;
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 执行验证 注意：该方法无效 无需实现
        /// </summary>
        public List<ValidationResult> Validate(object target)
        {
            // Returns null for any target, which callers read as "no errors"; the real checks live
            // in the overloads below.
            return null;
        }

        /// <summary>
        /// 验证指定仓库的合法性
        /// </summary>
        public List<ValidationResult> Validate(object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // This check runs on its own new context and outside any transaction of the caller.
            using (var db = _dbConnectionFactory.Create())
            {
                return Validate(db, kid, sid, order, name, field, classify, billtype);
            }
        }

        /// <summary>
        /// 验证指定仓库的合法性（一致性）
        /// </summary>
        public List<ValidationResult> ValidateConsistent(IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE, int headerkid = 0)
        {
            // Row prefix for messages: order 3 gives "单据第3行", and a negative order gives an empty
            // prefix.
            var orderStr = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            List<ValidationResult> result = new List<ValidationResult>();
            // With BillType.NOT_VCHTYPE no configuration is read and the method always returns null.
            if (billtype != BillType.NOT_VCHTYPE)
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billtype", billtype);
                var reponse = db.SelectFirstRow("SELECT billtype,ischecked FROM Sys_MulStockConfig WHERE BillType=@BillType",
                    parameters);
               
                bool ischeck = true;//是否启用了多仓库管理 false 未启用 true 启用
                // An ischecked of 0 marks multi-stock as disabled for this bill type; that is the
                // only case that enforces the header match.
                if(reponse.GetValue<int>("ischecked") == 0)
                {
                    ischeck= false;
                }
                if(!ischeck)
                {
                    // A headerkid of 0 skips the comparison. For example, headerkid 4 with kid 6
                    // fails, and headerkid 4 with kid 4 passes.
                    if (headerkid != 0 && System.Convert.ToInt32(kid) != headerkid)
                    {
                        return result.AddError(string.Format("未启用多仓库，表体{0}{1} [ {2} ] 仓库跟表头不同！", orderStr, classify, name), order, field);
                    }
                }
                
            }
            // Reached when the bill type is NOT_VCHTYPE, when multi-stock is enabled, or when the
            // stock matches the header.
            return null;
        }

        /// <summary>
        /// Runs the same checks as the context-taking Validate overload, then the
        /// header-consistency check of ValidateConsistent. The early return for the three exempt
        /// bill types skips both the permission check and the consistency check.
        /// </summary>
        public List<ValidationResult> NewValidate(IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE, int headerkid = 0)
        {
            var orderStr = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            List<ValidationResult> result = new List<ValidationResult>();
            // A null, zero or negative kid means nothing was chosen. The null test comes first,
            // and kid must be numeric, since Convert.ToInt32 throws on text that is not a number.
            if (kid == null || System.Convert.ToInt32(kid) <= 0)
            {
                return result.AddError(string.Format("{0}请选择[ {1} ]！", orderStr, classify), order, field);
            }
            if (db.QueryFirstOrDefault<StockValidationEntity>("SELECT Kid,UserCode,FullName FROM Bas_Stock WHERE Kid=@Id AND Deleted=0 AND Sonnum=0 AND SID=@sid", new { Id = kid, sid = sid }) == null)
            {
                return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库！", orderStr, classify, name), order, field);
            }

            // For these three bill types the permission check applies only when
            // UserConfigSetting.MoveInOutKLimit is on; when it is off, the stock is accepted at
            // this point.
            switch (billtype)
            {
                case BillType.TransferOrder:
                case BillType.ProductTransfer:
                case BillType.SaleRequisition:
                    {
                        if (!UserConfigSetting.MoveInOutKLimit)
                        {
                            return null;
                        }
                        break;
                    }
                default: break;
            }

            var parameters = new SqlDbParameters();
            parameters.Add("@KID", kid);
            parameters.Add("@EID", SessionManager.EID);
            parameters.Add("@SID", sid);
            // Runs the stored procedure inside the context's current transaction. Any returned row
            // counts as allowed; no row is reported as invalid or outside the user's scope.
            var details = db.QueryFirstOrDefault("Web_QueryKtypeValid", parameters, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            if (details == null)
            {
                return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库，或者该仓库不在您的管辖范围内！", orderStr, classify, name), order, field);
            }
            if (billtype != BillType.NOT_VCHTYPE)
            {
                var parameters1 = new SqlDbParameters();
                parameters1.Add("@billtype", billtype);
                var reponse = db.SelectFirstRow("SELECT billtype,ischecked FROM Sys_MulStockConfig WHERE BillType=@BillType",
                    parameters1);

                bool ischeck = true;//是否启用了多仓库管理 false 未启用 true 启用
                if (reponse.GetValue<int>("ischecked") == 0)
                {
                    ischeck = false;
                }
                if (!ischeck)
                {
                    if (headerkid != 0 && System.Convert.ToInt32(kid) != headerkid)
                    {
                        return result.AddError(string.Format("未启用多仓库，表体{0}{1} [ {2} ] 仓库跟表头不同！", orderStr, classify, name), order, field);
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// 验证指定仓库的合法性
        /// </summary>
        public List<ValidationResult> Validate(TelriDor.DbConnection.IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE)
        {
            var orderStr = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            List<ValidationResult> result = new List<ValidationResult>();
            // This overload is also the body of the factory-based Validate, so both report the
            // same errors in the same order.
            if (kid == null || System.Convert.ToInt32(kid) <= 0)
            {
                return result.AddError(string.Format("{0}请选择[ {1} ]！", orderStr, classify), order, field);
            }
            if (db.QueryFirstOrDefault<StockValidationEntity>("SELECT Kid,UserCode,FullName FROM Bas_Stock WHERE Kid=@Id AND Deleted=0 AND Sonnum=0 AND SID=@sid", new { Id = kid, sid = sid }) == null)
            {
                return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库！", orderStr, classify, name), order, field);
            }

            switch (billtype)
            {
                case BillType.TransferOrder:
                case BillType.ProductTransfer:
                case BillType.SaleRequisition:
                    {
                        if (!UserConfigSetting.MoveInOutKLimit)
                        {
                            return null;
                        }
                        break;
                    }
                default: break;
            }

            var parameters = new SqlDbParameters();
            parameters.Add("@KID", kid);
            parameters.Add("@EID", SessionManager.EID);
            parameters.Add("@SID", sid);
            // Here @EID comes from SessionManager.EID, as in NewValidate.
            var details = db.QueryFirstOrDefault("Web_QueryKtypeValid", parameters, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            if (details == null)
            {
                return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库，或者该仓库不在您的管辖范围内！", orderStr, classify, name), order, field);
            }

            return null;
        }

        /// <summary>
        /// 验证指定仓库的合法性
        /// </summary>
        public List<ValidationResult> Validate(TelriDor.DbConnection.IDbContext db, List<ListStockValidationEntity> entities, BillType billtype = BillType.NOT_VCHTYPE)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            // A batch stops at the first row without a stock, reported with that entity's own
            // Order and Field.
            if (entities.Any(a => a.KID <= 0))
            {
                var entity = entities.FirstOrDefault(a => a.KID <= 0);
                return result.AddError(string.Format("单据第{0}行请选择[ {1} ]！", entity.Order, entity.Classify), entity.Order, entity.Field);
            }
            // Fetches all stocks in one round trip. KIDs and SIDs are sent as comma-joined strings
            // and split by dbo.f_split. Each is filtered as an independent set, so the result can
            // include KID/SID pairs that never occur on the bill.
            var stockEntities = db.Query<StockValidationEntity>("SELECT Kid,Sid,UserCode,FullName FROM Bas_Stock WHERE Kid in (select a from dbo.f_split(@Id,',')) AND Deleted=0 AND Sonnum=0 AND SID in (select a from dbo.f_split(@sid,','))", new { Id = string.Join(",", entities.Select(a => a.KID)), sid = string.Join(",", entities.Select(a => a.SID)) }, null, true);
            // The pair check happens in memory. With entities (5,1) and (7,2), the query may
            // return stock 5 in SID 2, yet row (5,1) still fails unless stock 5 in SID 1 came
            // back.
            if (entities.Any(a => stockEntities.FirstOrDefault(b => a.KID == b.Kid && a.SID == b.Sid) == null))
            {
                var ty = entities.FirstOrDefault(a => stockEntities.FirstOrDefault(b => a.KID == b.Kid && a.SID == b.Sid) == null);
                return result.AddError(string.Format("单据第{0}行{1} [ {2} ] 不是一个有效的仓库！", ty.Order, ty.Classify, ty.Name), ty.Order, ty.Field);
            }

            switch (billtype)
            {
                case BillType.TransferOrder:
                case BillType.ProductTransfer:
                case BillType.SaleRequisition:
                    {
                        if (!UserConfigSetting.MoveInOutKLimit)
                        {
                            return null;
                        }
                        break;
                    }
                default: break;
            }

            // F_KTypeDetail returns SQL text for the stocks tied to the user's MangerKTypeID. A
            // null or empty result becomes an error with an empty field.
            var sql = db.QuerySingle<string>("SELECT dbo.F_KTypeDetail(@EID,(SELECT MangerKTypeID FROM dbo.Sys_Loginuser WHERE EID = @EID),0,0)", new { EID = SessionManager.EID }, db.Transaction);

            if (string.IsNullOrEmpty(sql))
            {
                return result.AddError(string.Format("仓库权限验证，无法获取验证SQL，请联系系统人员进行处理！"), "");
            }
            // The returned SQL is embedded as a subquery, and the outer query lists each bill KID
            // that has no match in it. For example, kids "5,7" with only 5 in the set returns "7".
            var ssql = string.Format(@"SELECT a FROM f_split(@kids,',') AS A WHERE NOT EXISTS (select * from ({0}) B WHERE B.KID = A.a)", sql);
            var stockLimt = db.Query(ssql, new
            {
                kids = string.Join(",", entities.Select(a => a.KID))
            }, db.Transaction, true);

            if (stockLimt != null && stockLimt.Any())
            {
                // Only the first listed KID is reported. It is mapped back to an entity by
                // comparing KID.ToString() with the split text, and when KIDs repeat, the first
                // such entity is used.
                var ty = entities.FirstOrDefault(a =>
                 a.KID.ToString() == stockLimt.FirstOrDefault().a
                );
                return result.AddError(string.Format("单据第{0}行{1} [ {2} ] 不是一个有效的仓库，或者该仓库不在您的管辖范围内！", ty.Order, ty.Classify, ty.Name), ty.Order, ty.Field);
            }

            return null;
        }

        /// <summary>
        /// 验证指定仓库的合法性（根据用户权限指定仓库）
        /// </summary>
        public List<ValidationResult> ValidateLimit(object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE)
        {
            var orderStr = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            List<ValidationResult> result = new List<ValidationResult>();
            using (var db = _dbConnectionFactory.Create())
            {
                // Unlike the other overloads, this one has no selection check, so kid goes
                // straight into the stock lookup.
                if (db.QueryFirstOrDefault<StockValidationEntity>("SELECT Kid,UserCode,FullName FROM Bas_Stock WHERE Kid=@Id AND Deleted=0 AND Sonnum=0 AND SID=@sid", new { Id = kid, sid = sid }) == null)
                {
                    return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库！", orderStr, classify, name), order, field);
                }

                switch (billtype)
                {
                    case BillType.TransferOrder:
                    case BillType.ProductTransfer:
                    case BillType.SaleRequisition:
                        {
                            if (!UserConfigSetting.MoveInOutKLimit)
                            {
                                return null;
                            }
                            break;
                        }
                    default: break;
                }

                var parameters = new SqlDbParameters();
                parameters.Add("@KID", kid);
                // Here @EID takes the injected session's UserId instead of SessionManager.EID.
                parameters.Add("@EID", session.UserId);
                parameters.Add("@SID", sid);
                var details = db.QueryFirstOrDefault("Web_QueryKtypeValid", parameters, db.Transaction, null, System.Data.CommandType.StoredProcedure);
                if (details == null)
                {
                    return result.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的仓库，或者该仓库不在您的管辖范围内！", orderStr, classify, name), order, field);
                }
            }
            return null;
        }
    }
}
