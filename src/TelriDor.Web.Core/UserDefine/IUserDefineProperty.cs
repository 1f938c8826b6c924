using Galbenia.Web.Script;
using TelriDor.Web.Models.UserDefine;

namespace TelriDor.Web.Core.UserDefine {
    /// <summary>
    /// 用户的二开使用接口
    /// </summary>
    public interface IUserDefineProperty {
        /// <summary>
        /// 使用类型"Preinstall"<br/>
        /// 使用类型"Database data"<br/>
        /// 使用类型"Local configuration file"
        /// </summary>
        UserDefineUseType UseType { get; set; }

        /// <summary>
        /// 模块功能Key
        /// </summary>
        string ModuleKey { get; set; }

        /// <summary>
        /// 配置文件的模块名
        /// </summary>
        string ConfigModuleName { get; set; }

        /// <summary>
        /// 扩展属性的一些数据。暂时需求是在单表头时的业务类型
        /// </summary>
        IHashObject MateData { get; set; }
    }
}
