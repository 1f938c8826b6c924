using Galbenia.Dependency;
using Galbenia.Web.Script;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{

    /// <summary>
    /// 工作组服务接口
    /// </summary>
    public  interface IWorkGroupService : ITransientDependency
    {

        /// <summary>
        /// 保存工作组
        /// </summary>
        /// <param name="dto">UI输入信号</param>
        string SaveWorkGroup(WorkGroupDto dto);

        /// <summary>
        /// 获取工作组档案
        /// </summary>
        /// <param name="workgroupid">工作组ID</param>
        IHashObject GetWorkGroupItem(int workgroupid);

        /// <summary>
        /// 删除工作组信息
        /// </summary>
        void DeleteWorkGroup(string typeid);

        /// <summary>
        /// 批量删除
        /// </summary>
        List<HashObject> DeleteAllWorkGroup(HashObjectList data);

        /// <summary>
        /// Returns the user-defined fields of one work group as a loose hash object, keyed by the
        /// work group ID.
        /// </summary>
        IHashObject GetWorkGroupUserDefine(int workgroupid);
    }
}
