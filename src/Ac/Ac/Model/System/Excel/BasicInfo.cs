/*
 * Holds an int Id, a long LongId, Sonnum and a Stop flag.
 */
namespace Ac.Model.System.Excel
{
	public class BasicInfo
	{
		public int Id { get; set; }
		public long LongId { get; set; }
		public int Sonnum { get; set; }
		public bool Stop { get; set; }
	}
}
