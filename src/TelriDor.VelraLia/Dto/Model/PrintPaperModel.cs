/*
 * Print paper option that pairs a PaperID with its PaperName.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    public class PrintPaperModel
    {
        public string PaperID { get; set; }

        public string PaperName { get; set; }
    }
}
