/*
 * Collects a fingerprint of the local Windows machine through WMI queries: CPU id, the MAC and IP
 * of the first IP-enabled adapter, the disk model, the system type and the product UUID. The
 * constructor runs each query once and stores the results in properties with private setters.
 * Instance caches one shared object behind a lock. Each query method catches any failure and
 * returns a fixed marker such as "CpuID_ERROR" in place of the value, so callers see no exception
 * but must tell these markers apart from real values.
 */
using System;
using System.Management;


namespace GartaDor.SDK
{
    /// <summary>
    /// 基础类
    /// </summary>
    [Serializable]
    public class ComputerInfo
    {
        /// <summary>
        /// Shared instance, created lazily by Instance; it stays null until the first call.
        /// </summary>
        private static ComputerInfo instance;
        /// <summary>
        /// Guards the creation so that threads racing on the first call build only one object.
        /// </summary>
        private static object lockObj = new object();

        public string CpuID { get; private set; }
        public string MacAddress { get; private set; }
        public string DiskID { get; private set; }
        public string IpAddress { get; private set; }
        public string SystemType { get; private set; }
        public string UUID { get; private set; }

        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops a
        /// thread that waited on the lock from building a second object.
        /// </summary>
        public static ComputerInfo Instance()
        {
            // 双if 加 lock 实现线程安全
            if (instance == null)
            {
                lock (lockObj)
                {
                    if (instance == null)
                        instance = new ComputerInfo();
                }
            }
            return instance;
        }

        //构造函数
        public ComputerInfo()
        {
            // Every construction repeats all six WMI queries in this order, while Instance reuses
            // the one stored object.
            CpuID = GetCpuID();
            MacAddress = GetMacAddress();
            DiskID = GetDiskID();
            IpAddress = GetIPAddress();
            SystemType = GetSystemType();
            UUID = GetUUID();
        }

        /// <summary>
        /// UUID
        /// </summary>
        private string GetUUID()
        {
            // The loop keeps overwriting uuid, so with several product entries the last one
            // enumerated wins, and with none the result is an empty string. A missing uuid value
            // makes ToString throw, which ends in "UUID_ERROR".
            try
            {
                string uuid = string.Empty;
                ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    uuid = mo["uuid"].ToString();
                }
                return uuid;
            }
            catch
            {
                return "UUID_ERROR";
            }
        }


        /// <summary>
        /// 获取CPU序列号   
        /// </summary>
        private string GetCpuID()
        {
            try
            {
                string cpuInfo = "";
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Same last-wins rule: on a machine with two processors, the id of the one
                    // enumerated last is returned.
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
                return cpuInfo;
            }
            catch
            {
                return "CpuID_ERROR";
            }
        }

        /// <summary>
        /// 获取客户端MAC地址
        /// </summary>
        private string GetMacAddress()
        {
            try
            {
                string str = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Adapters without IP enabled are skipped. The break makes the first
                    // IP-enabled adapter win, and if none is enabled the result is the empty
                    // string. A null IPEnabled value makes the cast throw, which ends in
                    // "Mac_ERROR".
                    if ((bool)mo["IPEnabled"])
                    {
                        str = mo["MacAddress"].ToString();
                        break;
                    }
                }
                return str;
            }
            catch
            {
                return "Mac_ERROR";
            }
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        private string GetIPAddress()
        {
            try
            {
                var str = "";
                var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                var moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"])
                    {
                        // Takes element 0 of the adapter's IpAddress array, the first address
                        // listed for it. A null or empty array throws, which gives
                        // "IPAddress_ERROR".
                        str = ((System.Array)(mo.Properties["IpAddress"].Value)).GetValue(0).ToString();
                        break;
                    }
                }
                return str;
            }
            catch
            {
                return "IPAddress_ERROR";
            }
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        private string GetDiskID()
        {
            try
            {
                var str = "";
                var mc = new ManagementClass("Win32_DiskDrive");
                var moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // With several drives, the model of the last one enumerated is kept. The
                    // string cast passes a null Model through as null instead of throwing.
                    str = (string)mo.Properties["Model"].Value;
                }
                return str;
            }
            catch
            {
                return "DiskID_ERROR";
            }
        }

        /// <summary>
        /// 操作系统的登录用户名
        /// </summary>
        private string GetUserName()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Returns the UserName of the last entry. A null value makes ToString throw,
                    // which gives "UserName_ERROR".
                    st = mo["UserName"].ToString();
                }
                return st;
            }
            catch
            {
                return "UserName_ERROR";
            }
        }


        /// <summary>
        /// 系统类别
        /// </summary>
        private string GetSystemType()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    st = mo["SystemType"].ToString();
                }
                return st;
            }
            catch
            {
                return "SystemType_ERROR";
            }
        }



        /// <summary>
        /// 物理内存
        /// </summary>
        private string GetTotalPhysicalMemory()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // The total is returned as the raw text of the WMI value, with no unit
                    // conversion.
                    st = mo["TotalPhysicalMemory"].ToString();
                }
                return st;
            }
            catch
            {
                return "TotalPhysicalMemory_ERROR";
            }
        }

        /// <summary>
        /// 计算机名
        /// </summary>
        private string GetComputerName()
        {
            try
            {
                // GetEnvironmentVariable returns null, not an error, when ComputerName is not set.
                return System.Environment.GetEnvironmentVariable("ComputerName");
            }
            catch
            {
                return "ComputerName_ERROR";
            }
        }
    }
}
