/*
 * Contact list row in which every field, including BirthDay and RowNum, is a plain string with no
 * default, so unset values arrive as null.
 */
namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    /// <summary>
    /// 联系人列表
    /// </summary>
    public class LinkManListBackModel
    {
        public string ID { get; set; }

        public string RowNum { get; set; }

        public string LinkMan { get; set; }

        public string Sex { get; set; }

        public string BirthDay { get; set; }
  
        public string Job { get; set; }

        public string Call { get; set; }

        public string Tel { get; set; }

        public string Mobile { get; set; }

        public string PostCode { get; set; }

        public string Address { get; set; }

        public string Email { get; set; }

        public string Comment { get; set; }

   
    }
}
