/*
 * Declares an automatic dog-data update for one company under a configuration.
 */
namespace GartaDor.SDK.Updates
{
    public interface IUpdateDogData
    {
        SeriesSecurityResult AutoUpdate(ISeriesSecurityConfiguation config, long companyID);
    }
}
