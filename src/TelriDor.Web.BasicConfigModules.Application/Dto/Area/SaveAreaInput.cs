/*
 * Carries an area record for saving and returns the outcome. SaveAreaInput is checked by
 * AreaValidator and mapped onto TB_Bas_AreaType_Entity, and it also holds per-record permission
 * flags and custom field values. SaveAreaOutput reports the saved Id with a message and a code
 * through its Result factory.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area
{
    [Galbenia.AutoMappers.CreateMapTo(typeof(TB_Bas_AreaType_Entity))]
    [Validator(typeof(AreaValidator))]
    public class SaveAreaInput: BillEntityDto
    {
        public int Id { get; set; }

        public int ARID { get; set; }

        /// <summary>
        /// 类型ID
        /// </summary>       
        public string TypeID { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>       
        public string Parid { get; set; }
        /// <summary>
        /// 级别
        /// </summary>        
        public int Level { get; set; }
        /// <summary>
        /// 下属个数
        /// </summary>        
        public int Sonnum { get; set; }

        /// <summary>
        /// Kept as a separate value from Sonnum; nothing in this class ties the two together.
        /// </summary>
        public int Soncount { get; set; }

        /// <summary>
        /// 全称
        /// </summary>       
        public string FullName { get; set; }
        /// <summary>
        /// 简称
        /// </summary>       
        public string Name { get; set; }
        /// <summary>
        /// 编码
        /// </summary>       
        public string UserCode { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 电话
        /// </summary>       
        public string TEL { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>       
        public string LinkMan { get; set; }
        /// <summary>
        /// 系统类别
        /// </summary>       
        public string Sysflag { get; set; }
        /// <summary>
        /// A plain bool here, while ApiBtypeModel and CombinationProductInput carry an int Deleted.
        /// </summary>
        public bool Deleted { get; set; }
        public string PyCode { get; set; }

        #region 新增带出权限 判断是否 修改、删除、增加下级数据权限
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IfCanEdit { get; set; }

        /// <summary>
        /// Together with IfCanEdit, these flags belong to the permission region whose heading
        /// covers editing, deleting and adding subordinate data.
        /// </summary>
        public bool IfCanClass { get; set; }
        public bool IfCanDel { get; set; }
        #endregion

        /// <summary>
        /// 自定义字段
        /// </summary>
        public CustomValueEntity CustomData { get; set; }
        /// <summary>
        /// An int import mode; SaveBtypeInput and SaveCargoInput carry a field of the same name.
        /// </summary>
        public int ImportType { get; set; }
    }
    [EntityClass(LowerCaseKey = true)]
    public class SaveAreaOutput
    {
        public int Id { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Result always assigns Code and defaults it to an empty string, so SUCCESS only survives
        /// on objects created without the factory.
        /// </summary>
        public string Code { get; set; } = "SUCCESS";
        public static SaveAreaOutput Result(int id, string message, string code = "")
        {
            return new SaveAreaOutput()
            {
                Code = code,
                Id = id,
                Message = message
            };
        }
    }
}
