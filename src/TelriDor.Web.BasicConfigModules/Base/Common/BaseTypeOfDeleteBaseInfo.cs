/*
 * Ten base record kinds with explicit values 1 to 10, so reordering keeps each number and 0
 * matches no member.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    public enum BaseTypeOfDeleteBaseInfo
    {
        Atype = 1,
        Btype = 2,
        Employee = 3,
        Ptype = 4,
        Stock = 5,
        Ltype = 6,
        Department = 7,
        Bas_AreaType = 8,
        Stype = 9,
        Ac_CashMoneyItems = 10
    }
}
