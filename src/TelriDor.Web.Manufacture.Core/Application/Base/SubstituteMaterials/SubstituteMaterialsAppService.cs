/*
 * Saves, loads, queries and deletes substitute material relationships by delegating to the domain
 * service. Save fills in the comment, runs the null-value handler, maps the input to the entity
 * and turns every outcome into a BillResultOutput. LoadEntityByPId loads the full relationship
 * when one exists for the material. Otherwise it returns a DTO built from the material's basic
 * info.
 */
using System;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials;
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials 
{
	/// <summary>
	/// 解释： 替代料关系
	/// </summary>
	[Interceptor(typeof(ParameterValidationInterceptor))]
    public class SubstituteMaterialsAppService : ISubstituteMaterialsAppService, ITransientDependency
    {
		public ILogger Logger { get;  } = IocInstance.Log;
        private readonly ISubstituteMaterialsDomainService _domainService;
        private readonly IObjectMemberNullValueHandler _valueHandler;
        private readonly ICacheDefineManager _defineManager;
        private readonly ITelriDorSession _session;
        /// <summary>
        /// Save tolerates a null _valueHandler through its null-conditional call.
        /// </summary>
        public SubstituteMaterialsAppService(ISubstituteMaterialsDomainService domainService, IObjectMemberNullValueHandler valueHandler, ICacheDefineManager defineManager, ITelriDorSession session)
        {
            _domainService = domainService;
            _valueHandler = valueHandler;
            _defineManager = defineManager;
            _session = session;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="inPut"></param>
        /// <returns>返回单据处理结果输出实体</returns>
        public BillResultOutput Save(SubstituteMaterialsInPutDto inPut)
		{
			// This runs before the try, so an exception while reading the user config is not
			// turned into a BillResultOutput.
			inPut.Comment = AutoCreateComment(inPut);
            try
			{
				// This is skipped when no handler was injected.
				_valueHandler?.HandleObject(inPut);
				var entity = inPut.MapTo<SubstituteMaterialsEntity>();
				var result = _domainService.Save(entity);
				// A null result from the domain service is treated as failure and logged with the
				// relationship code.
				if (result != null)
				{
					return new BillResultOutput(result);
				}
				Logger.Error($"替代料关系保存失败，RelationshipCode：{inPut.RelationshipCode}");
				return BillResultOutput.Failed("替代料关系保存失败！");
			}
			catch (BillHandleResultException resultEx)
			{
				Logger.Error(inPut.RelationshipCode, resultEx);
				// A business rejection carries its own handle result back to the caller.
				return new BillResultOutput(resultEx.HandleResult);
			}
			catch (Exception ex)
			{
				string errorId = Logger.Error($"替代料关系保存异常，RelationshipCode：{inPut.RelationshipCode}", ex);
				// The error id is appended only when the logger returned a non-empty one.
				return BillResultOutput.Exception("替代料关系保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
			}
		}

		/// <summary>
		/// 根据编号加载完整实体，包含细表Detail
		/// </summary>
		/// <param name="refId"></param>
		/// <returns></returns>
		public SubstituteMaterialsOutPutDto LoadEntity(long refId)
		{
		    return _domainService.LoadEntity(refId);
		}

		/// <summary>
		/// 根据刀片编号获取替代料
        /// 查询不到替代料则返回物料信息
		/// </summary>
		/// <returns></returns>
		public SubstituteMaterialsOutPutDto LoadEntityByPId(int pid)
		{
		    long refId = _domainService.QuerySubstituteMaterialsByPid(pid);
		    // A positive refId means a relationship already exists for this pid.
		    if (refId > 0)
		    {
		        return LoadEntity(refId);
		    }
            var temp= QueryPtypeInfo(pid);
		    // Only header and material fields are set here: RefId stays 0, ItemId is 0, and Detail
		    // and BomDetail are null. Null is returned when the material itself is not found.
		    if (temp != null)
		        return new SubstituteMaterialsOutPutDto()
		        {
		            ItemTypeid = temp?.ItemTypeid ?? 0,ItemId = 0,ItemFullName = "",
                        OriginalPid = pid,OriginalFullName = temp.FullName,OriginalUserCode = temp.UserCode,UFullName = temp.UFullName,Standard = temp.Standard,Type = temp.Type
                };
		    return null;
        }
        /// <summary>
        /// 根据刀片编号查询物料信息
        /// </summary>
        /// <returns></returns>
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            return _domainService.QueryPtypeInfo(pid);
        }
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="refIds"></param>
        /// <returns>返回单据处理结果输出实体</returns>
        [IgnoreValidation]
        public BillResultOutput Delete(string refIds)
        {
            // refIds is passed through unchanged, and its format is left to the domain service.
            BillHandleResult result = _domainService.Delete(refIds);
            if (result != null)
            {
              return new BillResultOutput(result);
            }
            return BillResultOutput.Failed("替代料关系删除失败！");
        }

		/// <summary>
		/// 自动生成备注
		/// </summary>
		/// <param name="input">输入实体</param>
		/// <returns></returns>
		private string AutoCreateComment(SubstituteMaterialsInPutDto input)
		{
		    string comment = input.Comment;
            // A blank comment is generated only when the user config enables it. Otherwise a null
            // comment becomes an empty string, and a non-empty one is kept as is.
            if (string.IsNullOrEmpty(comment) && _defineManager.UserConfig(_session).AutoCreateresume)
                return $"制定【{input.OriginalFullName}】物料替代关系：{SessionManager.UserName}";
		    if (string.IsNullOrEmpty(comment))
		        return string.Empty;
            return comment;
		}
	}
}
