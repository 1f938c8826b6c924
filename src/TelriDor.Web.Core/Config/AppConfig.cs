/*
 * Loads the application settings from the SysConfig section and writes them back to
 * settings/applictionJsonConfig.json under the application base directory. It then publishes them
 * as the static Current instance and pushes their values into framework statics through a shared
 * table of change handlers keyed by setting name. Init registers the built-in handlers once and
 * runs them all. Restore and InvokeConfigEvent rewrite the file and rerun either every handler or
 * one. Every handler reads Current when it runs, so Current must be assigned before any handler is
 * invoked.
 */
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Extensions.Logging;
using Galbenia.Web.Handlers;
using Galbenia.Web.Printer;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config.Configs;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.Logger;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace TelriDor.Web.Core.Config
{
	/// <summary>
	/// 系统配置父类
	/// </summary>
	public class AppConfig
	{
		#region Current
        /// <summary>
        /// 切换为新配置后，会重新调用一次默认的 initConfig
        /// </summary>
        public static AppConfig Current { get; private set; }

        /// <summary>
        /// Has no initializer, so it stays false unless the loaded section sets it.
        /// </summary>
        [DescriptionAttribute("地址栏是否记忆页面url，F5更快捷开发，仅开发环境才记忆，正式环境默认不记忆")]
        public bool EnableSaveMDIPageLocation { get; set; }

        /// <summary>
        /// These three values locate the settings file and name its section; they are marked
        /// JsonIgnore so Newtonsoft.Json serialization skips them.
        /// </summary>
        [JsonIgnore]
        private string ConfigFolder { get; set; } = "settings";

        [JsonIgnore]
        private string ConfigJsonFile { get; set; } = "applictionJsonConfig.json";
        [JsonIgnore]
        private string ConfigSection { get; set; } = "SysConfig";
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Reads the SysConfig section as an AppConfig; when the lookup yields null, the
            // defaults held by this instance are used instead.
            var c = GalbeniaConfig.GetConfig<AppConfig>(ConfigSection, null);
            if (c == null)
            {
                // The defaults are written out so the file holds every setting with its initial
                // value.
                c = this;
                //保存json文件
                WriteJsonFile(
                    this.ToJsonString(null, false, true, false)
                );
            }
            else
            {
                // The loaded values are written back, so in both branches the file ends up
                // matching the configuration that becomes Current.
                WriteJsonFile(
                    c.ToJsonString(null, false, true, false)
                );
            }
            // Init must run only once per process: isIni makes InitAction register the built-in
            // keys with Dictionary.Add, and a second call would throw ArgumentException on the
            // first key already present.
            HandleConfig(c, true);
        }


        /// <summary>
        /// 还原为默认配置，不建议手动调用
        /// </summary>
        public void Restore()
        {
            // Writes this instance's own values, not Current's, over the file and makes this
            // instance Current; isIni stays false, so it relies on the handlers Init registered
            // and reruns all of them.
            WriteJsonFile(
                this.ToJsonString(null, false, true, false)
                );
            HandleConfig(this);
        }
        /// <summary>
        /// 其他配置文件需要在config读取之前重新加载，json格式的配置文件在赋新值前会自动reload
        /// </summary>
        private void InitAction()
        {
           // Each key maps a setting name to an action that copies a value from Current into a
           // framework static or asks a component to reload. The actions read Current only when
           // invoked, so they can be registered before Current is assigned.
           AppConfigEventHelper.EventDictionary.Add("DecimalIntDigits", () => { Galbenia.Web.Script.Settings.DecimalIntDigits = Current.DecimalConfig.DecimalIntDigits; });
           AppConfigEventHelper.EventDictionary.Add("DecimalPrecision", () => { Galbenia.Web.Script.Settings.DecimalPrecision = Current.DecimalConfig.DecimalPrecision; });
           AppConfigEventHelper.EventDictionary.Add("DecimalScale", () => { Galbenia.Web.Script.Settings.DecimalScale = Current.DecimalConfig.DecimalScale; });
           

				AppConfigEventHelper.EventDictionary.Add("DefaultWebRequestTimeout", () => { Galbenia.Web.Script.Settings.DefaultWebRequestTimeout = Current.DefaultWebRequestTimeout; });
				AppConfigEventHelper.EventDictionary.Add("GridUseColumnsDisplayOrder", () => { Galbenia.Web.Script.Settings.GridUseColumnsDisplayOrder = Current.GridUseColumnsDisplayOrder; });
				AppConfigEventHelper.EventDictionary.Add("CultureInfoOffset", () => { Galbenia.Web.Script.Settings.DateTimeOffset = Current.CultureInfoOffset; });

				AppConfigEventHelper.EventDictionary.Add("DefaultTipsTimer", () => { Galbenia.Web.Script.Settings.DefaultTipsTimer = Current.GalbeniaConrolConfig.DefaultTipsTimer; });
				AppConfigEventHelper.EventDictionary.Add("DefaultRowCount", () => { Galbenia.Web.Script.Settings.DefaultRowCount = Current.GalbeniaConrolConfig.DefaultRowCount; });
				
				AppConfigEventHelper.EventDictionary.Add("MaxResponseMB", () => { JavaScriptSerializer.RefreshDefaultMaxJsonLength(); });

				AppConfigEventHelper.EventDictionary.Add("Timeout", () => { ConnectionUtils.RefreshDefaultConnectTimeout(); });
				AppConfigEventHelper.EventDictionary.Add("CommandTimeout", () => { SqlDbContextFactory.RefreshDefaultConnectCommandTimeout(); });

				AppConfigEventHelper.EventDictionary.Add("ConnectionStringSessionVar", () => { LogQueue.InitLogSessionVar(); });
				// Several keys share one refresh: FxLog and LogSessionVar both call
				// LogWriteHelper.RereshLogConfig, and LogSql, LogSqlElapsedThreshold and
				// LogTransaction all call DbHelper.RereshDbHelperConfig, so a full InvokerAction
				// runs these refreshes more than once.
				AppConfigEventHelper.EventDictionary.Add("FxLog", () => { LogWriteHelper.RereshLogConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogWeblog", () => { LogWriter.RefreshLogWriterConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogSql", () => { DbHelper.RereshDbHelperConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogWebElapsedThreshold", () => { LogModule.RefreshLogModuleConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogSqlElapsedThreshold", () => { DbHelper.RereshDbHelperConfig(); });
				AppConfigEventHelper.EventDictionary.Add("SaveClientLog", () => { LogQueue.InitLogSaveClientLog(); });
				AppConfigEventHelper.EventDictionary.Add("LogTransaction", () => { DbHelper.RereshDbHelperConfig(); });
				// Runs two refreshes in order, the log helper first and then the log queue's
				// session variable setup.
				AppConfigEventHelper.EventDictionary.Add("LogSessionVar", () => { 
					LogWriteHelper.RereshLogConfig();LogQueue.InitLogSessionVar(); 
				});
				AppConfigEventHelper.EventDictionary.Add("BatchInsertCount", () => { LogWriter.RefreshLogWriterConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogItemWriteDelay", () => { LogWriter.RefreshLogWriterConfig(); });
				AppConfigEventHelper.EventDictionary.Add("LogQueueMaxLength", () => { LogQueue.InitLogQueueMaxLengthLog(); });

				AppConfigEventHelper.EventDictionary.Add("PrintProductName", () => { PrinterSettings.RereshPrinterConfig(); });
				AppConfigEventHelper.EventDictionary.Add("DirectPrint", () => { PrinterSettings.RereshPrinterConfig(); });
				
				// Five keys share RedisExts.Clear, so a change to any one of them triggers the
				// same clear.
				AppConfigEventHelper.EventDictionary.Add("ServerURL", () => { RedisExts.Clear(); });
				AppConfigEventHelper.EventDictionary.Add("DatabaseId", () => { RedisExts.Clear(); });
				AppConfigEventHelper.EventDictionary.Add("RefreshMax", () => { RedisExts.Clear(); });
				AppConfigEventHelper.EventDictionary.Add("WriteBuffer", () => { RedisExts.Clear(); });
				AppConfigEventHelper.EventDictionary.Add("PoolSize", () => { RedisExts.Clear(); });
		}
        /// <summary>
        /// 设置为新的配置
        /// </summary>
        /// <param name="config"></param>
        private void HandleConfig(AppConfig config, bool isIni = false)
        {
            // Handler registration happens only on the Init path; Restore passes false and reuses
            // the table as it is.
            if (isIni)
            {
                InitAction();
            }
            // Current is replaced before the handlers run because each handler reads its value
            // from Current; in the other order they would push the previous configuration.
            Current = config;
            // An empty key runs every registered handler, including any added through
            // SetConfigEvent.
            InvokerAction();
		}
        

        [DescriptionAttribute("日志配置")]
        public LogConfig LogConfig { get; set; } = new LogConfig();

        [DescriptionAttribute("数据库链接配置")]
        public DbConnectionConfig DbConnectionConfig { get; set; } = new DbConnectionConfig();

        [DescriptionAttribute("Carpa控件配置")]
        public GalbeniaConrolConfig GalbeniaConrolConfig { get; set; } = new GalbeniaConrolConfig();

        [DescriptionAttribute("最多打印输出 10M 字节，否则客户端会收到提示缩小查询条件；没设则默认5M")]
        public string MaxResponseMB { get; set; } = "100";

        [DescriptionAttribute("附件上传大小，默认15M")]
        public string MaxResponseFileMB { get; set; } = "15";

        [DescriptionAttribute("单据附件最大上传个数,value值只能为正整数，默认为3个 附件上传过多会导致打开单据速度变慢，建议不要超过10个")]
        public int MaxUpLoadFileCount { get; set; } = 10;

		/// <summary>
		/// WebServices 超时秒数
		/// </summary>
		[DescriptionAttribute("DefaultWebRequestTimeout默认超时时间：1200,单位：秒")]
		public int DefaultWebRequestTimeout { get; set; } = 1200;

		[DescriptionAttribute("GridUseColumnsDisplayOrder，gspx转移客户端翻译使用")]
		public bool GridUseColumnsDisplayOrder { get; set; } = true;

		/// <summary>
		/// Stored as text; the CultureInfoOffset handler assigns it to Settings.DateTimeOffset, so
		/// "8" means an offset of eight hours.
		/// </summary>
		[DescriptionAttribute("跨区域时间解决办法，指定时区偏移量,8=东八区")]
		public string CultureInfoOffset { get; set; } = "8";

        [DescriptionAttribute("小数位数配置")]
        public DecimalConfig DecimalConfig { get; set; } = new DecimalConfig();

        [DescriptionAttribute("ai识别图片配置")]
        public AiImageConfig AiImageConfig { get; set; } = new AiImageConfig();

        [DescriptionAttribute("图片管理配置")]
        public PictureManagementConfig PictureManagementConfig { get; set; } = new PictureManagementConfig();

        [DescriptionAttribute("用户登录配置")]
		public UserLoginConfig UserLoginConfig { get; set; } = new UserLoginConfig();

        [DescriptionAttribute("从会话取Key值")]
        public string SessionUserIDKey { get; set; } = "userid";

		[DescriptionAttribute("软狗配置")]
		public DogConfig DogConfig { get; set; } = new DogConfig();

		[DescriptionAttribute("缓存更新服务接口地址")]
		public string CacheAPIServerUrl { get; set; } = "http://127.0.0.1:17446/CacheService";

		#region 打印
		[DescriptionAttribute("打印管理器配置")]
		public PrinterConfig PrinterConfig { get; set; } = new PrinterConfig();
		


		#endregion

		#region 缓存类配置
		[DescriptionAttribute("Redis配置")] 
		public RedisConfig RedisConfig {get;set;}= new RedisConfig();
		#endregion

        #region 缓存配置除redis
        [DescriptionAttribute("缓存配置")]
        public CacheOptions CacheOptions { get; set; } = new CacheOptions();


        #endregion
        #region 店务
        [DescriptionAttribute("登录中心地址")]
        public string LoginWebUrl { get; set; } = "https://login.example";
        /// <summary>
        /// 小程序服务器地址
        /// </summary>
        [DescriptionAttribute("小程序服务器地址")]
        public string MiniProgramUrl { get; set; } = "https://miniapp.example";

        [DescriptionAttribute("小程序AppId")]
        public string AppId { get; set; } = "YOUR_APP_ID";
        [DescriptionAttribute("小程序AppSecret")]
        public string AppSecret { get; set; } = "YOUR_APP_SECRET";

        [DescriptionAttribute("小程序PublicKey")]
        public string ServerPublicKey { get; set; } = "BgIAAACkAABSU0ExAAQAAAEAAQBbKTa2gX2EKxT1dmhPiTO384Y4LM1aTHP0dlH7l8kGbY0BxwRJYvaHrgvn9Z1bCzNqeguJsQuXYNYSlYOiINGVahw1J3WrnDgcfZLAVj9I9txd9JsAIyHeV+1PYeGjQZcbHkOCKAVkIHzmeqfZzAmBQ+u7rHaVEAHkz+sE6iabzA==";
        [DescriptionAttribute("小程序AESKey")]
        public string AESKey { get; set; } = "YOUR_AES_KEY";
		#endregion

        private void WriteJsonFile(string json)
        {
            // Wraps the serialized object in the section name so the file has the shape Init
            // reads. For example, {"A":1} becomes {, then  "SysConfig":{"A":1}, then } on three
            // lines.
            json = "{\r\n \"" + ConfigSection + "\":" + json + "\r\n}";
	        // Resolves against the application base directory; FileMode.Create throws
	        // DirectoryNotFoundException when the settings folder does not exist.
	        var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFolder, ConfigJsonFile);
	        if (File.Exists(filePath))
	        {
		        File.Delete(filePath);
	        }
	        using (FileStream fs = new FileStream(filePath, FileMode.Create))
	        {
		        // StreamWriter encodes as UTF-8 without a byte order mark by default.
		        StreamWriter sw = new StreamWriter(fs);
		        sw.Write(json);
		        sw.Flush();
		        sw.Close();
		        fs.Close();
	        }
	        // Registers the rewritten file with GalbeniaConfig after every write so later reads see
	        // the new values.
	        GalbeniaConfig.AddJsonFileConfig(ConfigJsonFile, ConfigFolder);
        }
        
        /// <summary>
        /// With a null or empty key it runs every handler in the table; otherwise it runs only the
        /// matching handler, and an unknown key or a null action does nothing.
        /// </summary>
        public void InvokerAction(string vk = "")
        {
            if (string.IsNullOrEmpty(vk))
            {
                foreach (var item in AppConfigEventHelper.EventDictionary)
                {
                    item.Value?.Invoke();
                }
                return;
            }
            if (AppConfigEventHelper.EventDictionary.TryGetValue(vk,out Action action) && action != null)
            {
                action.Invoke();
            }
        }
        /// <summary>
        /// 设置每个key等配置发生变化时候的事件
        /// </summary>
        /// <param name="key">指定的key</param>
        /// <param name="action">发生变化时候触发的事件</param>
        /// <param name="isIniInvoke">是否初始化时候触发一次默认事件</param>
        public void SetConfigEvent(string key,Action action,bool isIniInvoke = false)
        {
            // Dictionary.Add throws ArgumentException when the key is already registered,
            // including the built-in keys from InitAction, so a custom key must be new.
            AppConfigEventHelper.EventDictionary.Add(key, action);
            // With isIniInvoke the action runs once right away, before any later configuration
            // change.
            if (isIniInvoke && action != null)
            {
                action.Invoke();
            }
        }


        /// <summary>
        /// 调用配置更新的Key查找事件触发
        /// </summary>
        /// <param name="key">唯一key</param>
        public void InvokeConfigEvent(string key)
        {
            // Serializes this instance, so it must be called on the instance whose values changed;
            // the file is rewritten even when the key has no handler.
            WriteJsonFile(
                this.ToJsonString(null, false, true, false)
            );
            if (AppConfigEventHelper.EventDictionary.TryGetValue(key,out Action action))
            {
                action.Invoke();
            }
        }
    }

	/// <summary>
	/// 配置发生变化后触发的事件
	/// </summary>
	internal static class AppConfigEventHelper
    {
        /// <summary>
        /// Static and shared by every AppConfig instance. The key is the setting name and the value
        /// is the action run when that setting changes.
        /// </summary>
        public static Dictionary<string, Action> EventDictionary = new Dictionary<string, Action>();
	}
}
