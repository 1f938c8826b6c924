/*
 * Gives voucher records the fixed number 1 and asset records the number 2.
 */
namespace Ac.Model.Enum { 
    public enum FileBusinessType
    {
        Voucher = 1,
        Asset = 2,
    }
}
