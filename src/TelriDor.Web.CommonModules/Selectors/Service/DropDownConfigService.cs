/*
 * Keeps one QueryType string per employee and drop-down type in Sys_DropDownConfig, and provides
 * the base class that the drop-down services inherit. GetDropDownInfo reads the saved value for
 * the session's employee. DropDownChange replaces it on a background task. Both methods overwrite
 * the incoming EID with the session's EID before they touch the table, so rows are keyed by
 * DropDownType plus session employee.
 */
using System.Linq;
using System.Threading.Tasks;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 下拉控件Service类
    /// </summary>
    public class ConfigDropDownService : DropDownService
    { 
        [WebMethod(Filter = "")]
        public void hello(DropDownConfig queryType )
        {
        }

    }

    /// <summary>
    /// 下拉控件Service类
    /// </summary>
    public class DropDownService : Galbenia.Web.Ajax.WebService
    {
        /// <summary>
        /// The factory is resolved from the IoC container on every access rather than cached, so
        /// subclasses always get whatever the container currently holds.
        /// </summary>
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }

        /// <summary>
        /// Returns the saved QueryType for this drop-down type, or null when the lookup yields no
        /// row or throws. Errors are logged and swallowed, so callers only ever see null on
        /// failure.
        /// </summary>
        [WebMethod(Filter = "")]
        public string GetDropDownInfo(DropDownConfig queryType)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            try
            {
                using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The session EID replaces anything the client sent, so the lookup is limited
                    // to the logged-in employee.
                    queryType.EID = SessionManager.EID;

                    var dropdown = sqlDb.Queryable<DropDownConfig>().First(it => it.DropDownType == queryType.DropDownType && it.EID == queryType.EID);
                    return dropdown?.QueryType;
                }
            }
            catch (System.Exception ex)
            {
                logger.Error("下拉控件" + queryType.DropDownType + "querytype获取报错：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Saves the choice fire-and-forget: the method returns before the write happens, and a
        /// failure is only logged.
        /// </summary>
        [WebMethod(Filter = "")]
        public void DropDownChange(DropDownConfig queryType)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();

            queryType.EID = SessionManager.EID;

            // The connection string is read on the request thread before Task.Run, because the
            // background task runs outside the request and gets its context from this captured
            // value.
            var connStringSession = ConnectionUtils.GetSessionConnectionString;
            Task.Run(() =>
            {
                try
                {
                    using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connStringSession))
                    {
                        // The existing rows for this type and employee are deleted before the
                        // insert, which keeps at most one row per DropDownType and EID. Calling
                        // this twice leaves only the later value.
                        sqlDb.Deleteable<DropDownConfig>().Where(it => it.DropDownType == queryType.DropDownType && it.EID == queryType.EID).Execute();

                        sqlDb.Insertable<DropDownConfig>(queryType).ExecuteCommand();
                    }

                }
                catch (System.Exception ex)
                {
                    logger.Error("下拉控件" + queryType.DropDownType + "querytype保存报错：" + ex.Message);
                }

            });
        }

        /// <summary>
        /// Defaults to NullLogger, so the error paths above write nothing unless a real logger is
        /// assigned.
        /// </summary>
        public TelriDor.ILogger logger { get; set; } = TelriDor.NullLogger.Instance;


    }

    /// <summary>
    /// 下拉配置表
    /// </summary>
    [TableMapper("Sys_DropDownConfig", "下拉配置表")]
    [System.Serializable]
    public class DropDownConfig : IEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "ID")]
        public long ID { get; set; }

        /// <summary>
        /// 字段名称
        /// </summary>
        [ColumnMapper(ColumnName = "QueryType", ColumnDataType = "INT", ColumnDescription = "字段名称")]
        public string QueryType { get; set; }

        /// <summary>
        /// 下拉控件类型
        /// </summary>
        [ColumnMapper(ColumnName = "DropDownType", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "DropDownType")]
        public string DropDownType { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public int EID { get; set; }

    }

}
