namespace Ac.Model.Enum.Asset
{
    /// <summary>
    /// 资产变动单的变动类型 (Ac_Bill_Asset_Change.ChangeType): 1 维护资料 keeps department, location
    /// and allocation account; 2 修改资产属性 keeps the depreciation settings and makes no voucher.
    /// </summary>
    [global::System.Serializable]
    public enum AssetChangeType : byte
    {
        /// <summary>
        /// 维护资料
        /// </summary>
        MaintainData = 1,
        /// <summary>
        /// 修改资产属性
        /// </summary>
        ModifyProperty = 2
    }
}
