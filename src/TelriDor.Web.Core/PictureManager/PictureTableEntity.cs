namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// A row of Bas_PictureTable: a storage table and the number of pictures it holds.
    /// </summary>
    public class PictureTableEntity
    {
        public int TableId { get; set; }

        public string TableName { get; set; }

        public int PictureCount { get; set; }
    }
}
