/*
 * A shared validation contract in which every member returns void. The detail and end checks take
 * both IsCruxDataModify and IsPreSaveCheck, while the index check takes only the first.
 */
namespace TelriDor.Web.VipModules.Core.Common.Validation
{
    public interface IDomainValidator
    {
        void ProcessValidation();

        void CheckBillIndex(bool IsCruxDataModify);

        void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck);

        void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck);

        void BeforeSaveIndexValidate();

        void PassProcessValidation();
    }
}
