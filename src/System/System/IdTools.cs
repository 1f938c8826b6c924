/*
 * Hands out 64-bit IDs under a single lock. The last timestamp and the sequence sit in static
 * fields shared by all callers, so IDs rise strictly within one process.
 */
namespace System
{
    /// <summary>
    /// 主键生成：按时间递增的 64 位 ID（毫秒时间戳左移 22 位，低 22 位为同一毫秒内的序号），本进程内不重复
    /// </summary>
    public static class IdTools
    {
        private static readonly DateTime epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly object locker = new object();
        private static long lastTimestamp = -1;
        private static long sequence;

        public static long NextId()
        {
            lock (locker)
            {
                long timestamp = (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
                // If the clock is set back, the last timestamp is reused, so IDs keep rising
                // instead of repeating an earlier millisecond.
                if (timestamp < lastTimestamp)
                    timestamp = lastTimestamp;
                if (timestamp == lastTimestamp)
                {
                    sequence = (sequence + 1) & 0x3FFFFF;
                    // The sequence ran out within this millisecond, so the next millisecond is used.
                    if (sequence == 0)
                        timestamp++;
                }
                else
                {
                    sequence = 0;
                }
                lastTimestamp = timestamp;
                // For example, timestamp 5 and sequence 3 give 5 * 4194304 + 3 = 20971523.
                return (timestamp << 22) | sequence;
            }
        }
    }
}
