/*
 * In-memory provider for the edit page. It lists every limit-day setting with its unit's FullName,
 * and Query applies no filter or parameter, so every row comes back.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [Serializable]
    public class IntercourseSettingEditDataProvider : MemoryDataProviderBase<IntercourseSettingEditPageParam>
    {
        public IntercourseSettingEditDataProvider(IntercourseSettingEditPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// A self-map copies the argument's properties onto the existing queryParams object, so the
        /// same instance is kept.
        /// </summary>
        public override void SetQueryParams(IntercourseSettingEditPageParam argument)
        {
            var config = new AutoMapper.MapperConfiguration(cfg =>
            {
                cfg.CreateMap<IntercourseSettingEditPageParam, IntercourseSettingEditPageParam>();
            });
            var map = config.CreateMapper();
            map.Map(argument, queryParams);
        }

        protected override DataTable Query()
        {
            string strSql = string.Empty;
            SqlDbParameters param = new SqlDbParameters();
            strSql = string.Format(
$@"SELECT b.BID,a.FullName as bfullname,b.LimitDay FROM Bas_Btype_LimitDay b INNER JOIN Bas_Btype a ON b.BID = a.BID");
            using (var dbOpr = base.DbContextFactory.Create())
            {
                DataTable dt = dbOpr.QueryDataTable(strSql, param, null, null, CommandType.Text);
                return dt;
            }
           
        }

        /// <summary>
        /// Registers bid, bfullname and limitDay by name with the base summary collection. These
        /// names follow the columns that Query returns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("bid");
            items.Add("bfullname");
            items.Add("limitDay");
        }
    }
}
