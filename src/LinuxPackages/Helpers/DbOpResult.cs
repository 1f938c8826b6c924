/*
 * Outcome of one step: empty ErrorMessage means success; StatusMessage holds progress text.
 */
namespace LinuxPackages.Helpers
{
    /// <summary>
    /// 数据库操作结果
    /// </summary>
    public class DbOpResult
    {
        public string ErrorMessage { get; set; } = string.Empty;

        public string StatusMessage { get; set; } = string.Empty;
    }
}
