namespace TelriDor.Web.Models
{
    /// <summary>
    /// Values are explicit from 0. Stored ints depend on them, so do not reorder.
    /// </summary>
    public enum CostType
    {
        AVE = 0,
        First = 1,
        WeightedAVE = 2,
        Specified = 3,
        PTypeCost = 4
    }
}
