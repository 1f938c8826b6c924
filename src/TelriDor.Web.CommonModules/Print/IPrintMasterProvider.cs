/*
 * Parameterless Exuecte, spelled as it stands, returns a PrintMasterDataResult, and
 * implementations must use that exact name.
 */
namespace TelriDor.Web.CommonModules.Print
{
    public interface IPrintMasterProvider
    {
        PrintMasterDataResult Exuecte();
    }
}
