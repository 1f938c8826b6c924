/*
 * Checks the Remarks value of an imported row. An optional byte-length limit is tested first, then
 * a fixed set of forbidden characters, and the first error message or an empty string is returned.
 */
using System;
using System.Text;
using TelriDor.DbConnection;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class CharProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {

        public CharProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }

        /// <summary>
        /// 备注长度检查
        /// </summary>
        /// <param name="row"></param>
        /// <param name="charLength">字符长度</param>
        /// <returns></returns>
        public string Process(Galbenia.Web.Script.IHashObject row, int charLength = 0)
        {
            // 1. 长度检查
            string s = row.GetValue("Remarks", "");
            // The length is the byte count under Encoding.Default, not the character count, so the
            // limit depends on that encoding; the message assumes a Chinese character takes two.
            int nlength = System.Text.Encoding.Default.GetBytes(s).Length;

            // A charLength of 0, the default, or below turns the length check off.
            if (charLength>0&& nlength > charLength)
            {
                return "备注不能超过" + charLength + "个字符，一个汉字算两个字符";
            }
            // 2. 特殊字符
            if (s.Trim().Contains(@"\") ||
                s.Trim().Contains("[") ||
                s.Trim().Contains("'") ||
                s.Trim().Contains("<") ||
                s.Trim().Contains(">") ||
                s.Trim().Contains("×") ||
                s.Trim().Contains("&") ||
                s.Trim().Contains("]") ||
                s.Trim().Contains("%") ||
                s.Trim().Contains("\"") ||
                s.Trim().Contains("я"))
            {
                return "备注中不能包含特殊字符[''\"\\<>×&]%я";
            }

            return "";
        }
    }
}
