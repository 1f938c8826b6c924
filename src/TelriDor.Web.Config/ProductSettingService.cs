/*
 * Keeps the product and vendor details the application displays in a JSON file under settings in
 * the application base directory, and exposes them through the shared SysProductConfig.Current.
 * The first read of Current runs Init, which writes a default instance when the file is missing
 * and otherwise loads the file. WriteData HTML-decodes the string properties, replaces the file
 * and reloads Current from disk. The logo setters change one path and then call WriteData.
 * PrivateSetterContractResolver lets a JSON contract treat properties with non-public setters as
 * writable.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TelriDor;
using TelriDor.Web.Core;

namespace TelriDor.Web.Config
{
    [Serializable]
    public  class SysProductConfig
    {
        private static SysProductConfig _Current;
        private static readonly string ConfigFolder = "settings";
        private static readonly string ConfigJsonFile = "applictionSysProductInfo.json";

        private static readonly string LogoFolder = "images";
        private static readonly string DefultLoginLogo = Path.Combine(LogoFolder, "defultbg.png");
        /// <summary>
        /// The default main logo depends on an edition check made once, when the type is
        /// initialised, and IsDefaultMainLogo compares against that path.
        /// </summary>
        private static readonly string DefultMainLogo = VersionInfo.IsS1Version() ? Path.Combine(LogoFolder, "s1mainLogo.png") : Path.Combine(LogoFolder, "mainLogo.png");

        private static readonly object lockobj = new object();

        /// <summary>
        /// JsonProperty lets Json.NET fill each value through its private setter when the file is
        /// read. The initialisers are the defaults that Init writes when no file exists, and the
        /// product name is assembled from the SaaS flag and the edition.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public string ProductName { get; private set; } = $"管家婆{(MasterConfigSettings.IsSaas ? "云" : "")}天通ERP {(VersionInfo.IsS1Version() ? "S1" : "S3")}";
        [Newtonsoft.Json.JsonProperty]
        public string ProductVersion { get; private set; } = "标准解决方案";
        [Newtonsoft.Json.JsonProperty]
        public string ProductIntroduce { get; private set; } = $"<p>管家婆{(MasterConfigSettings.IsSaas ? "云" : "")}天通ERP {(VersionInfo.IsS1Version() ? "S1" : "S3")}秉承供应链管理之精髓，在管家婆软件拥有海内外约80万家企业用户基础之上，结合二十多年来对企业管理需求的深入理解，将ERP的管理流程、经营理念同成长型企业的应用特点相结合，量身打造一套“成长型企业供应链运营与管控开放式平台”。</p><p>它旨在协助企业快速建立起一套简捷、高效的信息化管理系统；实现企业集信息流、物流、资金流的在线动态监控与管理，为企业管理层决策提供实时数据参考依据，全面推进企业经营管理模式的演进，提升企业市场竞争力。</p>";
        [Newtonsoft.Json.JsonProperty]
        public string CompanyName { get; private set; } = "示例软件有限公司";
        [Newtonsoft.Json.JsonProperty]
        public string CompanyTel { get; private set; } = "010-55550100";
        [Newtonsoft.Json.JsonProperty]
        public string CompanyAddr { get; private set; } = "示例市示例区示例路1号";
        [Newtonsoft.Json.JsonProperty]
        public string CompanyPost { get; private set; } = "100000";
        [Newtonsoft.Json.JsonProperty]
        public string CompanyNet { get; private set; } = "http://www.vendor.example";
        [Newtonsoft.Json.JsonProperty]
        public string ProductRemark { get; private set; } = "";
        [Newtonsoft.Json.JsonProperty]
        public string ProductHotwire { get; private set; } = "<p>售前咨询：400-000-0000</p><p>公司总机：010-55550199</p><p>售后服务：请下载“<a href='http://www.vendor.example/hd/zskf/index.htm' target='_blank'>微服四方</a>”APP</p><p>Email：support@vendor.example</p>";
        [Newtonsoft.Json.JsonProperty]
        public string LoginLogo { get; private set; } = DefultLoginLogo;
        [Newtonsoft.Json.JsonProperty]
        public string MainLogo { get; private set; } = DefultMainLogo;

        public SysProductConfig()
        { }
        public SysProductConfig(string mainLogo,string loginLogo)
        {
            LoginLogo = loginLogo;
            MainLogo = mainLogo;
        }

        public static SysProductConfig Current {
            get
            {
                // The first read triggers Init, and the loaded instance is then returned until a
                // later write replaces it.
                if (_Current == null)
                {
                    Init();
                }
                return _Current;
            }
            private set => _Current = value;
        }

        /// <summary>
        /// Each flag is true when the logo path matches the default under ToLowerEquals. JsonIgnore
        /// keeps these computed flags out of the file.
        /// </summary>
        [JsonIgnore]
        public bool IsDefaultLoginLogo { get => DefultLoginLogo.ToLowerEquals(LoginLogo); }
        [JsonIgnore]
        public bool IsDefaultMainLogo { get => DefultMainLogo.ToLowerEquals(MainLogo); }

        public static void Init()
        {
            // Init calls WriteData while it holds lockobj. C# locks are re-entrant on the same
            // thread, so the nested lock in WriteData does not block.
            lock (lockobj)
            {
                var value = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFolder, ConfigJsonFile);
                if (!File.Exists(value))
                {
                    // With no file yet, the defaults are written and WriteData then reads them
                    // back into Current.
                    WriteData(new SysProductConfig());
                }
                else
                {
                    GetCurrent(value);
                }
            }
        }

        /// <summary>
        /// Replaces the file with config and then reloads Current from it. After a call, Current is
        /// a new object read from disk, not config itself.
        /// </summary>
        public static void WriteData(SysProductConfig config)
        {
            lock (lockobj)
            {
                var value = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFolder, ConfigJsonFile);
                if (File.Exists(value))
                {
                    File.Delete(value);
                }
                using (System.IO.FileStream fs = new System.IO.FileStream(value, System.IO.FileMode.Create))
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                    // HtmlDecode is applied to each text field before it is serialised, so HTML
                    // fragments in fields are written as plain markup and the JSON stays valid.
                    foreach (var property in typeof(SysProductConfig).GetProperties())
                    {
                        // CanWrite is also true for private setters, so every string property is
                        // decoded, and the values are changed on config itself.
                        if (property.PropertyType == typeof(string) && property.CanWrite)
                            property.SetValue(config, WebUtility.HtmlDecode((string)property.GetValue(config)));
                    }
                    sw.Write(config.ToJsonString());
                    //开始写入
                    sw.Flush();
                    //关闭流
                    sw.Close();
                    fs.Close();
                }
                // Reloading from the file just written makes Current match exactly what was
                // persisted, including the decoded text.
                GetCurrent(value);
            }
        }
        private static void GetCurrent(string path)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new PrivateSetterContractResolver()
            };
            Current = JsonConvert.DeserializeObject<SysProductConfig>(File.ReadAllText(path));
        }
        public void SetLoginLogo(string loginLogo,bool isRestore=false)
        {
            // Restoring ignores the loginLogo argument and goes back to the default login
            // background path.
            if (isRestore)
            {
                LoginLogo = DefultLoginLogo;
            }
            else
            {
                LoginLogo = loginLogo;
            }
            // Persists the whole object. When this is called on Current, Current afterwards refers
            // to the reloaded instance.
            WriteData(this);
        }
        public void SetMainLogo(string mainLogo, bool isRestore = false)
        {
            if (isRestore)
            {
                MainLogo = DefultMainLogo;
            }
            else
            {
                MainLogo = mainLogo;
            }
            WriteData(this);
        }
    }
    /// <summary>
    /// A contract resolver that makes a property writable for deserialisation when it has any
    /// setter, public or not. Fields and other non-property members are returned as the base
    /// resolver created them.
    /// </summary>
    class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty prop = base.CreateProperty(member, memberSerialization);

            if (!prop.Writable)
            {
                var property = member as System.Reflection.PropertyInfo;

                if (property == null)
                {
                    return prop;
                }

                // GetSetMethod(true) also returns non-public setters, so a property with a private
                // set becomes writable, while a get-only property stays read-only.
                var hasPrivateSetter = property.GetSetMethod(true) != null;

                prop.Writable = hasPrivateSetter;
            }
            return prop;
        }
    }

}
