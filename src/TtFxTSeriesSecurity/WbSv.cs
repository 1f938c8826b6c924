/*
 * Declares an empty internal type whose constructor does nothing.
 */
namespace TtFxTSeriesSecurity
{
    internal class WbSv
    {
        public WbSv()
        {
        }
    }
}
