using TelriDor.VelraLia.Dto.Input.BaseInfo;


namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 修改商品信息（没有修改名称的权限）
    /// </summary>
    public class ModifyPTypeModel : AddPTypeInfoModel
    {
        /// <summary>
        /// 商品ID--修改必须传值 新增的时候为0或者没有
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品系统编号--修改必须传值
        /// </summary>
        public string PTypeID { get; set; }

    }
}
