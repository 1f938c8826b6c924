namespace TelriDor
{
    /// <summary>
    /// The codes a ResultInfo carries in Code (as their names).
    /// </summary>
    public enum ResultCode
    {
        // numbers not shown by the project
        SUCCESS = 0,
        ERROR = 1
    }
}
