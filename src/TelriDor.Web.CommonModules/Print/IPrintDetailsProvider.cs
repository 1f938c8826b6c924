/*
 * Parameterless Execute returns a PrintDetailsDataResult built by the implementation.
 */
namespace TelriDor.Web.CommonModules.Print
{
    public interface IPrintDetailsProvider
    {
        PrintDetailsDataResult Execute();
    }
}
