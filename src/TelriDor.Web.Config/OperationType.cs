namespace TelriDor.Web.Config
{
    /// <summary>
    /// Values start at 1, so default(OperationType) is 0 and matches no member.
    /// </summary>
    public enum OperationType
    {
        Add = 1,
        CopyToAdd = 2,
        Modify = 3,
        Look = 4,
        Class = 5,
        // numbers not shown by the project
        快速批量设置 = 3350
    }
}
