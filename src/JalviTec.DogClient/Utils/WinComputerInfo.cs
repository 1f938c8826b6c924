/*
 * Produces one string that identifies the current Windows machine, computed when an instance is
 * built and exposed through UUID and the lazily created shared Instance. GetUUID tries four
 * sources in order and stops at the first non-empty value. These are the WMI
 * Win32_ComputerSystemProduct UUID, the first active non-loopback adapter's MAC address, a hash of
 * machine and user name, and a hash of the cached database connection string. The prefixes MAC_,
 * MACHINE_ and FALLBACK_ show which source was used, while a WMI UUID is returned without a
 * prefix. Errors at each step are logged before the next source is tried.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32;
using TelriDor.DbConnection;
using JalviTec.Standard.Encrypt.md5;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Utils
{
    // 核心方案：
    // 1.  Windows UUID（WMI Win32_ComputerSystemProduct.UUID）	主板固有标识，几乎唯一，终身不变	重装系统/更换硬盘/重装软件均有效	主板极少批量复刻（主板型号唯一 UUID） 
    // 2.   MAC 地址（选第一个有效网卡）	网卡专属硬件标识，硬件厂商生产时写死，不会修改；	重装系统/更换硬盘/重装软件均有效，除非更换网卡；
    // 3.  计算机名 + 登录用户名：稳定性较高，但计算机名可以修改，但是可以取MD5值等
    [Serializable]
    class WinComputerInfo
    {
        // 线程安全的单例实现
        private static WinComputerInfo instance;
        private static readonly object lockObj = new object();

        public string UUID { get; private set; } // 计算机UUID属性
        /// <summary>
        /// The unlocked null check keeps later reads lock-free. The second check inside the lock
        /// stops two threads that both saw null from building two instances, so through this
        /// property the identifier is computed only on first access.
        /// </summary>
        public static WinComputerInfo Instance
        {
            get
            {
                // 双重锁定确保线程安全
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new WinComputerInfo();
                        }
                    }
                }
                return instance;
            }
        }

        // ========== 构造方法 ==========
        public WinComputerInfo()
        {
            // The identifier is computed once here and never refreshed, so a changed adapter or
            // machine name shows up only in a new instance.
            UUID = GetUUID();
        }

        private string GetUUID()
        {
            try
            {
                // A WMI value is trimmed and returned as is, with no prefix.
                string systemUUID = GetSystemUUID();
                if (!string.IsNullOrEmpty(systemUUID))
                {
                    return systemUUID.Trim();
                }
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("获取系统UUID失败", ex);
            }

            //网卡UUID
            try
            {
                string macAddress = GetMacAddress();
                if (!string.IsNullOrEmpty(macAddress))
                {
                    // Separators are removed, so 00:1A:2B:3C:4D:5E becomes MAC_001A2B3C4D5E.
                    return "MAC_" + macAddress.Replace(":", "").Replace("-", "");
                }
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("获取MAC地址失败", ex);
            }


            //基于计算机名和登录用户名
            try
            {

                string machineUUID = GetMachineUserInfo();
                if (!string.IsNullOrEmpty(machineUUID))
                {
                    return "MACHINE_" + machineUUID;
                }
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("获取计算机用户信息失败", ex);
            }

            //基于数据库连接信息
            string fallbackUUID = GetFallbackIdentity();
            return "FALLBACK_" + fallbackUUID;
        }

        private static string GetSystemUUID()
        {
            // Takes the first WMI instance with a usable uuid value, or returns an empty string
            // when there is none, which moves GetUUID on to the MAC address. WMI errors propagate
            // to the catch in GetUUID.
            using var searcher = new ManagementClass("Win32_ComputerSystemProduct");
            using var instances = searcher.GetInstances();
            // 遍历所有实例（使用 foreach）
            foreach (var obj in instances)
            {
                var mo = (ManagementObject)obj;
                string uuid = mo["uuid"]?.ToString();

                // 跳过空值和全0 UUID（部分厂商无效值）
                if (!string.IsNullOrEmpty(uuid) && uuid.Trim() != "00000000-0000-0000-0000-000000000000")
                {
                    return uuid;
                }
            }
            return string.Empty;
        }

        private static string GetMachineUserInfo()
        {
            try
            {
                string machineName = Environment.MachineName;
                string userName = Environment.UserName;
                // Joins the two names with an underscore, as in HOST_user, and hashes the result
                // with GetCustomMD5. A renamed machine or a different login therefore gives a
                // different identifier.
                return MD5Utils.GetCustomMD5($"{machineName}_{userName}");
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("GetFallbackIdentity获取Windows UUID失败", ex);
                return string.Empty;
            }
        }

        private static string GetMacAddress()
        {
            try
            {
                // Keeps adapters that are up, not loopback and report a physical address. The
                // first in enumeration order is used, so the choice can change when adapters are
                // added or go down.
                var macAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                    .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Where(nic => !string.IsNullOrEmpty(nic.GetPhysicalAddress().ToString()))
                    .ToList();

                if (macAddresses.Any())
                {
                    string macAddress = macAddresses.First().GetPhysicalAddress().ToString();

                    // PhysicalAddress.ToString gives hex digits without separators. A shorter
                    // string is left-padded, so 1A2B3C4D5E becomes 001A2B3C4D5E, and only the
                    // first 12 digits of a longer address make up the six pairs.
                    if (macAddress.Length < 12)
                    {
                        macAddress = macAddress.PadLeft(12, '0');
                    }

                    return string.Join(":", Enumerable.Range(0, 6).Select(i => macAddress.Substring(i * 2, 2)));
                }
                return string.Empty;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogFactory.Instance.Error("GetMacAddress:获取Windows UUID失败", ex);
                return string.Empty;
            }
        }

        private static string GetFallbackIdentity()
        {
            try
            {
                // Hashes the connection string from the cached configuration, so this identifier
                // follows the database settings rather than the hardware.
                return MD5Utils.GetCustomMD5(ConnectionUtils.GetConfigCacheEntity().ToConnectionString() ?? "");
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("GetFallbackIdentity:获取Windows UUID失败", ex);
                return string.Empty;
            }
        }

    }
}
