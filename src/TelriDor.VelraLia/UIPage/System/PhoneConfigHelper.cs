/*
 * Caches the Wlt_Sys_SysData rows with TeamNum B as a map from lower-cased name to value. The map
 * is loaded lazily, on the first access to Settings, from the database context given to the
 * constructor.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.VelraLia.UIPage.System
{
    /// <summary>
    /// 配置管理获取，设置，保存工具类
    /// </summary>
    public class PhoneConfigHelper
    {
        protected IDbContext Db { set; get; }

        private IHashObject _settings;
        public IHashObject Settings
        {
            get
            {
                // Loads once per helper instance, so the context must still be open at the first
                // Settings read.
                if (_settings == null)
                {
                    _settings = new HashObject();
                    LoadGlobalConfig();
                }
                return _settings;
            }
        }

        public PhoneConfigHelper(IDbContext db)
        {
            Db = db;
        }

        private void LoadGlobalConfig()
        {
            string sql = $@"SELECT ValueType,CfgName,FullName,ISNULL(CfgValue,'') CfgValue   
                                                        FROM dbo.Wlt_Sys_SysData 
                                                        WHERE TeamNum='B' AND Deleted='0'
                                                        ORDER BY SortNum ";
            var rows = Db.Select(sql);
            foreach (var row in rows)
            {
                // Keys are lower-cased, so names differing only in case collide and the later row
                // in SortNum order wins. A missing CfgValue arrives as an empty string via ISNULL.
                var key = row.GetValue<String>("cfgname").ToLower();

                _settings[key] = row["cfgvalue"];
            }
        }

    }
}
