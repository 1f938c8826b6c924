/*
 * Maps a dotted IPv4 string to a country and area by searching a binary database held in memory,
 * unpacked from the first entry of an embedded zip resource. The static constructor loads the
 * bytes, then reads two little-endian header offsets that bound an index of 7-byte records, which
 * must be sorted by start IP for the binary search. SearchIPLocation checks a synchronized cache,
 * DoSearchIPLocation parses the octets, LocateIP binary-searches the index for a location record,
 * and GetIPLocation follows its redirect bytes to the country and area strings. Every reader
 * indexes the one static buffer.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;


namespace Galbenia.Web.Common
{
    public static class IPSearcher
    {
        /// <summary>
        /// 字节选项模式1：指示重定向后仍是重定向
        /// </summary>
        const byte REDIRECT_MODE_1 = 0x01;
        /// <summary>
        /// 字节选项模式2：指示重定向后不是重定向
        /// </summary>
        const byte REDIRECT_MODE_2 = 0x02;
        /// <summary>
        /// One index record is a 4-byte start IP plus a 3-byte record offset; GetMiddleOffset and
        /// LocateIP move through the index in these units.
        /// </summary>
        const int IP_RECORD_LENGTH = 7;
        const string cUnknownCountry = "未知国家";
        const string cUnknownArea = "未知地区";

        static Encoding GBKEncoding = Encoding.GetEncoding("GBK");

        static byte[] buffer;
        static long ipBegin; // 文件中起始IP的开始位置
        static long ipEnd; // 文件中结束IP的开始位置

        /// <summary>
        /// Keyed by the exact input string, so different spellings of one address are cached
        /// separately; unknown results are cached as well.
        /// </summary>
        static Hashtable cache = Hashtable.Synchronized(new Hashtable());

        static IPSearcher()
        {
            LoadData();

            ipBegin = ReadLong4(0);
            ipEnd = ReadLong4(4);
        }

        /// <summary>
        /// Reads only the first zip entry into buffer and returns. A single Read call must deliver
        /// the entry's full size, otherwise InvalidDataException is thrown, as it also is when the
        /// archive has no entry.
        /// </summary>
        private static void LoadData()
        {
            Stream stream = Assembly.GetExecutingAssembly().
                GetManifestResourceStream("Galbenia.Web.Extensions.Resources.IP.dat.zip");
            using (stream)
            {
                using (ZipInputStream zipStream = new ZipInputStream(stream))
                {
                    while (true)
                    {
                        ZipEntry entry = zipStream.GetNextEntry();
                        if (entry == null)
                        {
                            break;
                        }
                        buffer = new byte[entry.Size];
                        int size = zipStream.Read(buffer, 0, buffer.Length);
                        if (size != entry.Size)
                        {
                            throw new InvalidDataException();
                        }

                        return;
                    }
                }
            }
            throw new InvalidDataException();
        }

        #region ======Private Util Method
        /// <summary>
        /// Null, empty, non-four-part or unlocatable input yields the unknown texts, so this never
        /// returns null. Each part goes through int.Parse, which throws on non-numeric text, and is
        /// masked to its low 8 bits, e.g. "300" becomes 44 (300 - 256).
        /// </summary>
        private static IPLocation DoSearchIPLocation(string ip)
        {
            IPLocation ipLocation = null;
            if (!string.IsNullOrEmpty(ip))
            {
                string[] strs = ip.Split('.');
                if (strs.Length == 4)
                {
                    byte[] ips = new byte[4];
                    for (int i = 0; i < ips.Length; i++)
                    {
                        ips[i] = (byte)(int.Parse(strs[i]) & 0xff);
                    }
                    long p = LocateIP(ips);
                    if (p != -1)
                    {
                        ipLocation = GetIPLocation(p);
                    }
                }
            }
            if (ipLocation == null)
            {
                ipLocation = new IPLocation();
                ipLocation.Area = cUnknownArea;
                ipLocation.Country = cUnknownCountry;
            }
            return ipLocation;
        }
        public static string GetIPLocation(string ip) 
        {
            return SearchIPLocation(ip).ToString();
        }
        /// <summary>
        /// Reading and storing are two separate steps on the synchronized table, so two threads may
        /// compute the same entry; the later store overwrites it with an equal result.
        /// </summary>
        public static IPLocation SearchIPLocation(string ip)
        {
            IPLocation ipInfo = (IPLocation)cache[ip];
            if (ipInfo == null)
            {
                ipInfo = DoSearchIPLocation(ip);
                cache[ip] = ipInfo;
            }
            return ipInfo;
        }
        /// <summary>
        /// offset points at the record's 4-byte end IP, and the byte after it selects one of three
        /// layouts for the country and area.
        /// </summary>
        private static IPLocation GetIPLocation(long offset)
        {
            IPLocation ipInfo = new IPLocation();
            long p = offset + 4;
            byte b = buffer[p];
            p++;

            if (b == REDIRECT_MODE_1)
            {
                // 国家重定向模式１
                // [IP][0x01][国家和地区信息的绝对偏移地址] -> [国家重定向模式２] | [字符串] || [地区信息]
                long newp = ReadLong3(p);
                // The country block may itself begin with mode 2; then the country is one more
                // pointer away and the area follows that 4-byte block at newp + 4.
                b = buffer[newp];
                p = newp + 1;
                if (b == REDIRECT_MODE_2)
                {
                    ipInfo.Country = ReadString(ReadLong3(p));
                    p = newp + 4;
                }
                else
                {
                    int delta;
                    // delta is the string length without its zero terminator, so the area starts
                    // at newp + delta + 1.
                    ipInfo.Country = ReadString(newp, out delta);
                    p = newp + delta + 1;
                }
                ipInfo.Area = ReadArea(p);
            }
            else if (b == REDIRECT_MODE_2)
            {
                // 国家重定向模式２
                // [IP][0x02][指向国家名的绝对偏移地址] -> [字符串][地区重定向][指向地区名的绝对偏移地址][地区表示继续]
                ipInfo.Country = ReadString(ReadLong3(p));
                ipInfo.Area = ReadArea(offset + 8);
            }
            else
            {
                // No redirect: step back so the byte just read is treated as the first byte of the
                // inline country string.
                p--;
                int delta;
                ipInfo.Country = ReadString(p, out delta);
                ipInfo.Area = ReadArea(p + delta + 1);
            }

            return ipInfo;
        }
        /// <summary>
        /// Area text is either inline or behind a mode 1 or 2 byte and a 3-byte pointer; a zero
        /// pointer gives the unknown-area text.
        /// </summary>
        private static string ReadArea(long offset)
        {
            byte b = buffer[offset];
            if (b == REDIRECT_MODE_1 || b == REDIRECT_MODE_2)
            {
                long p = ReadLong3(offset + 1);
                if (p == 0)
                    return cUnknownArea;
                else
                {
                    return ReadString(p);
                }
            }
            else
            {
                return ReadString(offset);
            }
        }
        private static string ReadString(long offset)
        {
            int delta;
            return ReadString(offset, out delta);
        }
        /// <summary>
        /// Copies bytes from offset up to the first zero into a 256-byte scratch array and decodes
        /// them as GBK. bytes receives the count without the terminator; a zero byte at offset
        /// gives an empty string and bytes = 0.
        /// </summary>
        private static string ReadString(long offset, out int bytes)
        {
            byte[] gbkWordBytes = new byte[256];
            bytes = 0;
            bytes = 0;
            gbkWordBytes[bytes] = buffer[offset + bytes];
            while (gbkWordBytes[bytes] != 0)
            {
                gbkWordBytes[++bytes] = buffer[offset + bytes];
            }
            if (bytes > 0)
                return GBKEncoding.GetString(gbkWordBytes, 0, bytes);
            return string.Empty;
        }
        /// <summary>
        /// Returns -1 when ip sorts before the first index entry or above the end IP of the record
        /// found; other results are offsets that GetIPLocation reads.
        /// </summary>
        private static long LocateIP(byte[] ip)
        {
            // 确定左边界
            long p = 0;

            byte[] beginIP = new byte[4];
            // 将这个东西确定为数字
            ReadIP(ipBegin, beginIP);

            // 检查这个IP在这个数据库的下限附近
            int beginComp = CompareIP(ip, beginIP);
            if (beginComp == 0)
                return ipBegin;
            else if (beginComp < 0)
                return -1;

            long i = ipBegin;
            long j = ipEnd;
            while (i < j)
            {
                p = GetMiddleOffset(i, j);
                // 找到中值的实际位置
                ReadIP(p, beginIP);
                beginComp = CompareIP(ip, beginIP);
                // A larger ip moves the left edge up. A smaller one moves j down; the midpoint
                // equals j only when i and j are adjacent (see GetMiddleOffset), so j steps back
                // one record and the loop ends with p = i.
                if (beginComp > 0)
                    i = p;
                else if (beginComp < 0)
                {
                    if (p == j)
                    {
                        j -= IP_RECORD_LENGTH;
                        p = j;
                    }
                    else
                    {
                        j = p;
                    }
                }
                else
                    return ReadLong3(p + 4);
            }

            // Here p is the closest index record whose start IP is not above ip; follow its
            // pointer and accept only if ip does not exceed the end IP stored at that record's
            // start.
            p = ReadLong3(p + 4);
            ReadIP(p, beginIP);
            beginComp = CompareIP(ip, beginIP);
            if (beginComp <= 0)
                return p;

            return -1;
        }

        #endregion

        #region Inner debug test
        /// <summary>
        /// Debug helper: writes each start IP from ipBegin up to but not including ipEnd with its
        /// location to IP.txt, then prints elapsed milliseconds and the count of records read
        /// without an exception.
        /// </summary>
        internal static void Dump()
        {
            int start = Environment.TickCount;
            int count = 0;
            StringBuilder sb = new StringBuilder();
            byte[] ipbeginBuffer = new byte[4];
            for (long i = ipBegin; i < ipEnd; i += IP_RECORD_LENGTH)
            {
                ReadIP(i, ipbeginBuffer);
                
                string ipbegin = IP2Str(ipbeginBuffer);
                try
                {
                    string s = GetIPLocation(ReadLong3(i + 4)).ToString();
                    sb.Append(ipbegin).Append(": ").AppendLine(s);
                    count++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ipbegin + " " + ex.Message);
                }
            }
            Console.WriteLine("费时：" + (Environment.TickCount - start));
            Console.WriteLine("有效记录数：" + count);
            File.WriteAllText("IP.txt", sb.ToString(), Encoding.Default);
        }
        internal static void TestSpeed()
        {
            int start = Environment.TickCount;
            for (int i = 0; i < 100000; i++)
            {
                GetIPLocation("61.139.2.69");
            }
            Console.WriteLine("费时：" + (Environment.TickCount - start));
        }

        static string IP2Str(byte[] b4)
        {
            string[] s = new string[4];
            for (int i = 0; i < s.Length; i++)
            {
                s[i] = b4[i].ToString();
            }
            return string.Join(".", s);
        }
        static uint IP2Int(byte[] b4)
        {
            uint result = b4[0];
            result |= (uint)(b4[1]) << 8;
            result |= (uint)(b4[2]) << 16;
            result |= (uint)(b4[3]) << 24;
            return result;
        }
        #endregion

        #region Big-Small-Endian conversion
        /// <summary>
        /// IPs are stored little-endian; reversing puts the first octet at ip[0], e.g. bytes 04 03
        /// 02 01 read as {1,2,3,4}, matching the order DoSearchIPLocation builds.
        /// </summary>
        static void ReadIP(long offset, byte[] ip)
        {
            for (int i = 0; i < 4; i++)
            {
                ip[i] = buffer[offset + 3 - i];
            }
        }
        static int CompareIP(byte[] ip, byte[] beginIP)
        {
            for (int i = 0; i < 4; i++)
            {
                int r = CompareByte(ip[i], beginIP[i]);
                if (r != 0)
                    return r;
            }
            return 0;
        }
        static int CompareByte(byte byte1, byte byte2)
        {
            if ((byte1 & 0xff) > (byte2 & 0xff))
                return 1;
            else if ((byte1 ^ byte2) == 0)
                return 0;
            else
                return -1;
        }

        /// <summary>
        /// Little-endian unsigned 32-bit read; the masks stop the int shifts from sign-extending,
        /// so bytes 00 00 00 80 give 0x80000000, not a negative value.
        /// </summary>
        static long ReadLong4(long offset)
        {
            long ret = 0;
            ret |= buffer[offset] & 0xFF;
            ret |= (buffer[offset + 1] << 8) & 0xFF00;
            ret |= (buffer[offset + 2] << 16) & 0xFF0000;
            ret |= (buffer[offset + 3] << 24) & 0xFF000000;
            return ret;
        }

        static long ReadLong3(long offset)
        {
            long ret = 0;
            ret |= buffer[offset] & 0xFF;
            ret |= (buffer[offset + 1] << 8) & 0xFF00;
            ret |= (buffer[offset + 2] << 16) & 0xFF0000;
            return ret;
        }
        #endregion

        /// <summary>
        /// Steps half the records from begin, rounded down but at least one, so results stay on
        /// record boundaries: begin 100, end 170 gives 10 records, half 5, offset 135; begin 100,
        /// end 107 gives 0, raised to 1, offset 107, which equals end.
        /// </summary>
        private static long GetMiddleOffset(long begin, long end)
        {
            long records = (end - begin) / IP_RECORD_LENGTH;
            records >>= 1;
            if (records == 0) records = 1;
            return begin + records * IP_RECORD_LENGTH;
        }
    }

    public class IPLocation
    {
        public string Country;
        public string Area;

        /// <summary>
        /// Joins trimmed country and area with a space, leaving out the area when it equals the one
        /// literal compared here; Country and Area must both be non-null.
        /// </summary>
        public override string ToString()
        {
            string ret = Country.Trim();
            if (Area != " CZ88.NET")
            {
                ret += " " + Area.Trim();
            }
            return ret;
        }
    }
}
