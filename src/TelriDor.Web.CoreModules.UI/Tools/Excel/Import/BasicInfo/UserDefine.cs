/*
 * Groups one module's user-defined columns by type (combo, text, number); the lists start empty,
 * so callers can add to them without null checks.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class UserDefine
    {
        public int ConfigModule { get; set; }
        public List<UserDefineColumn> CombineUdList { get; set; } = new List<UserDefineColumn>();
        public List<UserDefineColumn> TextUdList { get; set; } = new List<UserDefineColumn>();
        public List<UserDefineColumn> NumberUdList { get; set; } = new List<UserDefineColumn>();
    }
}
