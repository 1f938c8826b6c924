/*
 * One contact person row for a trading unit, with every field a string. RowNum orders the rows,
 * and values such as BirthDay and Sex are held as plain text.
 */
namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    public class LinkManListModel
    {
        //序号
        public string RowNum { get; set; }

        //姓名
        public string LinkMan { get; set; }

        //性别
        public string Sex { get; set; }

        //称呼
        public string Call { get; set; }

        //生日
        public string BirthDay { get; set; }
        //职务
        public string Job { get; set; }

        //电话
        public string Tel { get; set; }
        //手机
        public string Mobile { get; set; }
        //邮编
        public string PostCode { get; set; }
        //地址
        public string Address { get; set; }
        //邮箱
        public string Email { get; set; }
        //备注
        public string Comment { get; set; }
    }
}
