/*
 * Maps a missing CommandType to CommandType.Text and leaves any given value unchanged.
 */
using System.Data;

namespace JalviTec.ORM
{
    public static class ORMExtensions
    {
        public static CommandType ToDefault(this CommandType? commandType)
        {
            return commandType ?? CommandType.Text;
        }
    }
}
