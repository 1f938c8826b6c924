/*
 * Caller-side input for a status query: dog number and register code.
 */
namespace GartaDor.SDK.Entitys
{
	public class DogInfoStatus_Dto
	{
		public string DogNumber { get; set; }

		public string RegisterCode { get; set; }

	}
}
