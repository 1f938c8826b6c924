namespace TelriDor.Web.UserParams
{
    /// <summary>
    /// The part of a page a user field belongs to (UserParamFieldDto.DetailPart); numbers from the
    /// core's UserDefinedControl, where 0 and 3 are header parts and 1, 2 and 4 grid parts (2 is
    /// the second grid, PagePartType.Grid2).
    /// </summary>
    public enum enumDetailPartType
    {
        Master = 0,
        DetailGrid = 1,
        MasterSpareUDF = 3,
        DetailGridSpareUDF = 4
    }
}
