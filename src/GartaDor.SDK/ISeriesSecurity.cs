/*
 * Declares the dog-information operations that ISeriesSecurityManager.Apply hands back for a
 * configuration, each reporting its outcome as a SeriesSecurityResult.
 */
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK
{
    public interface ISeriesSecurity
    {
        SeriesSecurityResult ActiveDog(DogInfoEntity_ActiveDto entity);
        SeriesSecurityResult VerificaDogInfo(VerificaDogInfoDto dto);
        SeriesSecurityResult ClearDogIdentity(ClearDogIdentity_Dto entity);
        /// <summary>
        /// 同步系统狗信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SeriesSecurityResult UpdateDogInfo(UpdateDogInfo_Dto dto);
        /// <summary>
        /// 查看系统狗信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SeriesSecurityResult DogInfoStatus(DogInfoStatus_Dto dto);
        /// <summary>
        /// Unlike the other members, this one takes a product tag, a company ID and a configuration
        /// as separate arguments instead of one DTO.
        /// </summary>
        SeriesSecurityResult DogInfoCheckDaysOutOfDateRange(string productTag, long companyID, ISeriesSecurityConfiguation config);

    }
}
