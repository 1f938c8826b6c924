/*
 * Shows the log of bill serial-seed changes: the controller puts default filter values, a column
 * mask and a data provider into the page context, and the nested provider builds one SQL query
 * from the filters and returns the rows as a DataTable. The page parameter type carries five text
 * filters. SetQueryParams copies them, trimmed, into queryParams, which Query then reads. A blank
 * filter adds no condition, so an empty parameter set lists every log row in createtime order.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common;
using System;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.BillCodeSeed
{
    public class BillCodeSeedLog : ReportBaseController<BillCodeSeedLogPageParam>
    {
        #region 构造函数
        public BillCodeSeedLog()
        {

        }
        #endregion
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_BILL_SEED_LOG",
                PageTitle = "种子数修改日志"
            };
        }
        public override void Initialize()
        {
            base.Initialize();

            // Defaults the date range to run from the first day of the month up to today, as
            // supplied by the user configuration.
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = UserConfigSetting.NowDate;
            Context["SeedDataLogSource"] = new BillCodeSeedLogDataProvider(this.pageParams);
            // Blank when the user may see employee names, otherwise four asterisks that the page
            // can show in their place.
            Context["EtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";

        }

        [Serializable]
        public class BillCodeSeedLogDataProvider : MemoryDataProviderBase<BillCodeSeedLogPageParam>
        {
            #region construt
            public BillCodeSeedLogDataProvider(BillCodeSeedLogPageParam argument) :
                base(ConnectionUtils.GetSessionConnectionString, argument)
            {

            }

            #endregion

            #region  Query
            protected override DataTable Query()
            {
                var pams = new SqlDbParameters();
                var sqlwhere = new StringBuilder();
                // The inner select builds one readable text per log row. A ModifyType of 0 gives
                // the single-edit label and any other value gives the batch label. Each optional
                // left-joined name (partner unit, warehouse, staff, department, workshop, maker)
                // is appended only when it is non-blank, so a row with no warehouse simply lacks
                // that segment. The inner joins on operator and bill type drop log rows whose
                // operator or bill type has no match.
                sqlwhere.Append(@" select * from (SELECT a.createtime,op.FullName as efullname,a.ip,
                                 case when a.ModifyType =0 then '单独修改' else '批量修改' end ModifyType,
                                 '单据类型：' +sb.BillName
                                 +';单据流水号日期：'+a.flowdate
                                 + case when ISNULL(bb.FullName,'')='' then '' else ';往来单位：'+bb.FullName end
                                 + case when ISNULL(bs.FullName,'')='' then '' else ';仓库：'+bs.FullName end
                                 + case when ISNULL(be.FullName,'')='' then '' else ';职员：'+be.FullName end
                                 + case when ISNULL(bd.FullName,'')='' then '' else ';部门：'+bd.FullName end
                                 + case when ISNULL(bw.FullName,'')='' then '' else ';车间：'+bw.FullName end
                                 + case when ISNULL(maker.FullName,'')='' then '' else ';制单人：'+maker.FullName end
                                 +';将流水号由'+ convert(nvarchar(100),a.originalseed) + '修改成' + convert(nvarchar(100),a.newseed)+';'
                                 as content 
                                 from BillCode_Seed_Log a inner join 
                                 Bas_Employee op on a.operatorid = op.EID
                                 inner join Sys_BillName sb on a.billtype = sb.BillType
                                 left join Bas_BType bb on a.dealbid = bb.BID
                                 left join Bas_Stock bs on a.kid = bs.KID
                                 left join Bas_Employee be on a.eid = be.EID
                                 left join Bas_Department bd on a.did = bd.DID
                                 left join Bas_Workshop bw on a.wid = bw.WID
                                 left join Bas_Employee maker on a.maker = maker.EID
                                 where  1=1 
                                  ");
                //筛选条件
                if (!string.IsNullOrEmpty(queryParams.StartDate.AsEmptyIfNull().Trim()))
                {
                    pams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull().Trim());
                    // The date part of createtime is rendered as yyyy-mm-dd text and compared as
                    // text, so StartDate and EndDate must use the same form. Because only the day
                    // part is compared, a time late on the end day still passes the end bound.
                    sqlwhere.Append(" and CONVERT(VARCHAR(10), a.createtime, 120) >= @StartDate ");
                }
                //截止日期
                if (!String.IsNullOrEmpty(queryParams.EndDate.AsEmptyIfNull().Trim()))
                {
                    pams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull().Trim());
                    sqlwhere.Append(" and CONVERT(VARCHAR(10), a.createtime, 120) <= @EndDate ");
                }
                //IP
                if (!String.IsNullOrEmpty(queryParams.Ip.AsEmptyIfNull().Trim()))
                {
                    pams.Add("@Ip", queryParams.Ip.AsEmptyIfNull().Trim());
                    // Partial match: the value is wrapped in % wildcards inside SQL while staying
                    // a bound parameter.
                    sqlwhere.Append(" and a.Ip like N'%'+@Ip+'%' ");
                }

                //最外层筛选条件
                sqlwhere.Append(" )log where 1 =1 ");
                //操作员
                if (!string.IsNullOrEmpty(queryParams.OperatorName.AsEmptyIfNull().Trim()))
                {
                    pams.Add("@OperatorName", queryParams.OperatorName.AsEmptyIfNull().Trim());
                    sqlwhere.Append(" and log.efullname like N'%'+@OperatorName+'%' ");
                }
                //操作内容
                if (!string.IsNullOrEmpty(queryParams.Content.AsEmptyIfNull().Trim()))
                {
                    pams.Add("@Content", queryParams.Content.AsEmptyIfNull().Trim());
                    sqlwhere.Append(" and log.Content like N'%'+@Content+'%' ");
                }
                sqlwhere.Append(" order by createtime ");
                  
                // A context is resolved from the IoC container on each call and disposed by the
                // using block once the table has been filled.
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    System.Data.DataTable table = db.QueryDataTable(sqlwhere.ToString(), pams);
                    return table;
                }
            }

            /// <summary>
            /// Copies the five filters from the incoming argument, trimmed, into queryParams, which
            /// is where Query reads them.
            /// </summary>
            public override void SetQueryParams(BillCodeSeedLogPageParam argument)
            {
                   // 登录人
                   queryParams.OperatorName = argument.OperatorName.AsEmptyIfNull().Trim();
                   // IP
                   queryParams.Ip = argument.Ip.AsEmptyIfNull().Trim();
                   // 操作内容关键词
                   queryParams.Content = argument.Content.AsEmptyIfNull().Trim();
                   //操作发生的开始时间
                   queryParams.StartDate = argument.StartDate.AsEmptyIfNull().Trim();
                   //操作发生的截止时间
                   queryParams.EndDate = argument.EndDate.AsEmptyIfNull().Trim();
              
            }
            #endregion

        }
    }



    /// <summary>
    /// Holds the filter values as text. Dates are expected as yyyy-MM-dd because Query compares
    /// them as strings.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class BillCodeSeedLogPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作发生的开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 操作发生的截止时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// ip
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// 操作内容关键词
        /// </summary>
        public string Content { get; set; }

    }
}
