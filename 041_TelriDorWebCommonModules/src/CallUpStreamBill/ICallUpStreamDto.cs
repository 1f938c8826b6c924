namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// The header of a called-up source bill, with its detail rows, as a call-up data provider returns it.
    /// </summary>
    public interface ICallUpStreamDto
    {
    }

    /// <summary>
    /// A detail row of a called-up source bill.
    /// </summary>
    public interface ICallUpStreamDetailsDto
    {
    }
}
