/*
 * Builds a string of letter-digit pairs from a seed. Each pass appends one uppercase A–Z letter
 * and then one 0–9 digit, so a length of 3 gives six characters. The same length and seed give the
 * same text on one runtime.
 */
using System;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill
{
    public class RandomStringGenerator
    {

        /// <summary>
        /// A length of zero returns an empty string. A negative length throws when the
        /// StringBuilder capacity is set.
        /// </summary>
        public static string GenerateRandomString(int length, int seed)
        {
            // 创建 Random 实例，使用传入的随机种子
            Random random = new Random(seed);

            // 创建 StringBuilder 用于构建结果字符串
            StringBuilder result = new StringBuilder(length);

            // 生成指定长度的结果字符串
            for (int i = 0; i < length; i++)
            {
                // 随机选择字母
                char randomChar = (char)random.Next('A', 'Z' + 1);
                result.Append(randomChar);

                // 随机选择数字
                int randomDigit = random.Next(0, 10);
                // Next excludes its upper bound, so 10 here, like 'Z' + 1 above, keeps 9 and Z
                // reachable.
                result.Append(randomDigit);
            }

            return result.ToString();

        }
    }
}
