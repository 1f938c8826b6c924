/*
 * Verification content model that extends DogInfoEntity with product version, uuid and dbguid.
 * AllowUserCount is internal, so code outside this assembly cannot set it.
 */
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    public class DogInfo_VerificaApi_Entity: DogInfoEntity
    {
		
		[XmlElement("productversion")]
		public string ProductVersion { get; set; }

		[XmlElement("allowusercount")]
		internal int AllowUserCount { get; set; }

		[XmlElement("uuid")]
		public string UUID { get; set; }

		[XmlElement("dbguid")]
		public string DBGuid { get; set; }
	}
}
