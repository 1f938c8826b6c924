namespace TelriDor.Web.BaseModules.PageGe.Const
{
    /// <summary>
    /// How a base-data edit page is opened (its parameters' Type): a copy of a record, a copy placed
    /// beside it (same parent), or read only from an auxiliary page.
    /// </summary>
    public static class OpenType
    {
        // numbers not shown by the project
        public const int Copy = 3450;
        public const int CopyPosition = 3451;
        public const int Auxiliary = 3452;
    }
}
