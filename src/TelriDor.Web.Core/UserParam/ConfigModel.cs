/*
 * Holds one module's ordered field settings and its module XElement, and turns the settings into
 * control elements through a UserDefinedControl created for each instance. The element list keeps
 * the order of the settings it was given.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 完整模型
    /// </summary>
    public class ConfigModel
    {
        private List<UserParamFieldDto> _modelUserParam;

        /// <summary>
        /// 配置
        /// </summary>
        private UserDefinedControl _userDefinedControl;

        /// <summary>
        /// 控件Xml对象
        /// </summary>
        public XElement _xElement { get; }

        /// <summary>
        /// 控件类型
        /// </summary>
        public bool IsBasModule { get; }

        public List<XElement> _basModuleXElement { get; }





        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="modelUserParam"></param>
        /// <param name="xElement"></param>
        public ConfigModel(List<UserParamFieldDto> modelUserParam, XElement xElement)
        {
            this._modelUserParam = modelUserParam;
            this._xElement = xElement;

            this._userDefinedControl = new UserDefinedControl();
        }

        /// <summary>
        /// 创建模型 控件XElement集合
        /// </summary>
        /// <returns></returns>
        public List<XElement> CreateMoldelXElement()
        {
            List<XElement> model = new List<XElement>();
            // A null settings list yields null rather than an empty list, so callers must allow
            // for both.
            if (this._modelUserParam == null)
            {
                return null;
            }
            foreach (UserParamFieldDto userParam in this._modelUserParam)
            {

                // Settings without a ColumnName are skipped, and so is any setting for which
                // CreateControl returns null.
                if (userParam.ColumnName != null)
                {
                    XElement userDefinedControl = this._userDefinedControl.CreateControl(userParam);
                    if (userDefinedControl != null)
                    {
                        model.Add(userDefinedControl);
                    }
                }
            }
            return model;
        }
    }
}
