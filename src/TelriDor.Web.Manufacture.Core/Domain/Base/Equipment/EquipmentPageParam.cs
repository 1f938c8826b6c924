using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    /// <summary>
    /// 页面传递的参数
    /// </summary>
    [Serializable]
    public class EquipmentPageParam : PageBaseParams
    {
        /// <summary>
        /// 是否为流水线查询
        /// </summary>
        public bool isline { get; set; }


        /// <summary>
        /// Page identifier carried with the query parameters.
        /// </summary>
        public string PageId { get; set; }


        /// <summary>
        /// EquipmentId
        /// </summary>
        public int? EquipmentId { get; set; }


        /// <summary>
        /// 分类
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public string ParID { get; set; }


        /// <summary>
        /// 停用
        /// </summary>
        public int Deleted { get; set; } = -1;


        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }


        /// <summary>
        /// 设备规格
        /// </summary>
        public string EquipmentStandard { get; set; }


        /// <summary>
        /// 设备类型
        /// </summary>
        public string EquipmentType { get; set; }


        /// <summary>
        /// 保管人
        /// </summary>
        public string eid { get; set; }


        /// <summary>
        /// 部门
        /// </summary>
        public string did { get; set; }


        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }


        /// <summary>
        /// 设备状态
        /// </summary>
        public string EquipmentStatusID { get; set; }


        /// <summary>
        /// 显示路径
        /// </summary>
        public bool ShowPath { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }




        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }


        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

    }



}
