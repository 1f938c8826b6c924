/*
 * Defines three use types whose implicit values follow declaration order: Report 0, Base 1, Bill
 * 2.
 */
namespace TelriDor.Web.Models.UserDefine
{
    public enum UserDefineUseType
    {
        Report, Base, Bill
    }
}
