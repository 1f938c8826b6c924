/*
 * Builds randomized integer check values that hold a version or number at fixed bit positions, and
 * gathers terminal details: local timestamp text, the machine's WMI product UUID, a connectivity
 * check and region names. The members keep no state of their own, and callers supply the Random.
 */
using Galbenia;
using GartaDor.SDK.Provider;
using GartaDor.SDK.Util;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Web;

namespace GartaDor.SDK.Util
{
    internal class AppUtils
    {
        //生成校验值
        internal static int MakeValidate(Random rd, int intNum, int intVer, int intFlag)
        {
            int result = 0;
            // With intFlag 0 the result packs random high bits, intVer shifted left by low1, and
            // low1 itself. Any other flag packs random bits 18–20, intNum shifted left by two, and
            // 3 in the low two bits.
            if (intFlag == 0)
            {
                // rd.Next(15) yields 0–14, so after the increment and clamp low1 lies between 4
                // and 15.
                int low1 = rd.Next(15) & 15; //取第一个随机数
                low1++;
                if (low1 < 4)
                {
                    low1 = 4;
                }
                result = rd.Next(200000);
                result += rd.Next(200000);

                // For low1 = 4 this is 2^10 - 1 = 1023, and inverting it clears the low ten bits
                // of the random sum.
                int low1Size = (int)Math.Truncate(Math.Pow(2, low1 + 6) - 1);
                low1Size = ~low1Size;
                result &= low1Size;
                low1Size = (int)Math.Truncate(Math.Pow(2, low1) * intVer);
                // Because low1 is at most 15 and 2^low1 is at least 16, the bits below 2^low1
                // equal low1 exactly. For example, low1 = 4 and intVer = 3 add 48 + 4 = 52 onto a
                // multiple of 1024.
                result += low1Size + low1;
            }
            else
            {
                int rdRegValid = rd.Next(2000000);
                // The mask 2^18 - 1 clears bits 0–17, and the draw is below 2^21, so only bits
                // 18–20 survive.
                double m = Math.Pow(2, 0 + 9 + 9);
                m--;
                int iMask = (int)Math.Truncate(m);
                iMask = (int)Math.Truncate(m);
                iMask = ~iMask;
                int iDiffAnd = rdRegValid & iMask;

                // (2^21 - 1) XOR (2^18 - 1) sets bits 18–20, and inverted it clears them from 4 *
                // intNum so the two parts never overlap.
                int num3 = (int)Math.Truncate((Math.Pow(2, 0 + 9 + 9 + 3) - 1)) ^ (int)Math.Truncate((Math.Pow(2, 0 + 9 + 9 + 0) - 1));
                num3 = ~num3;
                iMask = (int)Math.Truncate((Math.Pow(2, 2) * intNum));
                iMask &= num3;
                // For example, a draw of 300000 keeps 262144, and intNum = 5 gives 262144 + 20 + 3
                // = 262167.
                result = iDiffAnd + iMask + 3;
            }
            return result;
        }

        /// <summary>
        /// Uses the same packing as MakeValidate's intFlag 0 branch, but with one draw below 200000
        /// and Validate in place of intVer. For example, low = 5 clears eleven bits and adds 32 *
        /// Validate + 5.
        /// </summary>
        public static int CreateVlidate(Random rd, int Validate)
        {
            int low = rd.Next(15) & 15; //取第一个随机数
            low++;
            if (low < 4)
            {
                low = 4;
            }
            int rd1 = rd.Next(200000);
            int low1Size = (int)(Math.Truncate((double)((int)Math.Pow(2, low + 6) - 1)));
            low1Size = ~low1Size;
            int low3 = rd1 & low1Size;
            low1Size = (int)(Math.Truncate((double)((int)Math.Pow(2, low) * Validate)));
            int result = low3 + low1Size + low;
            return result;
        }

        /// <summary>
        /// Uses local time with the invariant culture, so the format does not depend on regional
        /// settings.
        /// </summary>
        internal static string getCurrentTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        }

        #region 获取终端信息


        /// <summary>
        /// Returns the UUID prefixed with "UUID※", or an empty string when the lookup gives nothing
        /// or only whitespace.
        /// </summary>
        internal static string GetTerminalInfo()
        {
            string hardWareInfoHash = GetHardWareInfoHash();
            if (!string.IsNullOrWhiteSpace(hardWareInfoHash))
            {
                return string.Format("UUID※{0}", hardWareInfoHash);
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Returns the uuid property of Win32_ComputerSystemProduct as text. With several instances
        /// the last one wins, and with none the result is empty.
        /// </summary>
        internal static string GetHardWareInfoHash()
        {
            string hardWareInfoHash = string.Empty;

            ManagementClass mc;
            mc = new ManagementClass("Win32_ComputerSystemProduct");
            ManagementObjectCollection instances = mc.GetInstances();

            foreach (ManagementObject obj in instances)
            {
                hardWareInfoHash = obj["uuid"].ToString();
            }
            return hardWareInfoHash;
        }
        #endregion

        /// <summary>
        /// Returns true only for a successful echo reply, and any other status or any exception
        /// gives false.
        /// </summary>
        private static bool PingConnection()
        {
                try
                {
                    Ping ping = new Ping();
                    string strRemoteHost = "service.vendor.example";
                    PingReply pr = ping.Send(strRemoteHost);
                    if (pr.Status == IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }     
        }

        /// <summary>
        /// When InternetStatus.Status is set, the result is whether the provider's IsTest() returns
        /// 1; only otherwise is the ping used.
        /// </summary>
        internal static bool getIsConnect()
        {
            if (InternetStatus.Status)
            {
                var apiDefaultProvider = new APIDefaultProvider();
                return (apiDefaultProvider.IsTest() == 1);
            }
            else
            {
                return PingConnection();
            }
        }

        /// <summary>
        /// Maps ids 1 through 36 to region names, and any other id returns an empty string.
        /// </summary>
        internal static string GetArea(int id)
        {
            switch (id)
            {
                case 1:
                    return "四川";
                case 2:
                    return "重庆";
                case 3:
                    return "广东";
                case 4:
                    return "广西";
                case 5:
                    return "海南";
                case 6:
                    return "福建";
                case 7:
                    return "湖北";
                case 8:
                    return "哈尔滨";
                case 9:
                    return "辽宁";
                case 10:
                    return "吉林";
                case 11:
                    return "黑龙江";
                case 12:
                    return "北京";
                case 13:
                    return "天津";
                case 14:
                    return "河北";
                case 15:
                    return "内蒙古";
                case 16:
                    return "山东";
                case 17:
                    return "江苏";
                case 18:
                    return "浙江";
                case 19:
                    return "上海";
                case 20:
                    return "安徽";
                case 21:
                    return "江西";
                case 22:
                    return "河南";
                case 23:
                    return "湖南";
                case 24:
                    return "云南";
                case 25:
                    return "贵州";
                case 26:
                    return "青海";
                case 27:
                    return "西藏";
                case 28:
                    return "新疆";
                case 29:
                    return "陕西";
                case 30:
                    return "甘肃";
                case 31:
                    return "宁夏";
                case 32:
                    return "山西";
                case 33:
                    return "香港";
                case 34:
                    return "澳门";
                case 35:
                    return "台湾";
                case 36:
                    return "其它地区";
                default:
                    return "";
            }
        }




    }
}
