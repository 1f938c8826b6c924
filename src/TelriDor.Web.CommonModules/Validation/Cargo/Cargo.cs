/*
 * Checks the cargo space on bill lines against Bas_CargoType, one line at a time or a whole list
 * at once. The single-id overload rejects a missing id, opens its own context and hands off to the
 * context overload. The existence and Deleted checks run only when the user config's MngCargoSpace
 * flag is on. That config is read once in the constructor for the current session and shared by
 * every call on the instance. Every method returns null when the input passes, or the error list
 * built by AddError, stopping at the first problem.
 */
using AutoMapper;
using Galbenia.Dependency;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CommonModules.Validation.Cargo
{
    /// <summary>
    /// 货位验证
    /// </summary>
    public interface IBillCargoValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object id, int order, long stockId, string name, string field, string classify = "货位");
        List<ValidationResult> Validate(IDbContext db, int cargoID, int order, long stockId, string name, string field, string classify = "货位");
        List<ValidationResult> Validate(IDbContext db,List<ListCargoValidationEntity> entities);
    }

    public class BillCargoValidator : IBillCargoValidator, ITransientDependency
    {
        private IDbContextFactory _dbConnectionFactory;
        private ICacheDefineManager cacheDefine;
        /// <summary>
        /// Cached in the constructor, so changes to the user config after construction are not seen
        /// by this instance.
        /// </summary>
        private UserconfigNameEntity userconfg;
        private ITelriDorSession session;
        public BillCargoValidator(IDbContextFactory dbConnectionFactory, ICacheDefineManager cacheDefine, ITelriDorSession session)
        {
            this.session = session;
            this.cacheDefine = cacheDefine;
            userconfg = cacheDefine.UserConfig(session);
            _dbConnectionFactory = dbConnectionFactory;
        }
        public List<ValidationResult> Validate(object target)
        {
            return null;
        }

        public List<ValidationResult> Validate(object id,int order,long stockId,string name,string field, string classify="货位")
        {
            // A null or non-positive id counts as not filled in, and no database is opened for it.
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                // Builds the row prefix plus the classify label. A negative order leaves out the
                // row text, so order -1 yields just the label, while order 3 puts the row number
                // in front.
                var res = (order < 0 ? string.Empty : string.Format("单据第{0}行", order)) + classify;
                return new List<ValidationResult>().AddError(string.Format("{0}没有填写!",res), order, field);
            }
            // The context created here is disposed when the delegated check returns.
            using (var db = this._dbConnectionFactory.Create())
            {
                return Validate(db, Convert.ToInt32(id),order,stockId,name,field,classify);
            }
        }

        public List<ValidationResult> Validate(IDbContext db, int cargoID, int order, long stockId, string name, string field, string classify = "货位")
        {
            var res = (order < 0 ? string.Empty : string.Format("单据第{0}行", order)) + classify;
            var results = new List<ValidationResult>();
            if (cargoID <= 0)
            {
                return results.AddError(string.Format("{0}没有填写!", res), order, field);
            }
            // With MngCargoSpace off, any positive cargo id passes without a query.
            if (userconfg.MngCargoSpace)
            {
                // Filtering on both CargoId and Kid makes a cargo in another warehouse come back
                // null, giving the same message as a missing row. A row flagged Deleted is still
                // returned, so it reaches the separate disabled check below.
                var ety = db.QueryFirstOrDefault<CargoValidationEntity>(@"SELECT CargoId,UserCode,FullName,Deleted 
                                                                    FROM Bas_CargoType WHERE CargoId=@Id AND Kid=@StockId"
                                            , new { Id = cargoID, StockId = stockId });

                if (ety == null)
                {
                    return results.AddError(string.Format("{0}[{1}]不属于该仓库或已删除!", res,name), order, field);
                }
                if (ety.Deleted)
                {
                    return results.AddError(string.Format("{0}[{1}]已停用!", res, name), order, field);
                }
            }
            return null;
        }

        public List<ValidationResult> Validate(IDbContext db, List<ListCargoValidationEntity> entities)
        {
            var results = new List<ValidationResult>();
            // Any non-positive CargoID fails the whole list, and the first such entry in list
            // order is the one reported.
            if (entities.Any(a => a.CargoID <= 0))
            {
                var item = entities.FirstOrDefault(a => a.CargoID <= 0);
                return results.AddError(string.Format("单据第{0}行货位没有填写!",item.Order), item.Field);
            }
            if (userconfg.MngCargoSpace)
            {
                // The ids and stock ids are sent as comma-joined strings and split in SQL. Both
                // columns are filtered on their own, so rows can come back for combinations that
                // no line has. For example, lines (5,1) and (6,2) can fetch cargo 5 in stock 2.
                var cargoEntities = db.Query<CargoValidationEntity>(@"SELECT CargoId,Kid,UserCode,FullName,Deleted 
                                                                    FROM Bas_CargoType WHERE CargoId in (select a from dbo.f_split(@Ids,',')) AND Kid in (select a from dbo.f_split(@StockIds,','))"
                                                                    , new { Ids = string.Join(",", entities.Select(a => a.CargoID)),StockIds =string.Join(",", entities.Select(a=>a.StockID)) }).ToList();
                // Pairs each line with a row on both CargoId and Kid, so only an exact cargo and
                // warehouse match counts. The first line without one is reported.
                if (entities.Any(a => cargoEntities.FirstOrDefault(b => a.CargoID == b.CargoId && a.StockID == b.Kid) == null))
                {
                    var error = entities.FirstOrDefault(a => cargoEntities.FirstOrDefault(b => a.CargoID == b.CargoId && a.StockID == b.Kid) == null);
                    return results.AddError(string.Format("单据第{0}行货位[{1}]不属于该仓库或已删除!", error.Order, error.Name), error.Order, error.Field);
                }
                // The disabled check runs only after every line has found its pair, and it reports
                // the first line, in list order, whose pair is flagged Deleted.
                if (entities.Any(a => cargoEntities.Any(b => b.Deleted == true && b.CargoId == a.CargoID && b.Kid == a.StockID)))
                {
                    var error = entities.FirstOrDefault(a => cargoEntities.Any(b => b.Deleted == true && b.CargoId == a.CargoID && b.Kid == a.StockID));
                    return results.AddError(string.Format("单据第{0}行货位[{1}]已停用!", error.Order,error.Name), error.Order, error.Field);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Dapper fills these properties by column name. The single-id query does not select Kid, so
    /// Kid stays 0 on that path.
    /// </summary>
    class CargoValidationEntity
    {
        public int CargoId { get; set; }

        public int Kid { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        public bool Deleted { get; set; }
    }

    /// <summary>
    /// One bill line for the batch check. Order goes into the message and Field names the failing
    /// input.
    /// </summary>
    public class ListCargoValidationEntity
    {
        public int CargoID { get; set; }
        public int StockID { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }

        public string Field { get; set; }
    }
}
