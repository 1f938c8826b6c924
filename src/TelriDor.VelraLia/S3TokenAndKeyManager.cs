/*
 * Keeps a process-wide, in-memory list of login bindings and a cache of per-code keys, both held
 * in static fields. RefreshToken replaces the whole binding list. CheckToken finds a binding by
 * code, login and device, expires it after 330 seconds and checks the token through
 * AES.AESDecrypt. RemoveToken drops the bindings for a code and login, and GetKey derives and
 * caches an eight-character key from a code.
 */
using TelriDor.VelraLia.Common;
using TelriDor.VelraLia.Dto.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.VelraLia
{
    /// <summary>
    /// 服务端密钥管理器
    /// </summary>
    public class S3TokenAndKeyManager
    {
        /// <summary>
        /// Token 集合
        /// </summary>
        protected static List<Wlt_Sys_UserLoginBindModel> _serverToken = new List<Wlt_Sys_UserLoginBindModel>();
        /// <summary>
        /// Maps each code, padded to at least eight characters, to its derived key; it is read and
        /// written only under mULock.
        /// </summary>
        protected static Dictionary<string, string> _sercerKey = new Dictionary<string, string>();
        /// <summary>
        /// Guards _serverToken in every method that reads or changes it.
        /// </summary>
        static protected object mLock = new object();
        static protected object mULock = new object();


        /// <summary>
        /// 刷新Token
        /// </summary>
        public static void RefreshToken(List<Wlt_Sys_UserLoginBindModel> l)
        {
            lock (mLock)
            {
                // Clearing and refilling under one lock means a concurrent CheckToken sees either
                // the old list or the full new one, never a partial one.
                _serverToken.Clear();
                foreach (var i in l)
                {
                    _serverToken.Add(i);
                }
            }
        }

        /// <summary>
        /// 验证Token
        /// </summary>
        /// <param name="zTCode"></param>
        /// <param name="deviceID"></param>
        /// <param name="loginID"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static string CheckToken(string zTCode, string deviceID, string loginID, string token)
        {
            IEnumerable<Wlt_Sys_UserLoginBindModel> list;
            lock (mLock)
            {
                // ToList runs the filter inside the lock, so the checks below work on a snapshot;
                // if several bindings match, only the first is checked.
                list = _serverToken.Where(i =>
                {
                    return i.ZTCode == zTCode &&
                    i.LoginID == loginID &&
                    i.DeviceID == deviceID;
                }).ToList();
            }
            if (list.Count() == 0)
            {
                return "Token 不存在";
            }
            Wlt_Sys_UserLoginBindModel current = list.First();
            DateTime loginDate = new DateTime();
            loginDate = Convert.ToDateTime(current.LoginDate);
            DateTime dt = DateTime.Now;
            TimeSpan timeSpan = new TimeSpan(dt.Ticks);
            timeSpan = timeSpan.Subtract(new TimeSpan(loginDate.Ticks));
            // Duration makes the age absolute, so a login date in the future also counts. Example:
            // login at 10:00:00 and now 10:05:31 gives 331 seconds, which expires, while exactly
            // 330 seconds still passes.
            timeSpan = timeSpan.Duration();
            if (timeSpan.TotalSeconds > 330)
            {
                lock (mLock)
                {
                    if (_serverToken.Contains(current))
                    {
                        // Once removed, later checks for this binding return the not-found message
                        // instead.
                        _serverToken.Remove(current);
                    }
                }
                return "Token 已失效";
            }
            // The binding's stored Token is passed as the key, and an empty decryption result is
            // treated as an invalid token.
            if (AES.AESDecrypt(token, current.Token).Length == 0)
            {
                return "Token 已失效";
            }

            // An empty string means success; any other return value is the failure message.
            return string.Empty;
        }

        /// <summary>
        /// 移除Token
        /// </summary>
        /// <param name="zTCode"></param>
        /// <param name="loginID"></param>
        public static void RemoveToken(string zTCode, string loginID)
        {
            lock (mLock)
            {
                // Device is not compared, so bindings for every device of this login are removed;
                // ToList copies the matches first so the list is not changed while it is
                // enumerated.
                IEnumerable<Wlt_Sys_UserLoginBindModel> list = _serverToken.Where(i =>
                {
                    return i.ZTCode == zTCode && i.LoginID == loginID;
                }).ToList();
                foreach (var i in list)
                {
                    _serverToken.Remove(i);
                }
            }
        }
        /// <summary>
        /// 获取预生成key
        /// </summary>
        /// <param name="ztCode"></param>
        /// <returns></returns>
        public static string GetKey(string ztCode)
        {
            lock (mULock)
            {
            if (!_sercerKey.Keys.Contains(ztCode))
            {
                if (ztCode.Length<8)
                {
                    // Example: "AB" becomes "AB000000", and the entry is then stored and returned
                    // under the padded code.
                    while (ztCode.Length<8)
                    {
                        ztCode += "0";
                    }
                }
                  // Takes the first four and last four characters, so "ABCDEFGHIJ" gives
                  // "ABCDGHIJ", and an eight-character code maps to itself.
                  string tmp = ztCode.Substring(0, 4) + ztCode.Substring(ztCode.Length - 4, 4);
                    // Monitor locks are reentrant, so this inner lock on mULock does not block the
                    // thread that already holds it.
                    lock (mULock)
                    {
                        if (!_sercerKey.Keys.Contains(ztCode))
                        {
                            _sercerKey.Add(ztCode, tmp);
                        }
                    }
                   
                
            }
            return _sercerKey[ztCode];
            }
        }
    }
}
