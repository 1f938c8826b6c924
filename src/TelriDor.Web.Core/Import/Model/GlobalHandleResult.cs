namespace TelriDor.Web.Core.Import.Model
{
    /// <summary>
    /// An import row's outcome as ResultData.ReturnID carries it: 0 saved, -2 refused by the
    /// import's checks (the code the importers report a failed row with)
    /// </summary>
    public static class GlobalHandleResult
    {
        public const int Success = 0;

        public const int ImportDataValidationError = -2;
    }
}
