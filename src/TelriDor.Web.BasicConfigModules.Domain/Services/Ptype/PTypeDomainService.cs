/*
 * Handles writes and checks for product records in Bas_PType: adding, updating, deleting, stopping
 * or starting, batch switches, sort order and custom values. Nearly every method opens a fresh
 * database context and wraps it in a PtypeRepository, assigning both to the shared IDbContext
 * property and _ptypeRepository field. Those fields therefore hold whatever the latest call set.
 * Add and update run every repository step inside one transaction, commit, and only then touch the
 * base-info cache; any failure rolls back and rethrows. AddPtype also takes a static lock, so adds
 * in the process run one at a time.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Config.BaseInfoCache;
using System.Web;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System.Text.RegularExpressions;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Ptype
{
    /// <summary>
    /// 商品数据操作实现类
    /// </summary>
    public class PTypeDomainService : TelriDor.Web.BasicConfigModules.Domain.Services.Ptype.IPTypeDomainService, ITransientDependency
    {
        /// <summary>
        /// Static, so every instance in the process shares this one lock. AddPtype holds it for the
        /// whole insert, so concurrent adds run one after another.
        /// </summary>
        private static object MutexObj = new object();
        /// <summary>
        /// Replaced at the start of each method with a repository over that call's context, so it
        /// is only valid during that call.
        /// </summary>
        private IPtypeRepository _ptypeRepository;
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Reassigned by each method's using statement, so it refers to the latest call's context,
        /// which is disposed when that call ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        public PTypeDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Tries up to 11 times to take the lock, each try waiting 3 s and followed by a 200 ms
        /// pause, then runs all inserts in one transaction and returns the new Id. The worst case
        /// before giving up is 11 × 3000 + 11 × 200 = 35,200 ms.
        /// </summary>
        public int AddPtype(TB_Bas_Ptype entity)
        {
            // Records whether TryEnter succeeded, so the finally block exits the monitor only when
            // this call owns it.
            var lockTaken = false;
            try
            {
                var mtCount = 10;
                var tryCount = 0;
                // The assignment sits inside the condition. Once tryCount passes 10, the &&
                // short-circuits and TryEnter is not called again, so tryCount ends at 11.
                while (tryCount <= mtCount && !(lockTaken = System.Threading.Monitor.TryEnter(MutexObj, TimeSpan.FromMilliseconds(3000))))
                {
                    tryCount++;
                    Task.Delay(200).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                // True only after every attempt failed; a successful attempt leaves tryCount at 10
                // or less.
                if (tryCount > mtCount)
                {
                    throw new Exception("获取锁失败，请稍后再试");
                }
                using (IDbContext = this.DbContextFacotry.Create())
                {
                    IDbContext.BeginTransaction();
                    try
                    {
                        _ptypeRepository = new PtypeRepository(IDbContext);
                        // 检查物料名称是否存在
                        _ptypeRepository.CheckUnitExists(entity);
                        // 启用物料编码时校验编码重复
                        if (entity.IfUseEntryCode && !UserConfigSetting.EqualEntryCode && UserConfigSetting.CodeRepeatTip)
                        {
                            // Duplicate entry codes are checked only when the product uses entry
                            // codes, EqualEntryCode is off and CodeRepeatTip is on.
                            _ptypeRepository.CheckEntryCodesRepeated(entity.Id, entity.EntryCodes);
                        }
                        // 校验编码
                        _ptypeRepository.CheckStock(entity);
                        // Insert returns the new key, which is written back to entity.Id so every
                        // later save links its rows to it.
                        entity.Id = _ptypeRepository.Insert(entity);
                        // 自定义信息
                        this._ptypeRepository.InsertCustomValue(entity.CustomData, entity.Id);
                        // 插入物料下的商品数据
                        this._ptypeRepository.SaveUnit(entity.Units, entity.Id, entity);
                        // 保存计量单位
                        this._ptypeRepository.SaveAssistUnit(entity.AssistUnits, entity.Id);
                        // 保存经营方式
                        this._ptypeRepository.SavePresetPrice(entity, true);
                        // 保存计量单位换算率
                        this._ptypeRepository.SaveUnitTranslateRates(entity);
                        // 保存默认仓库
                        this._ptypeRepository.SaveDefaultStock(entity);
                        // 保存物料编码
                        this._ptypeRepository.SaveEntryCodes(entity);
                        //保存物料基本单位信息
                        this._ptypeRepository.SaveBasicUnitData(entity);
                        //保存物料多规格图片
                        this._ptypeRepository.SaveImanges(entity);
                        //保存附件
                        this._ptypeRepository.SaveFiles(entity.BaseGuid, entity.Id);
                        IDbContext.Commit();
                        // The cache is updated only after Commit, so a rolled-back insert never
                        // reaches it.
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", entity.Id.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Undoes every step above; the caller receives a plain Exception carrying
                        // only the original message.
                        IDbContext.Rollback();
                        throw new Exception(ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Without this check, a call that never got the lock would try to exit a monitor
                // it does not own.
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(MutexObj);
                }
            }
            // Reached only on success, when entity.Id holds the key assigned by Insert.
            return entity.Id;
        }


        /// <summary>
        /// Runs the same validation as AddPtype, then updates the row and its related data in one
        /// transaction without taking the static lock. Returns entity.Id unchanged.
        /// </summary>
        public int UpdatePtype(TB_Bas_Ptype entity)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _ptypeRepository = new PtypeRepository(IDbContext);
                    // 检查物料名称是否存在
                    _ptypeRepository.CheckUnitExists(entity);
                    // 启用物料编码时校验编码重复
                    if (entity.IfUseEntryCode && !UserConfigSetting.EqualEntryCode && UserConfigSetting.CodeRepeatTip)
                    {
                        _ptypeRepository.CheckEntryCodesRepeated(entity.Id, entity.EntryCodes);
                    }
                    // 检查商品编码是否已经存在
                    _ptypeRepository.CheckStock(entity);
                    // The main row and its custom values are written before the conversion rates,
                    // base unit, prices, units and codes that follow.
                    _ptypeRepository.Update(entity);
                    _ptypeRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    _ptypeRepository.SaveUnitTranslateRates(entity);// 保存计量单位换算率
                    _ptypeRepository.SaveBasUnitChange(entity);
                    _ptypeRepository.UpdAllTBaseUnit(entity);
                    // 保存经营方式信息
                    this._ptypeRepository.SavePresetPrice(entity, false);
                    //保存商品数据
                    this._ptypeRepository.SaveUnit(entity.Units, entity.Id, entity);
                    // 保存计量单位
                    this._ptypeRepository.SaveAssistUnit(entity.AssistUnits, entity.Id);
                    // 保存默认仓库
                    this._ptypeRepository.SaveDefaultStock(entity);
                    //保存物料编码
                    this._ptypeRepository.SaveEntryCodes(entity);
                    IDbContext.Commit();
                    // Refreshes only this product's cache entry, and only after Commit, so a
                    // failed update leaves the cache untouched.
                    BaseifnoCacheUtils.CacheRefreshAPI(CacheType.bas_ptype, CacheMethod.InformedRefreshOneCacheHandle, entity.Id);
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            return entity.Id;
        }

        /// <summary>
        /// Deletes each entity with its own repository call and begins no transaction here, so
        /// earlier deletes stay even if a later one throws. Returns the number of failures that
        /// were tolerated.
        /// </summary>
        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                int deleteson = 0;
                _ptypeRepository = new PtypeRepository(IDbContext);
                foreach (var entity in entites)
                {
                    try
                    {
                        _ptypeRepository.Delete(entity);
                    }
                    catch (Exception e)
                    {
                        // Only the first list item's IsDeleteson sets the policy. False rethrows
                        // the failure and stops the loop; true counts it and continues. Example:
                        // three items where the second fails and the first has IsDeleteson true
                        // returns 1.
                        var dfirst = entites.FirstOrDefault();
                        if (!(dfirst.IsDeleteson))
                        {
                            throw e;
                        }
                        else
                        {
                            deleteson++;
                        }
                    }
                }
                return deleteson;
            }
        }

        /// <summary>
        /// Returns null on success. On failure it returns a HashObject holding the item's fullname
        /// and the error message instead of throwing.
        /// </summary>
        public HashObject DeleteSingle(DeleteEntity item)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                try
                {
                    _ptypeRepository.Delete(item);
                }
                catch (Exception e)
                {
                    var hash = new HashObject();
                    hash.Add("fullname", item.FullName);
                    hash.Add("error", e.Message);
                    return hash;
                }
                return null;
            }
        }

        /// <summary>
        /// Runs Gp_Bas_PtypeCheck for pid and typeId; the check passes when the procedure does not
        /// throw. Any exception becomes false, with its message placed in mes.
        /// </summary>
        public bool CheckUpdateService(int pid, string typeId, ref string mes)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@pId", pid);
                parameter.Add("@typeId", typeId);
                try
                {
                    IDbContext.Execute("Gp_Bas_PtypeCheck", parameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    return true;
                }
                catch (Exception e)
                {
                    mes = e.Message;
                    return false;
                }

            }

        }

        /// <summary>
        /// Uses its own context resolved from IocInstance rather than the injected factory. Returns
        /// false only when the stock type crossed between the group up to 1 and type 2, and
        /// Gp_PtypeUsed reports 1.
        /// </summary>
        public bool CheckStockTypeToggle(int pid, int oldStockType)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@ptypeid", pid);
                parms.Add("@flag", 0);
                // @result is an output parameter that Gp_PtypeUsed fills in; it is read back after
                // the call.
                parms.Add("@result", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
                db.ExecuteReturnValueProcedure("Gp_PtypeUsed", parms);
                result = parms.Get<int>("@result");
                // Reuses parms to supply @ptypeid. Reads the stock type stored now for the
                // product, which defaults to 0 when no row joins.
                int stocktypeid = db.Query<int>("select t2.type from Bas_PType T1 inner join Bas_ptypestocktype t2 on t1.stocktypeid = t2.id where T1.PID =@ptypeid ", parms).FirstOrDefault();
                //控制物料出库权限调整问题，从普通物料向（固定资产，零件）调整的时候如果已存在出入库单据则不允许调整
                if ((oldStockType <= 1 && stocktypeid == 2 || (oldStockType == 2 && stocktypeid <= 1)) && result == 1)
                {
                    //有单据不允许调整
                    return false;
                }
                // Example: oldStockType 0 with stored type 2 and result 1 returned false above.
                // oldStockType 0 with stored type 1 stays in one group and arrives here.
                return true;
            }
        }

        public DataTable GetStopOrStartBaseIds(string TypeId, int IsStart)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                string tableName = "Bas_PType";
                // The repository receives the table name Bas_PType fixed here, together with the
                // caller's TypeId and IsStart.
                return _ptypeRepository.GetStopOrStartBaseIds(TypeId, IsStart, tableName);
            }
        }

        /// <summary>
        /// Sets stopbuy and stamps reviser and lastupdatetime, then returns the number of rows
        /// changed.
        /// </summary>
        public int StopOrStopBuy(int pid, int isStop, int OperatorEID)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                var sqlparams = new SqlDbParameters();
                sqlparams.Add("@pid", pid);
                sqlparams.Add("@stopbuy", isStop);
                sqlparams.Add("@OperatorEID", OperatorEID);
                // The sonnum=0 filter limits the update to rows without children, so a parent pid
                // yields 0.
                int num = IDbContext.Execute("Update dbo.Bas_PType SET stopbuy = @stopbuy,reviser = @OperatorEID,lastupdatetime =getdate()  WHERE PID= @pid AND sonnum=0", sqlparams);
                return num;
            }
        }

        /// <summary>
        /// Applies StopOrStart to each entity on one context, without a transaction.
        /// </summary>
        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                int deleteson = 0;
                _ptypeRepository = new PtypeRepository(IDbContext);
                foreach (var entity in entites)
                {
                    _ptypeRepository.StopOrStart(entity);
                }
                return deleteson;
            }
        }

        /// <summary>
        /// Sums each repository result: Total adds allcount and Failed adds allcount minus
        /// resultcount. Example: allcount 5 and resultcount 3 add 5 to Total and 2 to Failed.
        /// </summary>
        public BatchHandleResultEntity BatchStartGoodsNumber(List<TB_Bas_Ptype> entites)
        {
            var result = new BatchHandleResultEntity();
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                foreach (var entity in entites)
                {
                    var r = _ptypeRepository.BatchStartGoodsNumber(entity);
                    result.Total += r["allcount"];
                    result.Failed += r["allcount"] - r["resultcount"];
                }
            }

            return result;
        }

        public BatchHandleResultEntity BatchStartEntryCode(List<TB_Bas_Ptype> entites)
        {
            var result = new BatchHandleResultEntity();
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                foreach (var entity in entites)
                {
                    var r = _ptypeRepository.BatchStartEntryCode(entity);
                    result.Total += r["allcount"];
                    result.Failed += r["allcount"] - r["resultcount"];
                }
            }
            // Of the three batch methods, only this one refreshes the product part cache, and it
            // does so after the context is disposed.
            PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            return result;
        }


        /// <summary>
        /// Tallies results the same way as BatchStartGoodsNumber, with no cache refresh afterwards.
        /// </summary>
        public BatchHandleResultEntity BatchStartForceSerial(List<TB_Bas_Ptype> entites)
        {
            var result = new BatchHandleResultEntity();
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                foreach (var entity in entites)
                {
                    var r = _ptypeRepository.BatchStartForceSerial(entity);
                    result.Total += r["allcount"];
                    result.Failed += r["allcount"] - r["resultcount"];
                }
            }

            return result;
        }

        public int SaveOrder(IEnumerable<PTypeOrderEntity> orders)
        {
            var count = 0;
            using (IDbContext = DbContextFacotry.Create())
            {
                foreach (var order in orders)
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("@Pid", order.Id);
                    sqlParams.Add("@ShowOrder", order.ShowOrder);
                    // The first statement gives the sibling that holds the target ShowOrder the
                    // moved row's old value; a sibling shares the ParId but has another PID. The
                    // second statement then sets the new value, so the two swap. Example: A at 3
                    // moved to 5, with B at 5, leaves B at 3 and A at 5.
                    count += IDbContext.Execute(@"update p set p.ShowOrder=pp.ShowOrder from Bas_PType p inner join Bas_PType pp on p.ParId=pp.ParId and p.PID!=pp.PID where pp.PID=@Pid and p.ShowOrder=@ShowOrder
;UPDATE Bas_PType SET ShowOrder=@ShowOrder WHERE PID=@PID", sqlParams);
                }
            }
            // This is the sum of Execute's return value over all orders.
            return count;
        }

        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                // Points the custom-value lookup at Bas_Ptype_UserDefine, keyed by pid.
                var customInputEntity = new CustomInputEntity() { Id = id, Primarykey = "pid", Table = "Bas_Ptype_UserDefine" };
                return _ptypeRepository.GetCustomValueDto(customInputEntity);
            }
        }

        /// <summary>
        /// Runs the batch update and the part-cache refresh synchronously. It then starts a bill
        /// base-unit update on a pool thread that is not awaited, so this method returns before
        /// that update ends.
        /// </summary>
        public void BatchModify(BatchModifyEntity id)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _ptypeRepository = new PtypeRepository(IDbContext);
                _ptypeRepository.BatchModify(id);
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            }
            // The connection string, EID and IP are read on the request thread, because
            // HttpContext.Current, which GetIP relies on, is null on a pool thread.
            var connstr = ConnectionUtils.GetSessionConnectionString;
            var eid = SessionManager.EID;
            var ip = GetIP();
            Task.Run(() =>
            {
                // Opens a new context from the captured connection string, since the request's
                // context was disposed above.
                using (var context = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connstr))
                {
                    // This assignment writes the shared _ptypeRepository field from the pool
                    // thread.
                    _ptypeRepository = new PtypeRepository(context);
                    _ptypeRepository.BatchModifyBillBaseUnit(eid, ip);
                }
            });
        }

        /// <summary>
        /// 获取ip
        /// </summary>
        /// <returns></returns>
        private static string GetIP()
        {
            // Falls back in order from X-Forwarded-For to REMOTE_ADDR to UserHostAddress, and
            // returns an empty string when there is no HTTP context or request.
            if (HttpContext.Current == null) { return string.Empty; }
            var request = HttpContext.Current.Request;
            if (request == null) { return string.Empty; }
            var str = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(str))
            {
                str = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(str))
            {
                str = request.UserHostAddress;
            }
            // Matches only a single dotted IPv4 address whose four parts are each 0 to 255.
            var regex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(str) && Regex.IsMatch(str, regex))
            {
                return str;
            }
            return "127.0.0.1";
        }
    }
}
