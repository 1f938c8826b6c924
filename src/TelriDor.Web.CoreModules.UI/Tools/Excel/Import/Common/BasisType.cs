/*
 * Two-valued choice between OC_Division and OC_Multiplication.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{      
    public enum BasisType
    {
        OC_Division,
        OC_Multiplication
    }
}
