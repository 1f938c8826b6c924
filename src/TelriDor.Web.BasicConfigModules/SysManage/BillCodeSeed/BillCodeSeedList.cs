/*
 * Backs a report page that lists bill code seeds and lets users change them. Initialize fills the
 * page Context with default filter dates, the flow-number rule text, the modify permission and a
 * BillCodeSeedDataProvider built from pageParams. That provider's Query builds parameterized SQL
 * from the filters and returns a DataTable. ModifySeed loads one seed row, writes a log row with
 * the old and new seed, and updates the seed in a single transaction. BacthModifySeed passes the
 * id list, operator and IP to a stored procedure. Both web methods log an exception and return
 * false rather than throwing.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillCodeSeed;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;

using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillCodeSeed
{
    public  class BillCodeSeedList : ReportBaseController<BillCodeSeedPageParam>
    {
        /// <summary>
        /// Resolved once in the constructor; the web methods use it only to get the caller's IP,
        /// which is stored with each change.
        /// </summary>
        public IPublicAppService PublicAppService;
        public BillCodeSeedList()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_BILL_SEED",
                PageTitle = "单据种子数"
            };
        }
        public override void Initialize()
        {
            base.Initialize();
            // The default filter range runs from UserConfigSetting.MothFirstDay to NowDate.
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = UserConfigSetting.NowDate;
            Context["SeedDataSource"] = new BillCodeSeedDataProvider(pageParams);//返回一个数据集合。
            Context["flowSet"] = UserConfigSetting.FlowSet;
            // Builds readable rule text from FlowSet: 0 is per day, 1 per month, 2 per whole year;
            // any other value leaves only the prefix text.
            string flowStr = "当前系统配置流水号递增规则：";
            if (UserConfigSetting.FlowSet=="0")
            {
                flowStr += "每日编号递增";
            }
            else if (UserConfigSetting.FlowSet == "1")
            {
                flowStr += "每月编号递增";
            }
            else if (UserConfigSetting.FlowSet == "2")
            {
                flowStr += "全年编号递增";
            }
            Context["flowSetStr"] = flowStr;
            // Exposes the seed-modify permission setting to the page template.
            Context["LimitBillCodeSeedModify"] = LimitSetting.LIMIT_BILL_SEED_MODIFY;//是否有种子数修改权限
        }
       

        [WebMethod]
        public bool BacthModifySeed(string ids)
        {
            // The whole batch is one stored procedure call, which gets the operator EID and IP
            // along with the ids.
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@OperatorID", SessionManager.EID);
                    parameters.Add("@Ip", PublicAppService.GetIP());                   
                    parameters.Add("@Ids", ids);                    
                    conn.Execute("GP_BacthModifySeed", parameters, commandType: CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    Log.Log(LogLevel.Error, e.Message, e);
                    return false;
                }
            }
            // Reached only when the procedure call did not throw.
            return true;
        } 
        [WebMethod]
        public bool ModifySeed(int id,int  seed)
        {
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The log insert and the seed update share this transaction, so a change is never
                // logged without being applied; if either step fails, both are rolled back.
                conn.BeginTransaction();
                try
                {
                    // First throws when no row has this id, which lands in the catch and makes the
                    // method return false.
                    var entity= conn.Queryable<BillCodeSeedEntity>().Where(s =>s._ID == id ).First();
                    BillCode_Seed_LogEntity log = new BillCode_Seed_LogEntity();
                    log.OperatorID = SessionManager.EID;
                    log.BillType = entity.BillType;
                    log.FlowDate = entity.FlowDate;
                    log.CreateTime = DateTime.Now;
                    log.IP = PublicAppService.GetIP();
                    log.SID = SessionManager.SID;
                    log.DealBID = entity.DealBID;
                    log.KID = entity.KID;
                    log.EID = entity.EID;
                    log.DID = entity.DID;
                    log.WID = entity.WID;
                    log.Maker = entity.CEID;
                    // OriginalSeed keeps the value from before the change, so the log row holds
                    // the old and new seed side by side.
                    log.OriginalSeed = entity.Seed;
                    log.NewSeed = seed;
                    log.ModifyType = 0;

                    conn.Insert<BillCode_Seed_LogEntity>(log, conn.Transaction);//写入记录日志
                    entity.Seed = seed;//更新种子数
                    // The entity was read inside the transaction and changed only in Seed, so the
                    // other columns are written back as they were read.
                    conn.Update<BillCodeSeedEntity>(entity, conn.Transaction);
                    conn.Commit();
                }
                catch (Exception e)
                {
                    Log.Log(LogLevel.Error, e.Message, e);
                    conn.Rollback();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Converts a date filter to FlowDate form. Dashes are removed, then FlowType 1 keeps the
        /// first 6 characters and FlowType 2 the first 4. For example, a yyyy-MM-dd string becomes
        /// 8 digits, then 6 (yyyyMM) or 4 (yyyy). Input without a dash is returned as is, with no
        /// trimming to length.
        /// </summary>
        private static string GetDateStr(int FlowType,string DateStr)
        {
            if (DateStr.Contains("-"))
            {
                DateStr = DateStr.Replace("-", "");
                if (FlowType == 1)
                {
                    if (DateStr.Length >= 6)
                        DateStr = DateStr.Substring(0, 6);
                }
                else if (FlowType == 2)
                {
                    if (DateStr.Length >= 4)
                        DateStr = DateStr.Substring(0, 4);
                }
            }
            return DateStr;
        }

        [Serializable]
        public class BillCodeSeedDataProvider : MemoryDataProviderBase<BillCodeSeedPageParam>
        {
            /// <summary>
            /// The base class gets the session connection string, but Query opens its own context
            /// through the factory.
            /// </summary>
            public BillCodeSeedDataProvider(BillCodeSeedPageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument)
            {
            }

            ///<summary>
            ///子类实现此方法，用于取得数据的实际SQL语句等
            ///</summary>
            protected override DataTable Query()
            {
                SqlDbParameters prams = new SqlDbParameters();
                StringBuilder sb = new StringBuilder();
                sb.Append(
                    @"select a._id,a.billtype,b.BillName,a.FlowDate,a.Prefix,a.Seed
                                                        , bb.FullName as dealname 
                                                        , bs.fullname as kfullname 
                                                        , be.fullname as efullname 
                                                        , bd.FullName as dfullname 
                                                        , bw.FullName as wfullname 
                                                        , mak.FullName as makername                                                         
                                                        from BillCode_Seed a 
                                                        inner join Sys_BillName b on a.BillType = b.BillType 
                                                        left join Bas_BType bb on a.DealBID = bb.BID 
                                                        left join Bas_Stock bs on a.KID = bs.kid 
                                                        left join Bas_Employee be on a.EID = be.EID 
                                                        left join Bas_Department bd on a.DID = bd.DID 
                                                        left join Bas_Workshop bw on a.WID = bw.WID 
                                                        left join Bas_Employee mak on a.CEID = mak.EID 
                                                        where 1=1 "
                    );
                // A BillTypes value of "-1" means all bill types, so no filter is added. Otherwise
                // the whole list goes in as one parameter and is split in SQL by f_split on
                // commas.
                string bt = queryParams.BillTypes.AsEmptyIfNull().Trim();
                if (!string.IsNullOrEmpty(bt) && queryParams.BillTypes != "-1")
                {
                    prams.Add("@BillTypes", bt);                    
                    sb.Append(" and a.billtype in (select A from f_split(@BillTypes,','))  ");

                }
                // Both date bounds are optional and go through GetDateStr so they match FlowDate's
                // length. Digit strings of equal length compare in the same order as the dates
                // they encode.
                string startDate = queryParams.StartDate.AsEmptyIfNull().Trim() ;
                if (!string.IsNullOrEmpty(startDate))
                {
                    prams.Add("@StartDate", GetDateStr(queryParams.flowtype, startDate));
                    sb.Append(" and FlowDate >= @StartDate ");
                }
                string endDate = queryParams.EndDate.AsEmptyIfNull().Trim();
                if (!string.IsNullOrEmpty(endDate))
                {
                    prams.Add("@EndDate", GetDateStr(queryParams.flowtype, endDate));
                    sb.Append(" and FlowDate <= @EndDate ");
                }
                
                //处理筛选条件
                int flowlen = 8;
                // Sets the required FlowDate length: 8 by default, 6 for flowtype 1, 4 for
                // flowtype 2. Only seeds of the chosen granularity are returned.
                if (queryParams.flowtype==1)
                {
                    flowlen = 6;
                }else if(queryParams.flowtype == 2)
                {
                    flowlen = 4;
                }
                prams.Add("@FlowDateLen", flowlen);
                sb.Append(" and len(FlowDate) = @FlowDateLen ");
               
                // Rows are grouped by bill type, with the highest seed first in each group.
                sb.Append(" order by a.billtype,a.seed desc");

                // The context is disposed once the DataTable is returned; the table is detached
                // and stays usable.
                using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    DataTable query = conn.QueryDataTable(sb.ToString(), prams);                   
                    return query;
                }
            }
            /// <summary>
            /// Normalizes the fields already held in queryParams: AsEmptyIfNull is applied and
            /// whitespace is trimmed, so Query's emptiness checks see clean values.
            /// </summary>
            public override void SetQueryParams(BillCodeSeedPageParam argument)
            {
                this.queryParams.BillTypes = this.queryParams.BillTypes.AsEmptyIfNull().Trim();
                this.queryParams.StartDate = this.queryParams.StartDate.AsEmptyIfNull().Trim();
                this.queryParams.EndDate = this.queryParams.EndDate.AsEmptyIfNull().Trim();
            }
        }
    }
}
