/*
 * Registers AutoMapper type maps for the manufacturing bills, both self-made and subcontracted.
 * They map save DTOs to repository entities, load DTOs to save or modify DTOs, generated output
 * rows to save or input rows, and one entity back to a DTO. All setup runs in the profile
 * constructor through the base class's CreateEnityMap, whose result is chained with AutoMapper's
 * ForMember. Row-level maps into entities override ShowOrder with the client-supplied __RowIndex;
 * no other member is configured here.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQC;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject;
using TelriDor.Web.Manufacture.Core.Entitys;
using Bill_SelfMadeQCFailBillEntity = TelriDor.Repository.Entitys.SelfMade.Bill_SelfMadeQCFailBillEntity;

namespace TelriDor.Web.Manufacture.Core
{

    /// <summary>
    /// Holds no state of its own; the constructor is its only member and does nothing but declare
    /// maps.
    /// </summary>
    public class ManufactureProfile : GalbeniaMapperProfile
    {

        /// <summary>
        /// Each call names one source and destination pair. A source may appear with several
        /// destinations, as the load DTOs below do, and the destination type requested at Map time
        /// selects which map applies.
        /// </summary>
        public ManufactureProfile()
        {


            #region 22.委外委外共用资料档取档案用
            //档案明细
            CreateEnityMap<BillUserDefineEntity, UserDefineBillDetailDto> ();
            #endregion

            #region  自制生产退料单10/23

            // Handover save DTOs go to entities with no member override, so unlike the detail maps
            // below they do not take ShowOrder from __RowIndex.
            CreateEnityMap<SelfMadeHandOverBillDetail_SaveDto, Bill_SelfMadeHandOverBill_Entity>();
            CreateEnityMap<Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto, Bill_SelfMadeHandOverBill_MultiHandOver_Entity>();
            CreateEnityMap<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto, Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity>();

            #endregion

            #region 自制生产发出单
            CreateEnityMap<SelfMadePQSendBill_SaveDto, Bill_SelfMadePQSendBillEntity>();//主表
            // Example: a grid row sent with __RowIndex 3 is stored with ShowOrder 3. The stored
            // order follows the value the client sent, not the row's position in the incoming
            // list.
            CreateEnityMap<SelfMadePQSendBillDetail_SaveDto, Bill_SelfMadePQSendBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            }); //明细表
            #endregion

            #region 自制生产检验报告 Core-自制生产检验
            CreateEnityMap<SelfMadeQCBill_SaveDto, Bill_SelfMadeQCBillEntity>();//主表
            CreateEnityMap<SelfMadeQCBillDetail_SaveDto, Bill_SelfMadeQCBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });

            // The alias directive at the top makes this name resolve to the type in the SelfMade
            // repository namespace, so failed-inspection rows land in that entity with the same
            // ShowOrder rule.
            CreateEnityMap<SelfMadeQCFailInputBillDetail, Bill_SelfMadeQCFailBillEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion

            #region 12 自制生产入库单 CoreMap自制 用到的AUtoMapper
            //输入单号生成单的时候用到的
            CreateEnityMap<GenSelfMadeReceiveBill_Product_Output, SelfMadeReceiveBill_Product_SaveDto>();
            // Generated material rows become the same save DTO that loaded material rows use
            // below, so both paths end in one DTO type.
            CreateEnityMap<GenSelfMadeReceiveBill_Material_Output, SelfMadeReceiveBill_Material_SaveDto>();
            #endregion

            #region 9.自制制程检验报告 自制生产检验-检验不良单 Core-自制生产检验-检验不良单
            CreateEnityMap<SelfMadeQCItemsBill_SaveDto, Bill_SelfMadeQCItemsBillEntity>();//主表
            // This is one of two sources for Bill_SelfMadeQCItemsBillDetailEntity;
            // SelfMadeQCItemsInputBillDetail at the end of the constructor is the other.
            CreateEnityMap<SelfMadeQCItemsBillDetail_SaveDto, Bill_SelfMadeQCItemsBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion

            #region 13自制生产入库单 CoreMap自制生产入库单
            //Core-Map自制生产入库单 加载制单页面
            CreateEnityMap<SelfMadeReceiveBillIndex_LoadBillDto, SelfMadeReceiveBillIndex_AllModifyLoadBillDto>();
            // The load DTO also appears as the source of the modify-load map just above. Both maps
            // coexist because the caller's requested destination type chooses between them.
            CreateEnityMap<SelfMadeReceiveBillIndex_LoadBillDto, SelfMadeReceiveBillIndex_SaveDto>();
            CreateEnityMap<SelfMadeReceiveBill_Material_LoadBillDto, SelfMadeReceiveBill_Material_SaveDto>();
            CreateEnityMap<SelfMadeReceiveBill_Product_LoadBillDto, SelfMadeReceiveBill_Product_SaveDto>();
            #endregion
            #region 自制品物料回冲单
            CreateEnityMap<SelfMadeMeterialBillIndex_LoadBillDto, SelfMadeMeterialBillIndex_AllModifyLoadBillDto>();
            CreateEnityMap<SelfMadeMeterialBillIndex_LoadBillDto, SelfMadeMaterialBillIndexDto>();
            // Source and destination are the same type, which lets the mapper produce a separate
            // instance filled from an existing detail DTO.
            CreateEnityMap<SelfMadeMaterialBillDetailDto, SelfMadeMaterialBillDetailDto>();
            CreateEnityMap<SelfMadeMaterialBill_Product_LoadBillDto, SelfMadeMaterialBill_Product_SaveDto>();
            // Unlike most maps here, this one runs from a repository entity to a DTO, turning
            // procedure material records into material quantity DTOs.
            CreateEnityMap<ProcedureMaterialEntity, SelfMadeMaterialBillProductMaterialQtyDto>();
            #endregion

            #region 13 委外生产入库单 Core-Map委外 用到的AUtoMapper
            //加载制单页面
            CreateEnityMap<SubcontractReceiveBillIndex_LoadBillDto, SubcontractReceiveBillIndex_AllModifyLoadBillDto>();
            // Same one-source, two-destination pattern as the self-made receive bill: the load DTO
            // feeds both the modify view and the save DTO.
            CreateEnityMap<SubcontractReceiveBillIndex_LoadBillDto, SubcontractReceiveBillIndex_SaveDto>();
            CreateEnityMap<SubcontractReceiveBill_Material_LoadBillDto, SubcontractReceiveBill_Material_SaveDto>();
            CreateEnityMap<SubcontractReceiveBill_Product_LoadBillDto, SubcontractReceiveBill_Product_SaveDto>();

            //输入单号生成单的时候用到的
            CreateEnityMap<GenSubcontractReceiveBill_Product_Output, SubcontractReceiveBill_Product_SaveDto>();
            CreateEnityMap<GenSubcontractReceiveBill_Material_Output, SubcontractReceiveBill_Material_SaveDto>();
            #endregion

            #region 委外退回单 加载制单页面
            CreateEnityMap<SubcontractBackBillIndex_LoadBillDto, SubcontractBackBillIndex_AllModifyLoadBillDto>();
            CreateEnityMap<SubcontractBackBillIndex_LoadBillDto, SubcontractBackBillIndex_SaveDto>();
            CreateEnityMap<SubcontractBackBill_Material_LoadBillDto, SubcontractBackBill_Material_SaveDto>();
            CreateEnityMap<SubcontractBackBill_Product_LoadBillDto, SubcontractBackBill_Product_SaveDto>();
            #endregion

            #region 委外制程检验单 Core
            // Qualified through the enclosing namespace, so this name resolves to the type in
            // Application.SubcontractQCItems.
            CreateEnityMap<Application.SubcontractQCItems.SubcontractQCItemsBill_SaveDto, Bill_SubcontractQCItemsBillEntity>();//主表
            // One of two sources for Bill_SubcontractQCItemsBillDetailEntity. Both this map and
            // the SubcontractQCItemsInputBillDetail map set ShowOrder from __RowIndex, so any
            // change to the ordering rule has to be made in both.
            CreateEnityMap<SubcontractQCItemsBillDetail_SaveDto, Bill_SubcontractQCItemsBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion
            #region 委外品检验单 Core-Map tbSubcontractQC-按物料资料档
            // The header goes to Bill_SubcontractQCBillEntityDto while detail rows go to
            // Bill_SubcontractQCBillEntity, so callers must ask for those exact destination types.
            CreateEnityMap<SubcontractQCBill_SaveDto, Bill_SubcontractQCBillEntityDto>();//主表
            CreateEnityMap<SubcontractQCBillDetail_SaveDto, Bill_SubcontractQCBillEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });

                // Failed-inspection input rows for subcontracted goods follow the same ShowOrder
                // rule as the detail rows above.
                CreateEnityMap<SubcontractQCFailInputBillDetail, Bill_SubcontractQCFailBillEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });

            #endregion

            #region 委检验不合格品处理单
            CreateEnityMap<SubcontractQCRejectBillInput, Bill_SubcontractQCRejectBillEntity>();
            // Detail rows can reach this entity in two steps: a generated output is first mapped
            // to this input detail by the next map, then by this one to the entity.
            CreateEnityMap<SubcontractQCRejectBillInputDetail, Bill_SubcontractQCRejectBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            // No ShowOrder or __RowIndex override is set at this step, so a generated row carries
            // a row index only through name matching.
            CreateEnityMap<GenSubcontractQCRejectBillOutput, SubcontractQCRejectBillInputDetail>();


            #endregion



            #region 16 委外物料发出单  Core-Map委外物料发出单 加载制单页面
            CreateEnityMap<SubcontractMaterialBillIndex_LoadBillDto, SubcontractMaterialBillIndex_AllModifyLoadBillDto>();
            CreateEnityMap<SubcontractMaterialBillIndex_LoadBillDto, SubcontractMaterialBillIndex_SaveDto>();
            CreateEnityMap<SubcontractMaterialBill_Material_LoadBillDto, SubcontractMaterialBill_Material_SaveDto>();
            CreateEnityMap<SubcontractMaterialBill_Product_LoadBillDto, SubcontractMaterialBill_Product_SaveDto>();
            #endregion

            #region 委外费用分摊
            // Share-fee load DTOs map to save DTOs by name matching alone, with no ordering
            // override.
            CreateEnityMap<Bill_SubcontractShareFeeIndex_LoadBillDto, SubcontractShareFeeIndex_SaveDto>();
            CreateEnityMap<Bill_SubcontractShareFeeDetail_LoadBillDto, SubcontractShareFeeDetail_SaveDto>();
            #endregion

            #region 不合格品处理单
            CreateEnityMap<SelfMadeQCRejectInput, Bill_SelfMadeQCRejectBillEntity>();
            // Self-made reject detail rows take ShowOrder from __RowIndex, matching the
            // subcontract reject bill.
            CreateEnityMap<SelfMadeQCRejectBillInputDetail, Bill_SelfMadeQCRejectBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            // Generated reject outputs become input details first, which then pass through the map
            // above to reach the entity.
            CreateEnityMap<GenSelfMadeQCRejectBillOutput, SelfMadeQCRejectBillInputDetail>();
            #endregion

            #region  6.SubcontractPQSendBill 委外生产发出单
            CreateEnityMap<SubcontractPQSendBill_SaveDto, Bill_SubcontractPQSendBillEntityDto>();
            // The subcontract send bill follows the subcontract inspection pattern: the header
            // goes to a type named EntityDto, and detail rows go to
            // Bill_SubcontractPQSendBillEntity with ShowOrder taken from __RowIndex.
            CreateEnityMap<SubcontractPQSendBillDetail_SaveDto, Bill_SubcontractPQSendBillEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion


            #region 9.自制生产制程检验报告单转换数据表配置


            // This second input shape ends in the same entity as SelfMadeQCItemsBillDetail_SaveDto
            // and applies the same ShowOrder rule.
            CreateEnityMap<SelfMadeQCItemsInputBillDetail, Bill_SelfMadeQCItemsBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion

            #region 9.委外制程检验单转换数据表配置

            // This second input shape ends in the same entity as
            // SubcontractQCItemsBillDetail_SaveDto and applies the same ShowOrder rule.
            CreateEnityMap<SubcontractQCItemsInputBillDetail, Bill_SubcontractQCItemsBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt =>
            {
                //项次用前端传过来的
                opt.MapFrom(src => src.__RowIndex);
            });
            #endregion
        }
    }
}
