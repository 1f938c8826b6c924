/*
 * Loads cached base data through every registered handler, either in the background or at most
 * once per tenant per day. It also resolves a single handler by name for partial loads. A partial
 * refresh reads pending rows from a temp table and deletes them in the same transaction. It then
 * groups their ids by cache type and passes each group to the matching handler. The only state is
 * the map of load times held by this instance. In the full loads, one handler's failure is logged
 * and the other handlers still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Models.BaseInfoCache;
using System.Collections.Concurrent;
using System.Data;
using System.Threading.Tasks;
using Galbenia.Web;


namespace TelriDor.Web.Config.BaseInfoCache
{
    public class BaseInfoCacheFactory : IBaseInfoCacheFactory
    {

        private readonly ILogger Logger;


        /// <summary>
        /// 缓存帮助工厂
        /// </summary>
        public static IBaseInfoCacheFactory Install
        {
            // Falls back to the no-op factory when the container has none, so callers can use the
            // result without a null check.
            get { return App.GetServiceDefault<IBaseInfoCacheFactory>() ?? new NULlBaseInfoCacheFactory(); }
        }


        /// <summary>
        /// 已经缓存字典
        /// </summary>
        protected ConcurrentDictionary<string, DateTime> alreadyCache = new ConcurrentDictionary<string, DateTime>();
        private readonly IIocManager iocManager;

        public BaseInfoCacheFactory(IIocManager ioc, ILogger logger)
        {
            Logger = logger;
            iocManager = ioc;
        }


        /// <summary>
        /// 全量刷新缓存
        /// </summary>
        /// <param name="fullArgs"></param>
        public void FullRefreshCache(BaseInfoCacheConfiguration fullArgs)
        {
            // Runs on the thread pool and returns at once, so callers cannot await it. Handlers
            // are called with existsReRefresh set to true, and the daily load-time map is neither
            // read nor updated here.
            Task.Run(() =>
            {
                try
                {
                    var handlers = iocManager.ResolveAll<IBaseCacheHandler>();
                    if (handlers == null)
                        return;
                    foreach (var handler in handlers)
                    {
                        try
                        {
                            handler.FullLoadToCache(fullArgs, true);
                        }
                        catch (Exception e)
                        {
                            Logger?.Error(e, "缓存全量加载时异步：" + handler.GetType().Name);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger?.Error(e, "缓存全量刷新时异常");
                }

            });
        }


        /// <summary>
        /// 缓存全部基础数据
        /// </summary>
        public void FullLoadTenantBaseInfoCache(BaseInfoCacheConfiguration fullArgs)
        {
            var handlers = iocManager.ResolveAll<IBaseCacheHandler>();
            if (handlers == null)
                return;

            foreach (var handler in handlers)
            {
                try
                {
                    // The key is built from prefix, master database, tenant and handler type, e.g.
                    // "p:db1:42:PtypeBaseCacheHandler". With null args, every part except the type
                    // name is empty.
                    var key = $"{fullArgs?.Prefix}:{fullArgs?.MasterDBName}:{fullArgs?.TenantId}:{handler.GetType().Name}";
                    var flag = false;
                    if (alreadyCache.TryGetValue(key, out var date))
                    {
                        // Only local calendar dates are compared. A load at 23:50 followed by a
                        // call at 00:05 the next day counts as a different date, so the handler
                        // loads again.
                        flag = date.Date == DateTime.Now.Date;
                    }

                    if (alreadyCache.ContainsKey(key) && flag)
                    {
                        continue;
                    }


                    // The time is stored before loading, so a load that throws still counts for
                    // today and is not retried until the date changes.
                    alreadyCache[key] = DateTime.Now;
                    handler.FullLoadToCache(fullArgs);
                }
                catch (Exception e)
                {
                    Logger?.Error(e, "缓存全量加载时异步：" + handler.GetType().Name);
                }
            }
        }


        /// <summary>
        /// 创建缓存的操作方法
        /// </summary>
        /// <param name="cacheType"></param>
        /// <returns></returns>
        public IBaseCacheHandler CreateCacheHandler(string cacheType)
        {
            //1.创建缓存类型,注入方法
            var typeName = BaseInfoCacheCollection.CreateCacheTypeName(cacheType);
            // Returns null rather than the no-op handler when no handler has this name, so callers
            // must check the result.
            if (!iocManager.IsRegistered2<IBaseCacheHandler>(typeName))
            {
                return null;
            }

            return iocManager.Resolve<IBaseCacheHandler>(typeName);
        }




        /// <summary>
        /// 根据基础表数据部分刷新缓存
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="baseInfoCacheTypes"></param>
        public void RefreshPartCacheFromTable(BaseInfoCacheConfiguration arg, params BaseInfoCacheType[] baseInfoCacheTypes)
        {
            Task.Run(() =>
            {
                try
                {
                    //1.根据BaseInfoCacheType 来刷新
                    var values = baseInfoCacheTypes?.Select(pre => ((int)pre).ToString()).ToList() ?? new List<string>();
                    IHashObjectList source = new Galbenia.Web.Script.HashObjectList();
                    using (DbContext client = new DbContext(arg.AccountConnectionString))
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        // Enum values become their integer text joined by commas, e.g. types 1 and
                        // 3 give "1,3", which dbo.f_split splits back into rows.
                        parameters.Add("@basetype", string.Join(",", values));

                        IDbTransaction tran = null;
                        try
                        {
                            var sql = "SELECT basetype,id  FROM  BaseInfoCacheTemp where id>0  ";
                            // With no types given, the BaseType filter is left off, so every row
                            // with an id above zero is taken.
                            if (values.Count > 0)
                            {
                                sql = sql + " and BaseType IN (SELECT * FROM dbo.f_split(@basetype,',')) ";
                            }
                            tran = client.BeginTransaction();
                            source = client.Select(sql, parameters, tran, null, CommandType.Text, true);

                            //配合Select 语句 删除
                            string delIds = string.Join<int>(",", source.Select(lr => lr.GetValue<int>("id")));
                            SqlDbParameters delParameters = new SqlDbParameters();
                            delParameters.Add("@delid", delIds);
                            // Deletes the ids just selected inside the same transaction, so rows
                            // added after the select remain for a later run.
                            client.Execute("DELETE  FROM  BaseInfoCacheTemp  WHERE  id IN (SELECT a FROM dbo.f_split(@delid,','))", delParameters, tran);
                            tran.Commit();
                        }
                        catch (Exception e)
                        {
                            Logger?.Error(e, "RefreshPartCacheFromTable 加载BaseInfoCacheTemp表的缓存数据时出错");
                            // If the delete fails after the select succeeded, source still holds
                            // the selected rows. Step 2 then still refreshes them, while the
                            // rollback leaves them in the table.
                            tran?.Rollback();
                        }
                    }


                    //2. 根据对应的缓存BaseInfoCacheType ,查找并切使用p缓存中
                    var dictionary = source.GroupBy(item =>
                    {
                        // Enum.TryParse accepts both names and numeric text. A row with a null or
                        // unparsable basetype falls under the empty key and is dropped by the
                        // Where.
                        if (item.TryGetValue("basetype", out var basetype) && basetype != null)
                        {
                            if (Enum.TryParse<BaseInfoCacheType>(basetype.ToString(), out var cacheType))
                            {
                                return cacheType.ToString();
                            }
                            return string.Empty;
                        }
                        return string.Empty;
                    }).Where(pre => !string.IsNullOrWhiteSpace(pre.Key)).ToDictionary(pre => pre.Key, elementSelector: elementSelector =>
                    string.Join<int>(",", elementSelector.Select(item =>
                    {
                        // Each group becomes a comma-joined list of distinct ids, e.g. ids 5, 5
                        // and 8 of one type give "5,8".
                        return item.GetValue<int>("id");
                    }).Distinct())) ?? new Dictionary<string, string>();

                    foreach (var keyValuePair in dictionary)
                    {

                        var primaryKeys = keyValuePair.Value?.Split(",");
                        if (primaryKeys == null || primaryKeys.Length == 0)
                        {
                            continue;
                        }
                        // The enum name goes through the same naming rule as registration, so a
                        // type that matches no registered handler gives null and is skipped. A
                        // handler that throws ends the loop for the remaining types, since the
                        // only catch is the outer one.
                        var handler = CreateCacheHandler(keyValuePair.Key);
                        handler?.PartLoadToCache(arg, primaryKeys);
                    }
                }
                catch (Exception e)
                {
                    Logger?.Error(e, "RefreshPartCacheFromTable 缓存部分加载时出现异常");
                }
            });
        }



    }
}
