/*
 * Detects the running operating system and derives a device ID for it, caching both in a lazily
 * created singleton. On Windows the ID comes from the Windows helper's UUID. On Linux it comes
 * from the machine-id files, and on macOS from ioreg output. Other systems and any failure give an
 * empty string. Launcher reads the OS name and the ID through Instance, so the ID is worked out on
 * first access to Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JalviTec.DogClient.Utils;
using JalviTec.Standard.Extensions;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 操作系统识别器
    /// </summary>
    internal sealed class OsIdentifier
    {
        // 单例实例（线程安全）
        private static OsIdentifier instance;
        private static object lockObj = new object();
        public static OsIdentifier Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists. The second test inside the lock stops two threads that both saw null
                // from building two instances.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new OsIdentifier();
                        }
                    }
                }
                return instance;
            }
        }

        public string OsType { get; private set; }

        public string UUID { get; private set; }

        public OsIdentifier()
        {
            OsType = GetOs();
            UUID = GetSystemId();
        }


        private string osUUID(string osType, string? id)
        {
            // Returns the id unchanged, or an empty string when it is null, empty or whitespace,
            // so callers never receive null.
            string ID = id.IsNullOrWhiteSpace() ? string.Empty : id;
            return $"{ID}";
        }
        /// <summary>
        /// 获取系统唯一ID
        /// </summary>
        /// <returns></returns>
        private string GetSystemId()
        {
            string osType = GetOs();
            try
            {
                if (osType == "Windows")
                {
                    return this.osUUID(osType, WinComputerInfo.Instance.UUID);
                }
                if (osType == "Linux")
                {
                    // /etc/machine-id is preferred. If it is missing or cannot be opened, the
                    // D-Bus copy is tried, and if both fail the ID is empty. Trim removes any
                    // trailing newline.
                    if (File.Exists("/etc/machine-id") && HasReadPermission("/etc/machine-id"))
                    {
                        return this.osUUID(osType, System.IO.File.ReadAllText("/etc/machine-id").Trim());
                    }
                    string dbus_id_path = "/var/lib/dbus/machine-id";
                    string ID = File.Exists(dbus_id_path) && HasReadPermission(dbus_id_path) ? File.ReadAllText(dbus_id_path).Trim() : string.Empty;
                    return this.osUUID(osType, ID);
                }
                if (osType == "MacOS")
                {
                    // The output is used only if the process writes nothing to standard error;
                    // otherwise ExecuteCommand gives an empty string.
                    string result = this.ExecuteCommand("ioreg", @"-d2 -c IOPlatformExpertDevice | awk -F\"" '/IOPlatformUUID/{print $4}'");
                    return this.osUUID(osType, result);
                }
                return this.osUUID(osType, "");

            }
            catch (Exception ex)
            {
                // Any exception while reading the ID is logged with the OS name and turns the ID
                // into an empty string, so building the singleton does not fail here.
                LogFactory.Instance.Error("获取系统ID失败：" + osType, ex);
                return this.osUUID(osType, "");
            }
        }

        private string HashString(string input)
        {
            // Returns the SHA-256 digest of the UTF-8 bytes as 64 lowercase hex characters:
            // BitConverter's "AB-CD-..." becomes "abcd...". Null or empty input gives an empty
            // string.
            if (string.IsNullOrEmpty(input)) return string.Empty;
            using (var sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
            }
        }

        private string ExecuteCommand(string fileName, string arguments)
        {
            try
            {
                var process = new Process();
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                using (process)
                {
                    process.Start();
                    // Both streams are read to the end before WaitForExit. Any text on standard
                    // error discards the output, and any exception, including a missing
                    // executable, also gives an empty string.
                    string result = process.StandardOutput.ReadToEnd().Trim();
                    string error = process.StandardError.ReadToEnd().Trim();
                    process.WaitForExit();

                    return string.IsNullOrEmpty(error) ? result : string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        private bool HasReadPermission(string path)
        {
            try
            {
                // Readability is tested by actually opening the file and closing it at once. Any
                // exception, such as a permission error, counts as unreadable.
                using (File.OpenRead(path)) { return true; }
            }
            catch
            {
                return false;
            }
        }

        internal static string GetOs()
        {
            // The checks run in this order and the first match wins. Any other platform reports
            // "Unknown", which GetSystemId turns into an empty ID.
            if (OperatingSystem.IsWindows()) return "Windows";
            if (OperatingSystem.IsLinux()) return "Linux";
            if (OperatingSystem.IsMacOS()) return "MacOS";
            if (OperatingSystem.IsFreeBSD()) return "FreeBSD";
            return "Unknown";
        }
    }
}
