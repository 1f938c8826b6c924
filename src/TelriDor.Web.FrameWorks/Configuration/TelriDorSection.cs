using Microsoft.Extensions.Configuration;

namespace TelriDor.Web.FrameWorks.Configuration
{
    /// <summary>
    /// 程序设置中的 "TelriDor" 节(启动时由 Initialize 读入)
    /// <para>"TelriDor": { "LogManager": [ { "Type": "...", "ClassName": "...", "IsWriteLog": true } ] }</para>
    /// </summary>
    public class TelriDorSection
    {
        /// <summary>
        /// 当前设置; 未初始化或设置中没有此节时为 null
        /// </summary>
        public static TelriDorSection Section { get; private set; }

        public LogManagerCollection LogManager { get; set; } = new LogManagerCollection();

        public static void Initialize(IConfiguration configuration)
        {
            var section = configuration?.GetSection("TelriDor");
            Section = section != null && section.Exists() ? section.Get<TelriDorSection>() : null;
        }
    }
}
