namespace TelriDor.Web.DataValidate.Interfaces
{
    /// <summary>
    /// Marks the result a validated request hands back (a bill's result or its model errors).
    /// </summary>
    public interface IDataValidateResult
    {
    }
}
