namespace GartaDor.SDK.Provider
{
    /// <summary>
    /// Holds only the ID and secret, a subset of IEntitySecurity's members.
    /// </summary>
    public interface IApiConfiguration
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        string AppID { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        string AppSecret { get; set; }
    }
}
