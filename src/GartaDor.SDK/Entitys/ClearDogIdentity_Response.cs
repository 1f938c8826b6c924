/*
 * Reply to the clear-identity call, echoing the dog number and product tag from XML elements.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class ClearDogIdentity_Response : AopResponse
	{

		[XmlElement("dognumber")]
		public string DogNumber { get; set; }

		[XmlElement("producttag")]
		public string ProductTag { get; set; }

	}
}
