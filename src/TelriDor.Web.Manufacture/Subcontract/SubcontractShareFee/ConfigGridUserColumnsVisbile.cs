namespace TelriDor.Web.Manufacture.Subcontract.SubcontractShareFee
{
    /// <summary>
    /// A grid column's right for the user, as the grid config rows store it: 不能见 0, 仅看见 1, 看见，可打印 2
    /// </summary>
    public enum ConfigGridUserColumnsVisbile
    {
        NoVisible = 0,
        Visible = 1,
        VisiblePrint = 2
    }
}
