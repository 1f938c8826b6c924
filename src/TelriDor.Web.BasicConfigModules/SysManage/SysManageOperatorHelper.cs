/*
 * Supplies system-management configuration data through three types. A pager data source runs a
 * stored procedure for multi-stock configuration. A helper gathers system, user, digit and
 * price-track settings into one hash keyed by lowercase names. A page-limit action grants menu
 * access with no limit items. The settings hash is filled once, on the first read of Settings,
 * from four tables in a fixed order, so a key found in a later table overwrites the same key from
 * an earlier one. CanModify is decided once, in the constructor.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    [System.Serializable]
    public class MulStockConfigDataSource : DbPagerDataSource
    {
        /// <summary>
        /// Holds the table returned by the last DoQuery call.
        /// </summary>
        DataTable dt;

        /// <summary>
        /// Passed as the procedure's last argument; it defaults to 0 and is replaced by
        /// SetQueryParams.
        /// </summary>
        protected int Flag { get; set; }

        public MulStockConfigDataSource(int flag = 0)
        {
            this.Flag = flag;
        }

        protected override DataTable DoQuery()
        {
            using (var db = CreateDbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, true))
            {
                // Arguments go to the procedure in order: the session EID first, then Flag.
                this.dt = db.ExecuteProcedure("Qp_QueryMulStockConfig", SessionManager.EID, this.Flag);
                return this.dt;
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // The cache is cleared before the empty check, so even a call with no parameters makes
            // the next query run again with the current Flag.
            InvalidateCache();
            if (queryParams == null || queryParams.Count == 0)
                return;

            // Only the "flag" key is read; any other keys in the hash are ignored.
            this.Flag = queryParams.GetValue<int>("flag");
        }
    }

    /// <summary>
    /// 功能配置 *
    /// </summary>
    public class FunctionConfigHelper
    {
        protected IDbContext Db { get; set; }

        private IHashObject _settings;

        /// <summary>
        /// 全部设置
        /// </summary>
        public IHashObject Settings
        {
            get
            {
                // Built on first access and reused afterwards. The load order decides which value
                // wins when two tables give the same lowercase key, e.g. a Sys_Userconfig row
                // replaces a Sys_SysData row of the same name.
                if (_settings == null)
                {
                    _settings = new HashObject();

                    //是否修改设置 & 门店设置 &零售设置
                    LoadSysSettings();
                    //是否使用自动计算第二数量 & 第二数量保留2位小数
                    LoadUserSettings();
                    //载数量单价金额小数位数 - 单据数量	售价	单据金额
                    LoadDigitSetting();

                    LoadPriceTrackOptions();
                }

                return _settings;
            }
        }

        /// <summary>
        /// 是否能修改系统区域  门店 零售 使用自动计算
        /// </summary>
        public bool CanModify { get; protected set; }

        public FunctionConfigHelper(IDbContext db)
        {
            this.Db = db;
            // CanModify is true only when no row joined to Bas_SType has ConfigNo=1 and Value=1; a
            // single such row makes it false.
            this.CanModify = Db.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig a INNER JOIN dbo.Bas_SType b ON  a.SID=b.SID WHERE a.ConfigNo=1 AND a.Value=1") == null;

        }
        #region 分区载入设置
        /// <summary>
        /// 载入系统设置
        /// </summary>
        private void LoadSysSettings()
        {
            var datas = Db.Select("select * from dbo.Sys_SysData");
            foreach (var dsysdata in datas)
            {
                // Names are lowercased so that Settings lookups use lowercase keys; the three
                // names below are kept out of the hash.
                string subname = dsysdata.GetValue<string>("subname").ToLower();
                if (subname == "ifqp" ||
                 subname == "qpedition"||
                    subname == "dbguid")
                {
                    continue;
                }
                _settings[subname] = dsysdata["subvalue"];
            }
        }
        /// <summary>
        /// 载入用户配置
        /// </summary>
        private void LoadUserSettings()
        {
            var datas = Db.Select("select * from dbo.Sys_Userconfig");
            foreach (var duserconfig in datas)
            {
                var key = duserconfig.GetValue<string>("configname").ToLower();
                _settings[key] = duserconfig["value"];
            }
        }

        private void DeleteEntryCode()
        {
            // In SQL a NULL IsBaseUnitID does not satisfy <> 1, so only rows with a non-null value
            // other than 1 are removed.
            Db.Execute("DELETE FROM Bas_PType_EntryCode WHERE IsBaseUnitID <> 1");
        }
        /// <summary>
        /// 载入显示小数设置
        /// </summary>
        private void LoadDigitSetting()
        {
            var datas = Db.Select("select * from Sys_DigitConfiguration");
            foreach (var dig in datas)
            {
                var key = dig.GetValue<string>("columnname").ToLower();
                _settings[key] = dig["decimaldigit"];
                // Each column gives two keys: for a columnname "Qty" the hash gets "qty" holding
                // decimaldigit and "qtynumberformat" holding numberformat.
                _settings[key + "numberformat"] = dig["numberformat"];
            }
        }
        #endregion
        private void LoadPriceTrackOptions()
        {
            var datas = Db.Select("SELECT name,value FROM Bas_PriceTrackConfig");
            foreach (var dig in datas)
            {
                var key = dig.GetValue<string>("name").ToLower();
                _settings[key] = dig["value"];
            }
        }
    }
    /// <summary>
    /// Page limit that shows the page as a menu entry with no limit items and no owning pages.
    /// </summary>
    public class FunctionConfigBasePageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        public List<System.Enum> GetPageOwner(System.Enum penum)
        {
            return new List<System.Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
