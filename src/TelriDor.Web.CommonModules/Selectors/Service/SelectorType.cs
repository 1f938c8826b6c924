/*
 * Ten selector kinds, implicitly numbered from Ptype at 0 to QCItem at 9; inserting or reordering
 * members shifts the numbers of later ones.
 */
namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public enum SelectorType
    {
        Ptype,
        PtypeCategory,
        PtypeBrand,
        Btype,
        Etype,
        Ktype,
        Dtype,
        AreaType,
        WorkShop,
        QCItem
    }
}
