/*
 * Caller-side verify input: product tag, product info and company ID.
 */
namespace GartaDor.SDK.Entitys
{
	public class VerificaDogInfoDto
	{
		public string ProductTag { get; set; }

		public string ProductInfo { get; set; }

		public long CompanyID { get; set; }
	}
}
