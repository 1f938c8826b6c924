/*
 * Lookup by company id of a dog record with its product, and of its license type.
 */
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK
{
#nullable disable
    /// <summary>
    /// DogInfo
    /// </summary>
    public interface IDogInfo
    {
        DogInfoWithProduct Get(long companyID);

        int LicenseType(long companyID);
    }
}
