/*
 * Two-valued choice between OC_Division and OC_Multiplication.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{      
    public enum CalcType
    {
        OC_Division,
        OC_Multiplication
    }
}
