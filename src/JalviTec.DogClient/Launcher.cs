/*
 * Holds the process-wide Configuration and fills in the OS name, the device ID and the network
 * flag. The static constructor runs this once with a new object, and callers may call
 * Initialization again to supply their own.
 */
using JalviTec.DogClient.Utils;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 启动器
    /// </summary>
    public static class Launcher
    {

        /// <summary>
        /// 配置对象
        /// </summary>
        public static Configuration Configuration { get; private set; }
        static Launcher()
        {
            Initialization();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configuration">入参配置，存在就赋值，不存在新建一个</param>
        public static void Initialization(Configuration? configuration = null)
        {
            Configuration = configuration ?? new Configuration();
            OsIdentifier osIdentifier = OsIdentifier.Instance;
            Configuration.OsType = OsIdentifier.GetOs();
            Configuration.UUID = osIdentifier.UUID;
            if (AppIDentity.IsNetworkInterfaceAvailable())
            {
                // Configuration is assigned above before this probe runs because the probe reads
                // HostUrl from it. The call blocks until a probe succeeds or both fail. When no
                // usable interface exists, the flag keeps its previous value.
                Configuration.IsNetworkInternel = AppIDentity.IsConnectedViaHttpAsync().GetAwaiter().GetResult();
            }
        }
    }
}
