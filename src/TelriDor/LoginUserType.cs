/*
 * Login client kinds: ERP is 0, App is 1, POS is 2.
 */
namespace TelriDor
{
    public enum LoginUserType
    {
        ERP = 0,
        App = 1,
        POS = 2
    }
}
