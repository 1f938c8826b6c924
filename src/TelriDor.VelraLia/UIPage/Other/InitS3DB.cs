/*
 * Reads two marker values from Sys_SysData and compares them, trimmed and lowercased, against
 * expected constants. It runs InitWLTS3DB.InitS3DBStart on the session database when either value
 * differs or no rows exist.
 */
using TelriDor.Web;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Common;
using TelriDor.VelraLia.IntiDB;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
namespace TelriDor.VelraLia.UIPage.Other
{
    public class InitS3DB
    {
        public void InitS3DBWeb()
        {
            string ApplicationName = string.Empty;
            string GUID = string.Empty;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Row 0 is read as the version marker and row 1 as the script edit marker.
                string SqlQuery = string.Format(@"SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_Version'
                                                  UNION ALL 
                                                  SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_ScriptEditTime';");
                DataTable lo_Table = db.QueryDataTable(SqlQuery);
                if (lo_Table.Rows.Count > 0)
                {
                    ApplicationName = lo_Table.Rows[0][0].ToString().Trim().ToLower();
                    // With only one row, the second marker is empty, which never matches, so
                    // initialization runs.
                    GUID = lo_Table.Rows.Count > 1 ? lo_Table.Rows[1][0].ToString().Trim().ToLower() : string.Empty;
                    if ("v6.5.0.0".ToLower() != ApplicationName || "2022-11-10".ToLower() != GUID)
                    {
                        InitWLTS3DB.InitS3DBStart(ConnectionUtils.GetConnectionString(SessionManager.DataBase));
                        return;
                    }
                }
                else
                {
                    // An empty result also starts initialization.
                    InitWLTS3DB.InitS3DBStart(ConnectionUtils.GetConnectionString(SessionManager.DataBase));
                }
            }
        }
    }
}
