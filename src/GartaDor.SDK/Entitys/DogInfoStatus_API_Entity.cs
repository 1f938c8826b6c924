/*
 * Content model for the status call, naming the dog and its register code.
 */
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
	public class DogInfoStatus_API_Entity : AopObject
	{

		[XmlElement("dognumber")]
		public string DogNumber { get; set; }

		[XmlElement("registercode")]
		public string RegisterCode { get; set; }
	}
}
