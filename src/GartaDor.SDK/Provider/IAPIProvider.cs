/*
 * Declares the server-facing calls for dog information, plus URL binding, the server date, a test
 * flag and access-token retrieval. Most take an API entity and return a response type, and several
 * come in plain and V20 or _20 variants with identical signatures.
 */
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK.Provider
{
    public interface IAPIProvider
    {
        string BindUrl(string url);
        DogInfoResponse ActiveDog_V20(DogInfo_ActiveApi_Entity entity);
        DogInfoResponse ActiveDog(DogInfo_ActiveApi_Entity entity);
        string GetServerDate();
        DogInfoResponse VerificaDogInfo(DogInfo_VerificaApi_Entity entity);
        DogInfoResponse VerificaDogInfo_20(DogInfo_VerificaApi_Entity entity);
        int IsTest();
        ClearDogIdentity_Response ClearDogIdentity(ClearDogIdentity_API_Entity entity);
        DogInfoResponse UpdateDogInfo(UpdateDogInfo_API_Entity entity);
        DogInfoResponse UpdateDogInfo_V20(UpdateDogInfo_API_Entity entity);
        DogInfoStatus_Response DogInfoStatus(DogInfoStatus_API_Entity entity);
        string GetAccessToken(AccessToken_Entity entity);
    }
}
