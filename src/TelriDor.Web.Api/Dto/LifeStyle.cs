/*
 * Two lifetime options: Singleton, which is 0 and the default, and Transient, which is 1.
 */
namespace TelriDor.Web.Api.Dto
{
    public enum LifeStyle
    {
        Singleton,

        Transient,
    }
}
