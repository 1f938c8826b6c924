/*
 * Application layer for accounting items. It maps input to domain entities, calls the domain
 * service to save, enable, disable and delete, and queries item lists directly through a database
 * context. After state changes it pushes finance messages per account id; when the all-channel
 * setting is on, it reads those ids from the database before the change. Failures in save and in
 * batch items become result objects, while the validated stop/start/delete path logs and rethrows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Services.Ac_Items;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using LoggerExtension = TelriDor.LoggerExtension;
using TelriDor.PushMessageSDK;


namespace TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items
{
	/// <summary>
	/// 科目应用服务实现
	/// </summary>
	public class Ac_ItemsAppService : IAc_ItemsAppService, ITransientDependency
	{
		/// <summary>
		/// 科目服务注入
		/// </summary>
		public IAc_ItemsDomainService Ac_ItemsDomainService { get; }
        /// <summary>
        /// 对象映射服务注入
        /// </summary>
        public ICreateMapper mapper { get; set; } 

		/// <summary>
		/// 日志接口
		/// </summary>
		public ILogger Logger { get; set; } = IocInstance.Log;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="acItemsDomainService"></param>
		public Ac_ItemsAppService(IAc_ItemsDomainService acItemsDomainService,ICreateMapper mapper)
		{
			Ac_ItemsDomainService = acItemsDomainService;
            this.mapper = mapper;
		}

	   #region 科目增加修改

		/// <summary>
		/// 保存科目
		/// </summary>
		/// <param name="dto">科目信息</param>
		public Dto.Ac_Items.SaveAcItemsOutput SaveAcItems(Dto.Ac_Items.SaveAcItemsInput dto)
		{
			// Any failure, including mapping, is logged with the user code and returned as id -1
			// and code "-1" instead of being thrown.
			try
			{
				var id = 0;
				//DTO对象转换为Entity对象
				var entity = mapper.Map<SaveAcItemsEntity>(dto);
				// On success Code holds the id as text; a Type of 1 or 2 picks the added message,
				// and any other Type picks the modified one.
				id = Ac_ItemsDomainService.SaveAcItems(entity);

				//返回结果转换成DTO对象
				return SaveAcItemsOutput.Result(id, (dto.Type == 1 || dto.Type == 2 ? "信息添加成功！" : "信息修改成功！"), id.ToString());
			}
			catch (Exception ex)
			{
				LoggerExtension.Info(Logger, dto.UserCode, ex);
				return SaveAcItemsOutput.Result(-1, ex.Message, "-1");
			}
		}
		#endregion 

        #region 科目批量启用和停用
        /// <summary>
        /// 科目批量启用、停用或删除
        /// </summary>
        /// <param name="datalist"></param>
        /// <returns></returns>
        public List<Galbenia.Web.Script.HashObject> BatchStopOrStart(List<Galbenia.Web.Script.HashObject> datalist ,int status)
        {
            // Holds only failures, one entry with fullname and error per failed item, so an empty
            // list means every item went through.
            List<HashObject> result = new List<HashObject>();

            SendPostMessage sendPostMessage = new SendPostMessage();

            foreach (HashObject item in datalist)
            {
                // Each item goes to the domain service alone, so one failure does not stop the
                // others.
                List<StartOrStopEntity> StartOrStopEntity = new List<StartOrStopEntity>();
                StartOrStopEntity.Add(new StartOrStopEntity() { Typeid = item.GetValue<string>("typeid", ""), IsStart = status });
                try
                {
                    Ac_ItemsDomainService.StopOrStopOrDelete(StartOrStopEntity);
                    int aid = item.GetValue("aid", 0);
                    // Status 3 sends a delete message and any other status an update. A failure
                    // while sending also lands in the catch, after the domain call has already
                    // run.
                    sendPostMessage.QQDSendMessage(aid, "finance", status == 3 ? "delete" : "update", 0, 0, 0);
                }
                catch (Exception ex)
                {
                    HashObject exception = new HashObject();
                    exception.Add("fullname", item.GetValue<string>("fullname", ""));
                    exception.Add("error", ex.Message);
                    result.Add(exception);
                }
            }

            return result;
        }

        /// <summary>
        /// 启用停用
        /// </summary>
        /// <param name="dto"></param>
        public int StopOrStartOrDelete(StartOrStopOrDeleteInput dto)
        {
            // Invalid input fails with the first error's message before any work; this check is
            // outside the try, so it is neither logged nor rewrapped.
            if (!dto.IsValid)
            {
                throw new MessageException(dto.Errors.FirstOrDefault()?.ErrorMessage);
            }

            List<StartOrStopEntity> entites = new List<StartOrStopEntity>();
            try
            {
                foreach (var typeid in dto.StartedOrStopedTypeIds)
                {
                    entites.Add(new StartOrStopEntity
                    {
                        Typeid = typeid,
                        IsStart = dto.IsStart
                    });
                }

                List<int> AllAccounts = null;
                List<int> AfterAccounts = null;
                // Account ids are read before the domain call, so they reflect the items as they
                // stand before the change; for IsStart 3 the parents' ids are read as well.
                if (UserConfigSetting.isallchannel)
                {
                    AllAccounts = GetAcItemstypeId(entites);                            //节点操作前帐套集， 假删除除外
                    if (dto.IsStart == 3)
                    {
                        AfterAccounts = GetAcItemstypeId(entites, true);                //节点操作后帐套集， 假删除时进行获取
                    }
                }

                // Only a result of 0 triggers the messages below; the value itself goes back to
                // the caller unchanged.
                int result = Ac_ItemsDomainService.StopOrStopOrDelete(entites);

                if (UserConfigSetting.isallchannel && result == 0)
                {
                    SendPostMessage sendPostMessage = new SendPostMessage();
                    foreach (var aid in AllAccounts)
                    {
                        // Ids of 0 or below are skipped. With IsStart 3 the items' own accounts
                        // get delete messages and the parents' accounts get update messages.
                        if (aid > 0)
                        {
                            sendPostMessage.QQDSendMessage(aid, "finance", dto.IsStart == 3 ? "delete" : "update", 0, 0, 0);
                        }
                    }

                    if (AfterAccounts != null)
                    {
                        foreach (var aid in AfterAccounts)
                        {
                            if (aid > 0)
                            {
                                sendPostMessage.QQDSendMessage(aid, "finance", "update", 0, 0, 0);
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LoggerExtension.Info(Logger, ex);

                // IsStart 0 replaces the message with a fixed text; every other value passes the
                // original message on in a new plain Exception.
                throw new Exception(dto.IsStart == 0 ? "项目信息删除失败：" : ex.Message);

            }
        }


		[FrameWorks.Runtime.Validation.DataAnnotaions.IgnoreValidation]
		public List<HashObject> DeleteAll(HashObjectList list)
		{
			// Passes the list straight to the domain service and returns its result.
			return Ac_ItemsDomainService.DeleteAll(list);
		}
        /// <summary>
        /// 按批量typeid获取所有帐套号
        /// </summary>
        /// <param name="entites"></param>
        /// <param name="IsDelete">是否假删除</param>
        /// <returns>aid集合</returns>
        public List<int> GetAcItemstypeId(List<StartOrStopEntity> entites,bool IsDelete = false)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Example: typeids "001" and "002" become the single parameter "001,002", which
                // the query hands to f_split with a comma separator.
                List<string> typeids = entites.Select(s => s.Typeid).ToList();
                string typeidsStr = string.Join(",", typeids);
                SqlDbParameters sqlDbParam = new SqlDbParameters();
                sqlDbParam.Add("@typeids", typeidsStr);
                string sqlstr = $"SELECT AID FROM Ac_Items where typeid  in ( select a from f_split(@typeids,','))";
                if(IsDelete)
                {
                    // With IsDelete the join returns each item's parent AID instead of its own,
                    // once per item, so siblings under one parent repeat that AID.
                    sqlstr = @"select  b.aid from  Ac_Items a inner join Ac_Items b on a.parid = b.typeid
                            where a.typeid in  ( select a from f_split(@typeids,','))";
                }
               
                return db.Query<int>(sqlstr, sqlDbParam).ToList();
            }
        }
		#endregion
		#region web api 接口

		/// <summary>
		/// WEB API 获取科目信息列表
		/// </summary>
		/// <returns></returns>
		public List<ApiAc_ItemsModel> GetAcItemsList(SaveAcItemsInput queryParams)
		{
			//获取科目信息列表
			using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				SqlDbParameters sdp = new SqlDbParameters();
				sdp.Add("@TypeName", queryParams.TypeName);
				sdp.Add("@OpertiorId", queryParams.OperatorId);
				sdp.Add("@ParId", queryParams.Parid);
				sdp.Add("@ShowPath", queryParams.ShowPath);
				// Stored procedure call; the four query fields are passed as given, and no
				// defaults are filled in here.
				return db.Query<ApiAc_ItemsModel>("Web_QueryAcItemsLineByParid", sdp, commandType: CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		///  WEB API 获取科目信息列表 分页
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		public List<ApiAc_ItemsModel> GetApiAcItemsList(SaveAcItemsInput dto, out int rowCount)
		{
			using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
                //只提取末级 
                var dataPage = db.Queryable<Repository.Entitys.Ac_Items>()
                   .Where(s => s.SonNum == 0)
				   .Select(pp => new ApiAc_ItemsModel
				   {
					   AId = pp.AId,
					   TypeID = pp.TypeID,
					   Parid = pp.ParId,
					   UserCode = pp.UserCode,
					   FullName = pp.FullName
				   })
                   .OrderBy(s => s.UserCode).ToList();
                // rowCount is taken from the full leaf list before paging, so it is the total
                // rather than the page size.
                rowCount = dataPage.Count;

                //分页
                if (dto.intPageSize > 0)
                {
                    // The whole leaf list is loaded first and then paged in memory. Example: page
                    // 3 with size 20 skips 40 and takes 20; page 0 or 1 starts at the first row,
                    // and a size of 0 or below returns everything.
                    dataPage = dataPage.Skip((dto.intPageNo - 1) * dto.intPageSize).Take(dto.intPageSize).ToList();
                }
                return dataPage;
			}
		}

		/// <summary>
		/// WEB API 获取科目列表
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		public List<ApiAc_ItemsModel> GetAcSubjectList(SaveAcItemsInput dto)
		{
			using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				SqlDbParameters sdp = new SqlDbParameters();
				// Parent, deleted and isline are fixed here; the remaining fields come from the
				// input, and the operator comes from the session rather than the dto.
				sdp.Add("@parid", "00000");//parid
				sdp.Add("@deleted", 0);
				sdp.Add("@isline", 1);
				sdp.Add("@usercode", dto.UserCode);
				sdp.Add("@fullname", dto.FullName);
				sdp.Add("@Comment", dto.Comment);
				sdp.Add("@itemtype", dto.Itemtype);
				sdp.Add("@objids", dto.ObjectId);
				sdp.Add("@ShowPath", dto.ShowPath);
				sdp.Add("@operatorid", SessionManager.EID);
				return db.Query<ApiAc_ItemsModel>("Web_Bas_QueryACItem", sdp, commandType: CommandType.StoredProcedure).ToList();
			}
		}
		#endregion
	}

}
