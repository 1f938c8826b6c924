/*
 * Contract that builds permission filter strings for a column by base info type. One overload adds
 * queryAsZero, and a brand variant has no type argument; userId defaults to 0 and isFilteringId to
 * true.
 */
using Ac.Model.S3.Enum;

namespace Ac.IBusiness.S3Service
{
    public interface ISqlFunExtensionService
    {
        string PermissionFiltering(string baseInfoTypeId,string columnName,  BaseInfoType type, bool isFilteringId = true,
            int userId = 0);
        string PermissionFiltering(string baseInfoTypeId, string columnName,bool queryAsZero, BaseInfoType type, bool isFilteringId = true,
            int userId = 0);

        string PermissionFilteringBrand(string baseInfoTypeId, string columnName, bool isFilteringId = true);
    }
}
