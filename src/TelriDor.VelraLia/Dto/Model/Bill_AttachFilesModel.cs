/*
 * Attachment row for a bill, carrying file metadata alongside the raw file bytes.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    public class Bill_AttachFilesModel
    {
        public string BillNumberID { get; set; }

        public string FileID { get; set; }

        public string ImageType { get; set; }

        public string RowNum { get; set; }

        public string CreateDate { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Holds the raw file content as bytes.
        /// </summary>
        public byte[] Data { get; set; }

        public string Comment { get; set; }

    }
}
