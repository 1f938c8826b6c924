namespace Galbenia.Web.Script
{
    /// <summary>
    /// The type of a column of an item list, as the client grid reads it.
    /// </summary>
    public enum DataType
    {
        String = 0,
        Number = 1,
        DateTime = 2,
        Boolean = 3,
        Binary = 4,
        // numbers not shown by the project
        Unknow = 5
    }
}
