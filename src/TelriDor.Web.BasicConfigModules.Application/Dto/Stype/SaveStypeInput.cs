using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stype
{
    /// <summary>
    /// Input for saving a branch record; it is mapped onto the branch entity, and the save
    /// validator requires FullName and UserCode.
    /// </summary>
    [CreateMapTo(typeof(TB_Bas_Stype_Entity))]
    [Validator(typeof(StypeValidator))]
    public class SaveStypeInput:BillEntityDto
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 级数
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 末级肯定为0；1第一级；2第二级...
        /// </summary>
        public int Sonnum { get; set; }
        /// <summary>
        /// 下级数目
        /// </summary>
        public int Soncount { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 通讯地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxNo { get; set; }
        /// <summary>
        /// 开户行
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// 银行帐号
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 是否停用
        /// </summary>
        public bool Deleted { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 关联客户编号
        /// </summary>
        public int ClientBID { get; set; }
        /// <summary>
        /// 供应商编号
        /// </summary>
        public int ProviderBID { get; set; }
        /// <summary>
        /// 销售单价取值方式
        /// </summary>
        public byte PriceType { get; set; }
        /// <summary>
        /// 应收辅助核算
        /// </summary>
        public int AFID1 { get; set; }
        /// <summary>
        /// 应付辅助核算
        /// </summary>
        public int AFID2 { get; set; }
        /// <summary>
        /// 预收辅助核算
        /// </summary>
        public int AFID3 { get; set; }
        /// <summary>
        /// 预付辅助核算
        /// </summary>
        public int AFID4 { get; set; }
        /// <summary>
        /// Unlike the fields around it, this flag has no description of its own.
        /// </summary>
        public bool IfAssetsIni { get; set; }
        /// <summary>
        /// 是否自行核销
        /// </summary>
        public bool IsSelfVerify { get; set; }
        /// <summary>
        /// 核销ID
        /// </summary>
        public int VerifyID { get; set; }
        /// <summary>
        /// 计算全名
        /// </summary>
        public string CalcFullName { get; set; }
        /// <summary>
        /// 是否需要上传
        /// </summary>
        public int IsUpLoad { get; set; }
        /// <summary>
        /// 自定义数据
        /// </summary>
        public CustomValueEntity CustomData { get; set; }
    }

    /// <summary>
    /// 分支机构输出结果
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SaveStypeOutput
    {		
        /// <summary>
        /// 自定义代码
        /// </summary>
        public string Code { get; set; } = "SUCCESS";
        /// <summary>
        /// 公司ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }


        /// <summary>
        /// 结果类
        /// </summary>
        /// <param name="id"></param>
        /// <param name="message"></param>
        /// <param name="code">返回代码</param>
        /// <returns></returns>
        public static SaveStypeOutput Result(int id, string message, string code = "")
        {
            // The Code passed here replaces the "SUCCESS" default, so a call without a code
            // returns an empty Code, not "SUCCESS".
            SaveStypeOutput r = new SaveStypeOutput
            {
                Code = code,
                Id = id,
                Message = message
            };
            return r;

        }
    }
}
