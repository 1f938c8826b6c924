/*
 * Holds one set of custom bill numbering options: an int bill type, a string prefix and fifteen
 * string code slots, Code1 to Code15. The class has only auto-properties and no logic, so any
 * rules for these values are applied wherever it is filled or read.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// 单据编号自定义选项
    /// </summary>
    public class BillCodeOptions
    {
        public int BillType { get; set; }
        public string Prefix { get; set; }
        public string Code1 { get; set; }
        public string Code2 { get; set; }
        public string Code3 { get; set; }
        public string Code4 { get; set; }
        public string Code5 { get; set; }
        public string Code6 { get; set; }
        public string Code7 { get; set; }
        public string Code8 { get; set; }
        public string Code9 { get; set; }
        public string Code10 { get; set; }
        public string Code11 { get; set; }
        public string Code12 { get; set; }
        public string Code13 { get; set; }
        public string Code14 { get; set; }
        public string Code15 { get; set; }
    }
}
