/*
 * Saves, audits and posts self-made stock check bills by overriding the hooks of a generic bill
 * pass provider. PrepareData normalises the incoming DTO, ToEntity maps it to the header entity
 * with its detail rows, and AuditValidation and SubmitAudit consult the shared auditing provider
 * about the bill's state. SaveCore persists through the domain service, then stores user-defined
 * columns, attachments and the bill-code seed in the same database context. PassCore reloads the
 * stored header, runs the date, lock and audit checks, and then stamps poster and post time on the
 * header and detail tables.
 */
using Galbenia.AutoMappers;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockCheckIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor.DbConnection;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck
{
	/// <summary>
	/// 自制盘点单的保存,审核,过账
	/// </summary>
	public class SelfMadeStockCheckBillSavePassProvider : SelfMadeBaseBillPassVchProvider<SelfMadeStockCheckBillIndex_SaveDto
		, Bill_SelfMadeStockCheckIndex_Entity>, IPerThreadDependency
	{
		/// <summary>
		/// Domain service that SaveCore hands the mapped entity context to for the actual insert or
		/// update.
		/// </summary>
		protected readonly ISelfMadeStockCheckDomainService domainService;
		protected readonly SelfMadeMaterialSavePassProvider _selfMadeMaterialSavePassProvider;

		/// <summary>
		/// The base constructor runs first, so the logger, define manager, db factory and session
		/// it provides are available to build billAppUtils here.
		/// </summary>
		public SelfMadeStockCheckBillSavePassProvider(IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator,ISelfMadeStockCheckDomainService domainService,ISelfMadeBillPassService selfmadelPass,SelfMadeMaterialSavePassProvider selfMadeMaterialSavePassProvider)
			: base(passVchConfiguration, factory, indexPassValidator)
		{
			this.domainService = domainService;
			this.billAppUtils = new BillAppUtils(this.logger, this.defineManager, this.dbFactory, session);
			this.selfMadelPass = selfmadelPass;
			this._selfMadeMaterialSavePassProvider = selfMadeMaterialSavePassProvider;

		}
		private ISelfMadeBillPassService selfMadelPass;
		private BillAppUtils billAppUtils;
		/// <summary>
		/// IsDraftQty is forced to true before delegating, so the base initialisation and the
		/// optional action already see it set.
		/// </summary>
		public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
		{
			//确保为true
			this.configuration.Settings.IsDraftQty = true;
			base.InitializeConfiguration(action);
		}
		
		#region 数据处理
		/// <summary>
		/// Order matters: the comment is built from the raw details and header names, then
		/// quantities and branch ids are normalised, and the maker name is resolved last.
		/// </summary>
		protected override void PrepareData(SelfMadeStockCheckBillIndex_SaveDto obj)
		{
			//自动摘要
			obj.Comment = AutoCreateComment(obj);
			DealDetails(obj);
			//处理数量金额
			DealQtyAndMoney(obj);
			//处理制单人
			DealChecke(obj);

		}

		//处理数量金额
		private void DealQtyAndMoney(SelfMadeStockCheckBillIndex_SaveDto input)
		{
			// Each row's Qty is passed through the ToQty extension, and the header SID is copied
			// onto every row so details always carry the same branch as the header.
			foreach (var item in input.Details)
			{
                item.Qty = Convert.ToDecimal(item.Qty).ToQty();
				item.SID = input.SID;
			}
		}

		/// <summary>
		/// 自动摘要 计算
		/// 情况一：未填摘要时由车间、第一条物料名称、经手人生成
		/// 情况二：已填摘要时保留原摘要
		/// </summary>
		/// <param name="dto"></param>
		private string AutoCreateComment(SelfMadeStockCheckBillIndex_SaveDto dto)
		{
			// Keeps whatever summary the user typed; when it is empty, one is generated only if
			// the AutoCreateresume user setting is on, otherwise the result is an empty string.
			var comment = dto.Comment;

			// A null detail list is treated as empty, so the first material name simply stays
			// empty instead of failing.
			var Details = dto.Details ?? new List<SelfMadeStockCheckBillDetail_SaveDto>();
			var first = string.Empty;
			var store = string.Empty;
			if (Details.Count > 0)
			{
				first = Details[0].FullName;

			}
            store = dto.WFullName;
			if (string.IsNullOrEmpty(comment) && this.userConfig.AutoCreateresume)
			{
				// Example: workshop "A", first row FullName "B", handler "C" gives "车间【A】盘点【B】等：C
				// " with a trailing space.
				return string.Format("车间【{0}】盘点【{1}】等：{2} ", store, first, dto.EFullName);
			}
			else if (!string.IsNullOrEmpty(comment))
			{
				return comment;
			}
			return string.Empty;
		}

		private void DealDetails(SelfMadeStockCheckBillIndex_SaveDto input)
		{
			foreach (SelfMadeStockCheckBillDetail_SaveDto item in input.Details)
			{
				
			}
		}

		/// <summary>
		/// Only new bills (BillNumberID &lt;= 0) get MakerName overwritten with the name looked up
		/// for Maker; edits keep the name the client sent.
		/// </summary>
		private void DealChecke(SelfMadeStockCheckBillIndex_SaveDto input)
		{
			if (input.BillNumberID <= 0)
			{
				string fullName = string.Empty;
				this.billAppUtils.FetchCheckeId(input.Maker, ref fullName);
				input.MakerName = fullName;
			}
		}

		#endregion
		#region 数据验证
		/// <summary>
		/// Reads the bill's current audit state from the database and writes it to both the DTO and
		/// the entity. OriginalDraft and TurnDown are stored as 0. A bill in the Auditing state
		/// yields an error result, and every other state is allowed.
		/// </summary>
		protected override BillHandleResult AuditValidation(SelfMadeStockCheckBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> doMainContext)
		{
			IfAuditStatus currentAudtiStatus = default(IfAuditStatus);
			IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();
			QueryBillStatusDto queryDto = new QueryBillStatusDto()
			{
				BillnumberID = input.BillNumberID,
				BillType = input.BillType,
			};
			currentAudtiStatus = provider.QueryBillStatus(doMainContext.dbContext, queryDto);

			input.IfAudit = (int)currentAudtiStatus;
			if (currentAudtiStatus == IfAuditStatus.OriginalDraft || currentAudtiStatus == IfAuditStatus.TurnDown)
			{
				input.IfAudit = 0;
			}

			doMainContext.Entity.IfAudit = input.IfAudit;
			if (currentAudtiStatus == IfAuditStatus.Auditing || currentAudtiStatus == IfAuditStatus.Auditing)
			{
				return new BillHandleResult()
				{
					BillNumberid = input.BillNumberID,
					Type = MsgType.WithError,
					Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode),
				};
			}

			return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
		}
		#endregion
		#region 审核
		/// <summary>
		/// Skipped entirely when the bill is already AuditedPass. Otherwise the header and detail
		/// entities are mapped into auditing parameters, and the user-defined fields are assigned
		/// after the mapping. The verify result then throws on Error, commits and returns a
		/// WithAuditConfirm result carrying the verifier's message in MetaData, or resets the
		/// stored state to OriginalDraft.
		/// </summary>
		protected override BillHandleResult SubmitAudit(SelfMadeStockCheckBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> doMainContext)
		{
			IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();
			//修改时状态
			if (input.IfAudit != (int)IfAuditStatus.AuditedPass)
			{
				var audittingMapper = new MapperConfiguration((configExpression) =>
				{
					configExpression.CreateMap<Bill_SelfMadeStockCheckIndex_Entity, AuditingReasonParams>();
					configExpression.CreateMap<Bill_SelfMadeStockCheckBill_Entity, AuditingReasonDetailsParams>();
				});
				var reasonParams = audittingMapper.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
				reasonParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
				reasonParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
				var result = provider.Verify(reasonParams);
				if (result.Result(AuditingResult.Error))
				{
					throw new TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException(new BillHandleResult()
					{
						BillNumberid = doMainContext.Entity.BillNumberID,
						Message = result.Msg,
						Type = MsgType.WithError
					});
				}
				if (result.Result(AuditingResult.WithAuditConfirm))
				{

					//如果要自动审核并且审核 就审核完了  ，如果是已自动审核，就压根不会走到个流程中
					doMainContext.dbContext.Commit();
					return new BillHandleResult() { BillNumberid = doMainContext.Entity.BillNumberID, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = result.Msg, Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode) };
				}
				else
				{
					//更新未审核状态
					var updateDto = new BillAuditUpdateDto()
					{
						BillnumberID = doMainContext.Entity.BillNumberID,
						BillType = (BillType)doMainContext.Entity.BillType,
						UpdateStatus = IfAuditStatus.OriginalDraft,
					};
					provider.UpdateBillIfAudit(doMainContext.dbContext, updateDto);
				}
			}

			return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
		}
		#endregion
		#region 保存核心
		/// <summary>
		/// User-defined columns are saved with the returned bill id before the result is inspected.
		/// Attachments and the code seed are written only when the domain save reports Success with
		/// WithOk.
		/// </summary>
		protected override BillHandleResult SaveCore(SelfMadeStockCheckBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> doMainContext)
		{
			var db = doMainContext.dbContext;

			var result = domainService.Save(doMainContext);
			#region 自定义项保存
			billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);
			#endregion

			if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
			{

				//保存附件信息
				var fileDto = new SaveAnnexEntity();
				fileDto.BillType = (int)dto.BillType;
				fileDto.BillNumberID = result.BillNumberid;
				fileDto.Annexids = dto.FileIDList;
				DomainEntityContext<SaveAnnexEntity> domainContext = new DomainEntityContext<SaveAnnexEntity>(doMainContext.dbContext, fileDto);
				billAppUtils.AttachFiles.SaveAnnex(domainContext);
				// Array.IndexOf acts as a membership test: the numbering seed is updated only when
				// BillCodeCreateTime is 0 or 2, and any other value such as 1 skips it.
				if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
				{
					//修改单据编号种子
					var seedDto = new SaveSeedEntity(db);
					seedDto.BillCode = dto.BillCode;
					seedDto.BillDate = dto.BillDate;
					seedDto.BillNumberID = result.BillNumberid;
					seedDto.BillType = dto.BillType;
					billAppUtils.BillCodeManager.SaveSeed(seedDto);
				}
			}
			return result;
		}
		#endregion
		protected override void TransactionBefore(SelfMadeStockCheckBillIndex_SaveDto obj, Bill_SelfMadeStockCheckIndex_Entity entity)
		{
		}

		#region 过账
		protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
		{
			base.PassCore_Before(db, input);

		}

		protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
		{
			base.PassCore_After(db, input);
			//采购单据过账更新服务器商贸零售价
			new BaseDomainService(db).BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
		}
		protected override void PassCoreCommit_After(PassBillIndexEntity input)
		{
			base.PassCoreCommit_After(input);
		}
		/// <summary>
		/// Besides the header map, user-defined DTOs map to their entity types and each detail
		/// row's __RowIndex becomes ShowOrder, so stored row order follows the client's row
		/// positions.
		/// </summary>
		protected override Bill_SelfMadeStockCheckIndex_Entity ToEntity(SelfMadeStockCheckBillIndex_SaveDto dto)
		{
			return dto.MapTo<Bill_SelfMadeStockCheckIndex_Entity>(cfg =>
			{
				cfg.CreateMap<UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
				cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
				cfg.CreateMap<SelfMadeStockCheckBillDetail_SaveDto, Bill_SelfMadeStockCheckBill_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
			});
		}
		/// <summary>
		/// Works from the header as stored in the database, not from a DTO. The date-lock check,
		/// the bill-date check and the audit-state check all run before Pass_UpdateDraft writes the
		/// poster and post time.
		/// </summary>
		protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
		{
			var indexEntity = this.indexPassValidator.Query<Bill_SelfMadeStockCheckIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
			//更新前校验日期是否锁定
			new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(),(BillType)indexEntity.BillType, indexEntity.SID, false, -999, indexEntity.BillNumberID, false);
			//验证
			var checkEntity = indexEntity.MapTo<CheckBillDateEntity>();
			indexPassValidator.CheckBillDate(dbContext, checkEntity);
			//有效性校验
			indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

			//柔性生产单据过账前校验
			Post_Before_CheckSelfMade(dbContext, entity);
			// The detail table name is passed both as the details table and as the product table.
			this.selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
			{
				DetailsTableName = "Bill_SelfMadeStockCheckBill",
				IndexTableName = "Bill_SelfMadeStockCheckIndex",
				ProductTableName = "Bill_SelfMadeStockCheckBill",
				Poster = entity.Poster,
				PostTime = entity.PostTime
			});//更新单据的过账人和过账时间

			//单据序列号：柔性生产的过账
			Post_Serial_SelfMadeDetail(dbContext, entity, indexEntity);

			return new BillHandleResult()
			{
				BillNumberid = indexEntity.BillNumberID,
				Type = MsgType.WithOk,
				Message = string.Format("编号为：{0}的单据过账成功！", indexEntity.BillCode)
			};
		}

		private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
		{
		}

		private void Post_Serial_SelfMadeDetail(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeStockCheckIndex_Entity indexEntity)
		{
			var input = new SelfMadeSerialPostEntity() 
			{
				BillDate = indexEntity.BillDate,
				BillNumberID = indexEntity.BillNumberID,
				BillType = indexEntity.BillType,
				DetailsTableName = "Bill_SelfMadeStockCheckBill",
				EID = indexEntity.EID,
				Poster = entity.Poster,
				PostTime = entity.PostTime,
				SID = indexEntity.SID,
				WID = indexEntity.WID
			};
		}


		/// <summary>
		/// Names the header and detail tables whose draft data belongs to this bill type, in that
		/// order.
		/// </summary>
		protected override IList<string> BillDraftTable()
		{
			return new List<string>
			{
				"Bill_SelfMadeStockCheckIndex",
				"Bill_SelfMadeStockCheckBill"
			};
		}
		#endregion

	}
}
