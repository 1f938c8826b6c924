/*
 * Content model for the existence check, naming the dog and its product tag.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class IsExists_Entity : AopObject
	{
		[XmlElement("dognumber")]
		public string DogNumber { get; set; }

		[XmlElement("producttag")]
		public string ProductTag { get; set; }
	}
}
