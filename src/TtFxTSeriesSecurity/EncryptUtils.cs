/*
 * Encrypts and decrypts strings with Rijndael under a fixed IV and a caller-supplied key, builds
 * uppercase-hex MD5 signatures, and reads the account database name from a local settings file.
 * The dictionary overload of AESEncrypt takes its key from CreateSign, so a 32-character hex
 * digest becomes a 32-byte key. The settings path runs GetConfigCacheEntity, then
 * GetFileConnectionEntity, Decrypt, an XML parse and GetValue, and the result is kept in
 * connectionCache. The two connection-string methods return their input unchanged, and
 * TtFxTSeriesSecurity passes strings through them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using System.Xml;
using Galbenia.Web.Script;
using System.Collections.Concurrent;

namespace TtFxTSeriesSecurity
{
    public class EncryptUtils
    {
        #region 初始化变量
        /// <summary>
        /// 初始化向量
        /// </summary>
        private static string IV
        {
            // Both the encryptor and the decryptor get the UTF-8 bytes of this text, so ciphertext
            // only round-trips through these two methods. With Rijndael's default 128-bit block,
            // the encoded IV must be exactly 16 bytes.
            get { return "L+\\~f4,Ir)b$=pkf"; }
        }
        #endregion

        /// <summary>
        /// AES加密算法
        /// </summary>
        /// <param name="plainStr">明文字符串</param>
        /// <returns>字符串</returns>
        public static string AESEncrypt(string plainStr, string Key)
        {
            // The key is the UTF-8 encoding and must come to 16, 24 or 32 bytes. For example, a
            // 32-character CreateSign digest gives a 256-bit key. A null argument throws here,
            // outside the try.
            byte[] keyBArray = Encoding.UTF8.GetBytes(Key);
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(IV);
            byte[] toEncryptArrayn = Encoding.UTF8.GetBytes(plainStr);

            // Stays null when anything inside the try fails, such as a bad key length, because the
            // catch is empty.
            string strre = null;
            // The defaults are CBC and PKCS7, so 5 plaintext bytes become 16 bytes (24 Base64
            // characters), and 16 bytes become 32 because a full padding block is added.
            System.Security.Cryptography.Rijndael aes = System.Security.Cryptography.Rijndael.Create();
            try
            {

                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream ctream = new CryptoStream(mStream, aes.CreateEncryptor(keyBArray, toEncryptArray), CryptoStreamMode.Write))
                    {
                        ctream.Write(toEncryptArrayn, 0, toEncryptArrayn.Length);
                        ctream.FlushFinalBlock();
                        //采用base64编码进行encrypt
                        strre = Convert.ToBase64String(mStream.ToArray());
                    }
                }
            }
            catch
            { }
            aes.Clear();
            return strre;
        }

        /// <summary>
        /// 使用给定的Key加密指定字符串
        /// </summary>
        /// <param name="Params">密钥字典(加密时只用到键值，值并不参与加密,此参数用于生成加密密钥Key)</param>
        /// <param name="plainStr">待加密字符串</param>
        /// <param name="returnNull">空字符串是否返回null(true返回null,false返回String.Empty)</param>
        /// <returns>加密后的字符串</returns>
        public static string AESEncrypt(Dictionary<string, string> Params, string plainStr, bool returnNull)
        {
            // The key is CreateSign with an empty secret and no trailing secret, and its 32 hex
            // characters serve as the AES key.
            string key = CreateSign(Params, "", false);
            string encryptResult = AESEncrypt(plainStr, key);
            // When returnNull is false, a failed encryption yields String.Empty instead of null.
            return returnNull ? encryptResult : (encryptResult ?? String.Empty);
        }

        /// <summary>
        /// AES解密算法
        /// </summary>
        /// <param name="encryptStr">密文字符串</param>
        /// <returns>字符串</returns>
        public static string AESDecrypt(string encryptStr, string Key)
        {
            byte[] keyBArray = Encoding.UTF8.GetBytes(Key);
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(IV);
            // Text that is not Base64 throws FormatException here, outside the try, so it reaches
            // the caller unchanged.
            byte[] toEncryptArrayn = Convert.FromBase64String(encryptStr);
            string strre = null;
            System.Security.Cryptography.Rijndael aes = System.Security.Cryptography.Rijndael.Create();
            try
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream ctream = new CryptoStream(mStream, aes.CreateDecryptor(keyBArray, toEncryptArray), CryptoStreamMode.Write))
                    {
                        ctream.Write(toEncryptArrayn, 0, toEncryptArrayn.Length);
                        // The padding is checked and removed here, so a wrong key or truncated
                        // ciphertext usually fails at this step.
                        ctream.FlushFinalBlock();
                        strre = Encoding.UTF8.GetString(mStream.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are rethrown as a plain Exception carrying only the message, so callers
                // cannot catch a CryptographicException by type.
                throw new Exception(e.Message);
            }
            aes.Clear();
            return strre;
        }

        /// <summary>
        /// 使用给定的Key解密指定字符串
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="encryptStr">待解密字符串</param>
        /// <param name="returnNull">空字符串是否返回null(true返回null,false返回String.Empty)</param>
        /// <returns>解密后的字符串</returns>
        public static string AESDecrypt(string key, string encryptStr, bool returnNull)
        {
            // The key comes first here, the opposite of the two-argument overload, and the order
            // is swapped when forwarding.
            string decryptResult = AESDecrypt(encryptStr, key);
            return returnNull ? decryptResult : (decryptResult ?? String.Empty);
        }

        /// <summary>
        /// 签名生成算法
        /// </summary>
        /// <param name="txtParams">待签名字符串</param>
        /// <returns>签名</returns>
        public static string CreateSign(string txtParams)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] t = md5.ComputeHash(Encoding.UTF8.GetBytes(txtParams.ToString()));
            StringBuilder md5str = new StringBuilder();
            for (int i = 0; i < t.Length; i++)
            {
                // The "X" format gives uppercase hex without padding, so byte 10 becomes "A". The
                // check pads it to "0A", keeping two characters per byte and a 32-character
                // result.
                string temp = t[i].ToString("X");
                if (temp.Length == 1)
                {
                    md5str.Append("0");
                }
                md5str.Append(temp);
            }
            return md5str.ToString();
        }

        /// <summary>
        /// 签名生成算法
        /// </summary>
        /// <param name="txtParams">参数字典</param>
        /// <param name="secret">签名密钥</param>
        /// <param name="qhs">是否前后加密钥</param>
        /// <returns>签名</returns>
        public static string CreateSign(Dictionary<string, string> txtParams, string secret, bool qhs)
        {
            Dictionary<string, string> dicTxtParams = new Dictionary<string, string>();
            txtParams = dicTxtParams;
            IEnumerator<KeyValuePair<string, string>> iep = txtParams.GetEnumerator();
            // The text to hash starts with secret.
            StringBuilder sb = new StringBuilder(secret);
            while (iep.MoveNext())
            {
                // Pairs with a null or empty key or value are skipped. The rest are joined as key
                // then value with no separator, in Dictionary enumeration order (not sorted).
                string k = iep.Current.Key;
                string v = iep.Current.Value;
                //获取非空的参数进行拼接
                if (!String.IsNullOrEmpty(k) && !String.IsNullOrEmpty(v))
                    sb.Append(k).Append(v);
            }
            // With qhs true, secret "s" and a pair "a","1" hash "sa1s". With qhs false they hash
            // "sa1".
            if (qhs)
            {
                //计算签名和时需要在前后加密钥串
                sb.Append(secret);
            }
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] t = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
            StringBuilder md5str = new StringBuilder();
            for (int i = 0; i < t.Length; i++)
            {
                string temp = t[i].ToString("X");
                if (temp.Length == 1)
                {
                    md5str.Append("0");
                }
                md5str.Append(temp);
            }
            return md5str.ToString();
        }

        /// <summary>
        /// 返回传入的系统库连接字符串
        /// </summary>
        /// <param name="encrySysdataDbStr"></param>
        /// <returns></returns>
        public static string descSysdataDbConnectionString(string encrySysdataDbStr)
        {
            // Returns the argument as is, including null, as does the current-database variant
            // below.
            return encrySysdataDbStr;
        }

        /// <summary>
        /// 返回传入的当前账套库连接字符串
        /// </summary>
        /// <param name="encryCurrentDbStr"></param>
        /// <returns></returns>
        public static string descCurrentDbConnectionString(string encryCurrentDbStr)
        {
            return encryCurrentDbStr;
        }

        /// <summary>
        /// 获取当前连接账套数据库名称
        /// </summary>
        /// <returns></returns>
        private static string getEntryMasterDbName()
        {
            // Any failure falls back to the fixed name in the catch. An entry whose DBName is
            // empty is returned empty, not replaced.
            try
            {
                ConnectionEntity entry = GetConfigCacheEntity();
                return entry.DBName;
            }
            catch
            {
                return "fxmasterdb";
            }
        }

        #region 配置文件处理
        /// <summary>
        /// 配置文件处理缓存
        /// </summary>
        protected static readonly ConcurrentDictionary<string, ConnectionEntity> connectionCache = new ConcurrentDictionary<string, ConnectionEntity>();

        /// <summary>
        /// 获取配置文件中连接串对象
        /// </summary>
        /// <returns>组装好的连接串对象</returns>
        private static ConnectionEntity GetConfigCacheEntity()
        {
            // One fixed key means the whole process shares a single entry. GetOrAdd may run the
            // factory more than once on concurrent first calls but stores one result. Edits to the
            // file are not seen while that entry stays cached.
            string configKey = "loadConfigConnection";
            return connectionCache.GetOrAdd(configKey, key => { return GetFileConnectionEntity(); });
        }

        /// <summary>
        /// 获取配置文件的连接串字符串
        /// </summary>
        /// <returns>已解密的连接串</returns>
        private static ConnectionEntity GetFileConnectionEntity()
        {
            ConnectionEntity entry = new ConnectionEntity();
            if (!isExists())
            {
                entry.DBName = "";
            }

            // Points to a Script folder under the parent of the application base directory.
            // isExists builds the same path.
            string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\Script\acs.dat");
            // A missing or unreadable file yields an empty string, so LoadXml throws and the catch
            // returns a fresh entry whose DBName is null.
            string decryinfo = Decrypt(FilePath);
            if (string.IsNullOrWhiteSpace(decryinfo))
            {
                entry.DBName = "";
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(decryinfo);

                // The root element must be Config with a Connection child. If it is absent,
                // GetValue dereferences null and the catch returns a blank entry.
                XmlNode cNode = doc.SelectSingleNode(@"Config/Connection");
                if (cNode == null)
                {
                    entry.DBName = "";
                }
                entry.DBName = GetValue(cNode, "dbname");
                if (string.IsNullOrWhiteSpace(entry.DBName))
                {
                    entry.DBName = "";
                }
            }
            catch
            {
                // Drops any partly filled entry, so a parse failure yields an object with every
                // field at its default, and that object is what gets cached.
                entry = new ConnectionEntity();
            }

            return entry;
        }

        /// <summary>
        /// 读取属性节点值
        /// </summary>
        /// <param name="node">父节点</param>
        /// <param name="key">属性名称</param>
        /// <returns>属性值</returns>
        private static string GetValue(XmlNode node, string key)
        {
            XmlAttribute attribute = node.Attributes[key];
            if (attribute == null)
            {
                return string.Empty;
            }
            return attribute.Value ?? String.Empty;
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <returns>true-是;false-否</returns>
        private static bool isExists()
        {
            string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\Script\acs.dat");
            return File.Exists(FilePath);
        }

        /// <summary>
        /// 解密文件内容
        /// </summary>
        /// <param name="datFileName">待解密文件名称</param>
        /// <returns>解密之后的字符串</returns>
        private static string Decrypt(string datFileName)
        {
            try
            {
                if (File.Exists(datFileName))
                {
                    byte[] buffer;
                    //解密
                    using (var fsr = new FileStream(Path.GetFullPath(datFileName), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        buffer = new byte[fsr.Length];
                        fsr.Read(buffer, 0, buffer.Length);
                    }
                    int count = buffer.Length;
                    // Only bytes before the first carriage return (13) are kept. With no carriage
                    // return, the whole buffer is used.
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        if (buffer[i] == 13)
                        {
                            count = i;
                            break;
                        }
                    };
                    for (int i = 0; i < count; i++)
                    {
                        var b = buffer[i];
                        // XOR with 128 flips each byte's high bit, for example 0xC1 becomes 0x41.
                        // Applying it again restores the byte.
                        buffer[i] = (byte)(b ^ 128);
                    }
                    // Encoding.Default depends on the machine's code page on .NET Framework.
                    return Encoding.Default.GetString(buffer, 0, count);
                }
                return string.Empty;
            }
            catch
            {
                // Any IO or decoding error becomes an empty string, which the caller handles like
                // a missing file.
                return string.Empty;
            }
        }
        #endregion

    }
}
