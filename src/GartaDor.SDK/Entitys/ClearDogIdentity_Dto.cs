/*
 * Caller-side input for clearing a dog's identity, scoped by a company ID.
 */
namespace GartaDor.SDK.Entitys
{
	public class ClearDogIdentity_Dto
	{

		public string ProductTag { get; set; }

		public string DogNo { get; set; }

		public string RegisteCode { get; set; }

		public long CompanyID { get; set; }
	}
}
