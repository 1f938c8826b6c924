namespace TelriDor.Web.CoreModules.UI.Sale.SaleBill.Config
{
    /// <summary>
    /// The bill grid's kind (UserConfigSetting.Gridtype): which of its tax and discount columns it shows,
    /// by the numbers the other bill pages compare it with (1 tax, 2 discount, 4 both).
    /// </summary>
    public enum Gridtype
    {
        YST = 1,
        ST = 2,
        ST_YST = 4
    }
}
