/*
 * Defines product tags with values 9, 6, 3 and 0, each carrying an EnumDescription key.
 */
namespace TelriDor.Web.FrameWorks
{
    public enum ProductTagList
    {
        [EnumDescription("FMD_S9Info")]
        S9 = 9,
        [EnumDescription("FMD_S6Info")]
        S6 = 6,
        [EnumDescription("FMD_S3Info")]
        S3 = 3,
        [EnumDescription("Error")]
        S0 = 0,
    }
}
