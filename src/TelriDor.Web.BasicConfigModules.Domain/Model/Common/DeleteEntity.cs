using TelriDor.Web.BasicConfigModules.Domain;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Common
{
   /// <summary>
   /// 删除与停用 实体
   /// </summary>
    public class DeleteEntity : IEntity
    {

        /// <summary>
        /// 父ID
        /// </summary>
        public string Typeid { get; set; }

        /// <summary>
        /// 等于信息表里的typeid对应的id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// FullName is plain text carried alongside ID. It is not checked against the record.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 是否永久删除子节点数据
        /// </summary>
        public bool IsDeleteson { get; set; }

        /// <summary>
        /// Table selects the table the delete applies to. This type does not check it.
        /// </summary>
        public string Table { get; set; }

    }
}
