/*
 * Produces an ISeriesSecurity instance from a given security configuration.
 */
namespace GartaDor.SDK.Validation
{
    public interface ISeriesSecurityManager
    {
        ISeriesSecurity Apply(ISeriesSecurityConfiguation config);
    }
}
