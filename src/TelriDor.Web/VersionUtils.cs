/*
 * Keeps one VersionInfoModel in a static field. The Config getter builds it on first access, and
 * ClearVersionInfo sets it back to null so the next access rebuilds it. GetBtypeFullName is
 * separate: it opens its own database context and reads one fullname from bas_btype.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web
{
    public class VersionUtils
    {
        public static VersionInfoModel _versionInfo = null;
 
        public static void ClearVersionInfo()
        {
            _versionInfo = null;
        }

        public static VersionInfoModel Config
        {
            get
            {
                // The model is built only while the field is null; later reads return the same
                // instance until ClearVersionInfo runs.
                if (_versionInfo == null)
                {
                    _versionInfo = new VersionInfoModel();
                    _versionInfo.CruText = string.Format("| {0}", ServiceUtils.GetSolutionName());
                    // GetS3Version runs after the line above and sets CruText to its own value, so
                    // the cached text is the one GetS3Version writes.
                    GetS3Version(ref _versionInfo);
                }

                return _versionInfo;
            }
        }

        public static string GetBtypeFullName()
        {
            using (var conn = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create(string.Empty))
            {
                var p = new SqlDbParameters();
                // Looks up the single row whose typeId equals the fixed value "00000".
                p.Add("@typeid", "00000");
                var cmdText = "SELECT fullname FROM bas_btype WHERE typeId = @typeid";
                var r = conn.SelectFirstRow(cmdText, p);
                return (string)r["fullname"];
            }
        }

        public static void GetS3Version(ref VersionInfoModel ver)
        {
            ver.CruText = "| ";
        }
    }
}
