namespace TelriDor.Web.Config
{
    /// <summary>
    /// Each member carries a display name and a code string through its attribute.
    /// </summary>
    public enum BtypeType
    {
        [TelriDor.EnumDescription("客户", "00001")]
        Customer = 1,
        [TelriDor.EnumDescription("供货商", "00002")]
        Supplier = 2,
    }
}
