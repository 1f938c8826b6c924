namespace TelriDor.Web.UserParams
{
    /// <summary>
    /// The data type of a user field (UserParamFieldDto.DataTypeID); numbers from the core's
    /// UserDefinedControl.
    /// </summary>
    public enum enumUserDefinedDataType
    {
        String = 1,
        AddedString = 2,
        Int32 = 3,
        ETypeSelector = 4,
        PTypeSelector = 5,
        DealBTypeSelector = 6,
        DTypeSelector = 7,
        KTypeSelector = 8,
        STypeSelector = 9,
        DateTime = 10
    }
}
