/*
 * In-memory provider for the limit-day settings list, loaded through the GP_SelBtypeLimitDay
 * stored procedure for the current operator.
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
    public class IntercourseSettingDataProvider : MemoryDataProviderBase<IntercourseSettingPageParam>
    {
        public IntercourseSettingDataProvider(IntercourseSettingPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// A self-map copies every property of the argument onto the existing queryParams instance
        /// instead of replacing the reference, so the object the base class holds sees the new
        /// values. A new mapper configuration is built on every call.
        /// </summary>
        public override void SetQueryParams(IntercourseSettingPageParam argument)
        {
            var config = new AutoMapper.MapperConfiguration(cfg =>
            {
                cfg.CreateMap<IntercourseSettingPageParam, IntercourseSettingPageParam>();
            });
            var map = config.CreateMapper();
            map.Map(argument, queryParams);
        }

        protected override DataTable Query()
        {
            string strSql = string.Empty;
            SqlDbParameters param = new SqlDbParameters();
            // OperatorId was filled from the session user when the parameter object was
            // constructed.
            param.Add("@OperatorId", queryParams.OperatorId);
            using (var dbOpr = base.DbContextFactory.Create())
            {
                DataTable dt = dbOpr.QueryDataTable("GP_SelBtypeLimitDay", param, null, null, CommandType.StoredProcedure);
                return dt;
            }
        }
    }
}
