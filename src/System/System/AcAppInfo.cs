/*
 * Exposes application facts read on demand: a version string rebuilt from the current date on
 * every read, and the configured system type with one flag per value.
 */
using System;

namespace System
{
    public static class AcAppInfo
    {
        private static string PhaseVersion { get { return "Alpha"; } }

        /// <summary>
        /// 获取框架版本号,会根据当前日期自动变化
        /// </summary>
        public static string VersionNumber { get { return $"1.0.0.{DateTime.Now.Format("yyyy-MM-dd")} {PhaseVersion}"; } }

        /// <summary>
        /// Read from AppSettings on each access.
        /// </summary>
        public static SystemType SystemType { get { return AppSettings.AcSystemType; } }

        public static bool IsAc { get { return SystemType == SystemType.Ac; } }
        public static bool IsS3 { get { return SystemType == SystemType.S3; } }
        public static bool IsD9 { get { return SystemType == SystemType.D9; } }
    }
}
