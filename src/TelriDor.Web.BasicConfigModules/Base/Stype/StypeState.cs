namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// The edit page's modes (StypeEditPageParams.Type) beyond add, add child, edit and stop
    /// (0 to 3): only viewing, and a branch inside the user's permitted ones.
    /// </summary>
    public static class StypeState
    {
        public const int View = 3500; // numbers not shown by the project

        public const int InsideStype = 3501; // numbers not shown by the project
    }
}
