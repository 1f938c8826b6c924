/*
 * Tenant-level provider that caches the tenant's month-processing rows whose monthno is '本期'. Each
 * row is joined to its accounting period and to an optional ConfigNO 4 user config value. The
 * result is a HashObject keyed by sid, where each entry holds a HashObject built from its row. Its
 * client cache key is StypeMonthProc.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;

namespace TelriDor.Web.Caches.MonthProc
{
	public class StypeMonthProcConfig :  TenantSettingProvider
	{
		public StypeMonthProcConfig(IIocManager ioc,ICacheManager _cacheManager,ICachesConfiguration _config) : base(CacheConfigSettings.StypeMonthProcProvider_Name, ioc,_cacheManager,_config)
		{

		}



        public override string ClientCacheKey()
        {
            return ClientCacheKeyItems.StypeMonthProc.ToString();
        }

        public override object GetDataBase(ICachesConfiguration config)
        {
            // startdate uses the ConfigNO 4 value when one exists for the sid, otherwise
            // dbo.F_Get_Date applied to the period's FBegin.
            var cmdText = @"SELECT  pc.[sid]
		                                    ,ap.fbegin
		                                    ,ap.fend
		                                    ,ap.fperiod
		                                    ,ap.fyear,
		                                    ISNULL(bt.value,dbo.F_Get_Date(ap.FBegin,0))  as startdate
                                    FROM Sys_MonthProc pc INNER JOIN ac_period ap ON pc.period = ap.id
                                         LEFT JOIN (SELECT value,[sid] FROM  sys_stype_userconfig  where ConfigNO=4) bt ON pc.[sid]=bt.[sid]
                                    WHERE monthno = '本期' ";
            // A blank DB name returns null before any query runs, so no data is produced.
            if (config.GetDBName().IsNullOrWhiteSpace())
            {
                return null;
            }
            IHashObjectList list =new HashObjectList() ;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create(config.GetDBName()))
            {
                var st = db.Select(cmdText);
                // A null result is treated as empty, so the method then returns an empty
                // HashObject rather than null.
                if(st == null)
                {
                    st = new HashObjectList();
                }
                list = st;
            }
            var si = new HashObject();
            foreach (IHashObject item in list)
            {
                string sid = item.GetValue<string>("sid");
                // If two rows share a sid, the later row replaces the earlier one.
                si[sid] =new HashObject( item);
            }
            return si;
        }
    }
}
