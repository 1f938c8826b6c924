/*
 * Content model for the clear-identity call, naming dog, register code, token, uuid and product as
 * lower-case XML elements. NeedEncrypt starts as true.
 */
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
	public class ClearDogIdentity_API_Entity : AopObject
	{

		[XmlElement("dognumber")]
		public string DogNumber { get; set; }

		[XmlElement("registercode")]
		public string RegisterCode { get; set; }

		[XmlElement("token")]
		public string Token { get; set; }

		[XmlElement("uuid")]
		public string UUID { get; set; }

		[XmlElement("producttag")]
		public string ProductTag { get; set; }

		[XmlElement("needencrypt")]
		public bool NeedEncrypt { get; set; } = true;
	}
}
