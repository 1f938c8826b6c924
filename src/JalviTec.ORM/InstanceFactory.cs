/*
 * Holds one static, process-wide integer setting that defaults to -1 until assigned.
 */
namespace JalviTec.ORM
{
    public class InstanceFactory
    {
        public InstanceFactory() { }

        public static class Settings
        {
            public static int InListStringSplitCount { get; set; } = -1;
        }
    }
}
