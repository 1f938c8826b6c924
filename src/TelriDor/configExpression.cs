/*
 * Defines a callback type for AutoMapper configuration.
 */
namespace TelriDor
{
    /// <summary>
    /// Receives the configuration expression to act on and returns nothing.
    /// </summary>
    public delegate void configExpression(AutoMapper.IMapperConfigurationExpression expression);

}
