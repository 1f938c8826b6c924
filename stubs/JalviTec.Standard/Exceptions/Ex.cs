// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// throws a MessageException when a condition holds.
namespace JalviTec.Standard.Exceptions
{
    public static class Ex
    {
        public static void Throw(bool condition, string msg)
        {
            if (condition)
                throw new MessageException("ERROR", msg);
        }
    }
}
