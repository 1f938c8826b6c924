namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    /// <summary>
    /// One contact of a partner as ReceiverAddOrEdit.Save posts it: a row of Bas_BType_LinkMan with
    /// the receiving address the waybill reads (province, city, area).
    /// </summary>
    public class ReceiverInput
    {
        public string LinkMan { get; set; }
        public int LinkSex { get; set; }
        public string LinkBirthDay { get; set; }
        public string LinkJob { get; set; }
        public string LinkCall { get; set; }
        public string LinkTel { get; set; }
        public string LinkMobile { get; set; }
        public string LinkPost { get; set; }
        public string LinkAddress { get; set; }
        public string LinkEmail { get; set; }
        public string LinkComment { get; set; }
        public string ProvinceName { get; set; }
        public string CityName { get; set; }
        public string ExpAreaName { get; set; }
    }
}
