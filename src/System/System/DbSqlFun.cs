/*
 * Database and text helpers for accounts. One builds the next child account-type Id by reading the
 * parent row's child count from Ac_Bas_Account. The other turns a string into a code of one letter
 * per character, using a GB2312 encoding created once when the type loads; that encoding needs the
 * code-pages provider registered first.
 */
using System.Text;

namespace System
{
    public static class DbSqlFun
    {
        /// <summary>
        /// 生成财务科目ID
        /// </summary> 
        public static string CreateAccountTypeId(int acType, string ParId)
        {
            // The query appends SonCount + 1, left-padded with zeros to five digits, to the parent
            // TypeId; e.g. TypeId "1001" with SonCount 7 yields "1001" + "0000" + "8" =
            // "100100008". This call only reads SonCount, so two calls with no change to that row
            // return the same Id.
            var sql = @"    
            SELECT   TypeId + REPLICATE('0', 5 - LEN(SonCount + 1))
                    + CAST(SonCount + 1 AS VARCHAR(5))
            FROM    Ac_Bas_Account
            WHERE  Sid= @Sid AND TypeId = @TypeId AND AcType = @acType ";
            // The lookup is limited to the logged-in company via LoginUserInfo.Sid as well as to
            // the parent Id and account kind.
            return DbManger.Ado.GetString(sql, new { Sid = LoginUserInfo.Sid, TypeId = ParId, acType = acType });
        }

        /// <summary>
        /// 获取指定字符串的拼音码
        /// </summary>
        /// <param name="value">需要转换的字符串</param>
        /// <returns></returns>
        public static string GetPyCode(string value)
        {
            // Null or empty input yields an empty string rather than throwing.
            if (value.IsNullOrEmpty())
            {
                return string.Empty;
            }
            string Tstr = "";
            int iCount = value.Length;
            // Each character is encoded and mapped on its own and the results are concatenated,
            // e.g. "a1" gives "A1".
            for (int i = 0; i <= iCount - 1; i++)
            {
                Tstr = Tstr + GetCharSpellCode(value.Substring(i, 1));
            }
            return Tstr;
        }

        private static readonly Encoding Gb2312 = GetGb2312();

        private static Encoding GetGb2312()
        {
            // GB2312 is not among the encodings available by default on .NET Core, so the
            // code-pages provider is registered before the lookup; this runs once, from the static
            // field initializer.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("GB2312");
        }

        private static string GetCharSpellCode(string CnChar)
        {
            long iCnChar;
            // The ranges below are GB2312 codes, so the char is encoded as GB2312. A one-byte
            // result is returned in upper case.
            byte[] ZW = Gb2312.GetBytes(CnChar);
            if (ZW.Length == 1)
            {
                return CnChar.ToUpper();
            }
            else
            {

                int i1 = ZW[0];
                int i2 = ZW[1];
                // The two bytes form a big-endian number; bytes 0xB0 0xA1 give 176 * 256 + 161 =
                // 45217, the first value mapped to "A".
                iCnChar = i1 * 256 + i2;
            }
            // The ranges run contiguously from 45217 to 55289 and are checked in ascending order;
            // any two-byte value outside that span falls through to "?".
            if ((iCnChar >= 45217) && (iCnChar <= 45252))
            {
                return "A";
            }
            else if ((iCnChar >= 45253) && (iCnChar <= 45760))
            {
                return "B";
            }
            else if ((iCnChar >= 45761) && (iCnChar <= 46317))
            {
                return "C";
            }
            else if ((iCnChar >= 46318) && (iCnChar <= 46825))
            {
                return "D";
            }
            else if ((iCnChar >= 46826) && (iCnChar <= 47009))
            {
                return "E";
            }
            else if ((iCnChar >= 47010) && (iCnChar <= 47296))
            {
                return "F";
            }
            else if ((iCnChar >= 47297) && (iCnChar <= 47613))
            {
                return "G";
            }
            else if ((iCnChar >= 47614) && (iCnChar <= 48118))
            {
                return "H";
            }
            else if ((iCnChar >= 48119) && (iCnChar <= 49061))
            {
                return "J";
            }
            else if ((iCnChar >= 49062) && (iCnChar <= 49323))
            {
                return "K";
            }
            else if ((iCnChar >= 49324) && (iCnChar <= 49895))
            {
                return "L";
            }
            else if ((iCnChar >= 49896) && (iCnChar <= 50370))
            {
                return "M";
            }
            else if ((iCnChar >= 50371) && (iCnChar <= 50613))
            {
                return "N";
            }
            else if ((iCnChar >= 50614) && (iCnChar <= 50621))
            {
                return "O";
            }
            else if ((iCnChar >= 50622) && (iCnChar <= 50905))
            {
                return "P";
            }
            else if ((iCnChar >= 50906) && (iCnChar <= 51386))
            {
                return "Q";
            }
            else if ((iCnChar >= 51387) && (iCnChar <= 51445))
            {
                return "R";
            }
            else if ((iCnChar >= 51446) && (iCnChar <= 52217))
            {
                return "S";
            }
            else if ((iCnChar >= 52218) && (iCnChar <= 52697))
            {
                return "T";
            }
            else if ((iCnChar >= 52698) && (iCnChar <= 52979))
            {
                return "W";
            }
            else if ((iCnChar >= 52980) && (iCnChar <= 53688))
            {
                return "X";
            }
            else if ((iCnChar >= 53689) && (iCnChar <= 54480))
            {
                return "Y";
            }
            else if ((iCnChar >= 54481) && (iCnChar <= 55289))
            {
                return "Z";
            }
            else return ("?");
        }
    }
}
