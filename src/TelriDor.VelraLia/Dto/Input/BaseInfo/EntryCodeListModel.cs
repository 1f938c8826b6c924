namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// One barcode and whether it is the default one.
    /// </summary>
    public class EntryCodeListModel
    {
        /// <summary>
        /// 条码值
        /// </summary>
        public string EntryCode { get; set; }

        /// <summary>
        /// 是否默认条码值
        /// </summary>
        public string IsDefaultEntryCode { get; set; }
    }
}
