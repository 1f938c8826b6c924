/*
 * Two-member enum, OC_Division 0 and OC_Multiplication 1, matching CalcType's numbering in the
 * bill import namespace.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{
    public enum BasisType
    {
        OC_Division =0,
        OC_Multiplication =1
    }
}
