/*
 * Serves product API calls by mapping a lowercased method name to a handler that converts the
 * request body into an input object, calls the resolved product application service or queries the
 * database, and wraps the result in an ApiResponse. Most handlers round-trip the result through
 * JSON into a string-keyed dictionary, but the image handler passes its list through unchanged.
 * Saving first runs PacketPtypeInfo, which for one import type resolves unit names to unit ids and
 * creates missing units. After the save it reads back the saved product's type id. The stock and
 * serial handlers load table rows, then filter and page them in memory.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Models;
using TelriDor.Web.Api.Invoker.Dto.PtypeRepertory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class PtypeInvoker : BasicInvoker
    {
        /// <summary>
        /// The method name is lowercased before matching, so "SavePtype" and "saveptype" reach the
        /// same handler. A name matching no case returns the initial ApiCode.NULL response
        /// unchanged.
        /// </summary>
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse responseData = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "saveptype":
                    responseData = SavePtype();
                    break;
                case "stoporstartptype":
                    responseData = StopOrStartPtype();
                    break;
                case "deleteptype":
                    responseData = DeletePtype();
                    break;
                case "getptypeinfo":
                    responseData = GetPtypeInfo();
                    break;
                case "getbacthptypeinfo":
                    responseData = GetBacthPtypeInfo();
                    break;
                case "getptypeimage":
                    responseData = GetPtypeImage();
                    break;
                case "getptypelist":
                    responseData = GetPtypeList();
                    break;
                case "getptyperepertorylist":
                    responseData = GetPtypeRepertoryList();
                    break;
                case "getptypeseriallist":
                    responseData = GetPtypeSerialList();
                    break;
            }
            return responseData;
        }

        /// <summary>
        /// 新增、修改基础商品
        /// </summary>
        /// <returns></returns>
        private ApiResponse SavePtype()
        {
            // This label goes into both the success and failure messages. It keeps the edit
            // wording unless mType is 1.
            string OpType = "修改";
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            SavePtypeInput input = ConvertEntity<SavePtypeInput>(ApiParameter.Body);
            // When mType is 1, an ImportType of zero or less is defaulted to 1000, ITID is forced
            // to 2 and the label switches to the save wording. Because the default is 1000, such a
            // request only reaches PacketPtypeInfo's 1060 branch if the caller sent 1060 itself.
            if (input.mType == 1)
            {
                if (input.ImportType <= 0)
                {
                    input.ImportType = 1000;
                }

                input.ITID = 2;
                OpType = "保存";
            }
            // This must run before the service call so that unit names already hold resolved ids
            // when the input is saved.
            PacketPtypeInfo(input);
            SavePtypeOutput output = _service.SavePtype(input);
            // An Id above zero counts as success. The type id is then read from Bas_PType by that
            // Id and added as TypeId: for example, Id 57 yields the typeId stored on the row with
            // PID 57, or an empty string if no row matches.
            if (output.Id > 0)
            {
                Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(output));
                backInfo.Add("TypeId", GetPtypeIdById(output.Id)); 
                return new ApiResponse(ApiCode.SUCCESS, "商品" + OpType + "成功！", backInfo);
            }
            else
            {
                // On failure the same output shape comes back with an empty TypeId, so the key is
                // present in both outcomes.
                Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(output));
                backInfo.Add("TypeId", string.Empty);
                return new ApiResponse(ApiCode.SavePtypeFailed, "商品" + OpType + "失败！", backInfo);
            }
        }


        /// <summary>
        /// 启用、停用基础商品
        /// </summary>
        /// <returns></returns>
        private ApiResponse StopOrStartPtype()
        {
            string OpType = "启用";
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            StartOrStopInput input = ConvertEntity<StartOrStopInput>(ApiParameter.Body);
            // Only an IsStart of 0 counts as disabling; any other value, negatives included, keeps
            // the enable wording. The code is SUCCESS whatever StopOrStart returns.
            if (input.IsStart == 0)
            {
                OpType = "停用";
            }
            Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_service.StopOrStart(input)));
            return new ApiResponse(ApiCode.SUCCESS, "商品" + OpType + "成功！", backInfo);
        }

        /// <summary>
        /// 删除基础商品
        /// </summary>
        /// <returns></returns>
        private ApiResponse DeletePtype()
        {
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            DeletePtypeInput input = ConvertEntity<DeletePtypeInput>(ApiParameter.Body);
            // As with enabling, a SUCCESS code is sent whatever the service returns.
            Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_service.DeletePtype(input)));
            return new ApiResponse(ApiCode.SUCCESS, "商品删除成功！", backInfo);
        }

        /// <summary>
        /// 获取基础商品信息
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeInfo()
        {
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            SavePtypeInput input = ConvertEntity<SavePtypeInput>(ApiParameter.Body);
            Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_service.GetPtypeInfo(input)));
            return new ApiResponse(ApiCode.SUCCESS, "获取商品信息成功！", backInfo);
        }

        /// <summary>
        /// 获取批量基础商品信息
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetBacthPtypeInfo()
        {
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            // The body is converted to a list. Each element gets its own GetPtypeInfo call in
            // order, so three elements give three service calls and a DetailList of three entries
            // in the same order.
            List<SavePtypeInput> input = ConvertEntity<List<SavePtypeInput>>(ApiParameter.Body);
            List<object> _basicData = new List<object>();
            foreach (SavePtypeInput singleInput in input)
            {
                object _single = _service.GetPtypeInfo(singleInput);
                _basicData.Add(_single);
            }
            Dictionary<string, object> backInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData()
            {
                DetailList = _basicData
            }));
            return new ApiResponse(ApiCode.SUCCESS, "获取商品信息成功！", backInfo);
        }

        /// <summary>
        /// 获取基础商品列表
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeList()
        {
            try
            {
                IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
                SavePtypeInput input = ConvertEntity<SavePtypeInput>(ApiParameter.Body);
                int rowCount = 0;
                // The service fills rowCount through the out parameter. That count is returned as
                // CountRows alongside the rows in DetailList.
                List<ApiPtypeModel> backInfo = _service.GetPtypeList(input, out rowCount);
                Dictionary<string, object> returnInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(
                    new ApiResultData()
                    {
                        CountRows = rowCount,
                        DetailList = backInfo
                    }));
                return new ApiResponse(ApiCode.SUCCESS, "获取商品列表成功！", returnInfo);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into an error response that carries the
                // exception message, rather than being rethrown.
                TelriDor.LoggerExtension.Error(Logger,ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取商品列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取基础商品的图片列表
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeImage()
        {
            IPTypeAppService _service = IocManager.Resolve<IPTypeAppService>();
            PtypeImageInput input = ConvertEntity<PtypeImageInput>(ApiParameter.Body);
            // Unlike the other handlers, this list goes into the response as is, without the JSON
            // round-trip into a dictionary.
            List<BaseImageOutput> backInfo = _service.GetPtypeImage(input);
            return new ApiResponse(ApiCode.SUCCESS, "获取商品图片成功！", backInfo);
        }

        /// <summary>
        /// Returns the typeId of the Bas_PType row whose PID equals pid, or an empty string when no
        /// row is found.
        /// </summary>
        private string GetPtypeIdById(int pid)
        {
            using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", pid);
                IHashObject tid = context.SelectFirstRow("SELECT typeId FROM dbo.Bas_PType WHERE PID=@pid",parameters);
                if (tid != null)
                {
                    return tid.GetValue<string>("typeid");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 导入的计量单位为名称，需转换为单位ID，不存在时自动新增
        /// </summary>
        /// <param name="input"></param>
        public void PacketPtypeInfo(SavePtypeInput input)
        {
            // Conversion applies only when ImportType is exactly 1060. For any other value the
            // units and ids are left as sent.
            if (input.ImportType != 1060) return;
            if (input.Units != null)
            {
                // Each unit's UId is replaced by the id found or created for its FullName. A unit
                // that cannot be resolved gets 0.
                foreach (PTypeUnitEntity t in input.Units)
                {
                    t.UId=GetPtypeUID(t.FullName);
                }
            }
            
            if (input.EntryCodes != null)
            {
                // Each entry code names its unit in its Value, and that name is resolved the same
                // way as the unit list.
                foreach (var m in input.EntryCodes)
                {
                    m.Value.UId=GetPtypeUID(m.Value.FullName);
                }
            }

            // The first unit flagged IsBaseUnitId supplies the id for the base, stock, sale and
            // buy units alike. If no unit is flagged, these four ids keep their incoming values.
            // For example, units "box" (UId 5) and "piece" (flagged, UId 3) set all four ids to 3.
            if (input.Units!=null&&input.Units.Count>0)
            {
                PTypeUnitEntity m=input.Units.Where(s => s.IsBaseUnitId).FirstOrDefault();
                if (m!=null)
                {
                    int baseId= m.UId;
                    input.BaseUnitId = baseId;
                    input.StockUnitId = baseId;
                    input.SaleUnitId = baseId;
                    input.BuyUnitId = baseId;
                }
            }
        }

        /// <summary>
        /// Finds a unit id by exact full name, creating the unit when none exists and then reading
        /// it back. Returns 0 if the save throws or the row still cannot be found.
        /// </summary>
        private int GetPtypeUID(string fullname)
        {
            using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@fullname", fullname);
                IHashObject tid = context.SelectFirstRow("SELECT uid FROM dbo.Bas_PType_Unit WHERE fullname = @fullname", parameters);
                if (tid != null)
                {
                    return tid.GetValue<int>("uid");
                }
                else
                {
                    // The new unit uses the name as both its user code and its full name, with
                    // OpType "a" passed to DoSave.
                    PtypeUnitService service = new PtypeUnitService();
                    PtypeUnitDto dto = new PtypeUnitDto();
                    dto.UserCode = fullname;
                    dto.FullName = fullname;
                    dto.OpType = "a";
                    try
                    {
                        service.DoSave(dto);
                    }
                    catch (Exception)
                    {
                        return 0;
                    }

                    // Re-queries with the same parameter set, picking up the uid the database now
                    // holds for that name.
                    tid = context.SelectFirstRow("SELECT uid FROM dbo.Bas_PType_Unit WHERE fullname = @fullname", parameters);
                    if (tid != null)
                    {
                        return tid.GetValue<int>("uid");
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// 获取商品库存数据
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeRepertoryList()
        {
            try
            {
                // A null conversion result falls back to a default input, which means no version
                // filter and no paging.
                PtypeRepertoryInput input = ConvertEntity<PtypeRepertoryInput>(ApiParameter.Body) ?? new PtypeRepertoryInput();
                using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    ApiResultData rd=new ApiResultData();
                    // Every stock row is loaded and ordered by _ID before any filtering.
                    // DataVerSion is converted to a long so it can be compared with the requested
                    // version.
                    List<PtypeRepertoryModel> backInfo = context.Queryable<Main_GoodsStocksEntity>().Select(pp=> new PtypeRepertoryModel()
                    {
                        _ID=pp._ID,
                        PID = pp.PID,
                        KID = pp.KID,
                        Qty = pp.Qty,
                        DataVersionStr = Convert.ToInt64(pp.DataVerSion)
                    }).OrderBy(s=>s._ID).ToList();

                    // Keeps only rows whose version is at least the requested one. A request value
                    // of 0 or less returns every row.
                    if (input.DataVersionStr>0)
                    {
                        backInfo = backInfo.Where(s => s.DataVersionStr >= input.DataVersionStr).ToList();
                    }

                    // CountRows is taken after filtering but before paging, so it gives the total
                    // across all pages.
                    rd.CountRows = backInfo.Count;

                    if (input.intPageSize>0)
                    {
                        // Pages are numbered from 1: page 2 of size 50 skips 50 rows and takes the
                        // next 50. Page numbers 0 and 1 both return the first page, because Skip
                        // treats a negative count as zero.
                        backInfo = backInfo.Skip((input.intPageNo - 1) * input.intPageSize).Take(input.intPageSize).ToList();
                    }

                    rd.DetailList = backInfo;

                    Dictionary<string, object> returnInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(rd));
                    return new ApiResponse(ApiCode.SUCCESS, "获取商品库存成功！", returnInfo);
                }
            }
            catch (Exception ex)
            {
                TelriDor.LoggerExtension.Error(Logger, ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取商品库存失败，请确认后重试！失败原因：" + ex.Message);
            }
        }


        /// <summary>
        /// 获取商品序列号数据
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeSerialList()
        {
            try
            {
                PtypeRepertoryInput input = ConvertEntity<PtypeRepertoryInput>(ApiParameter.Body) ?? new PtypeRepertoryInput();
                using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    ApiResultData rd=new ApiResultData();
                    // Only serial rows with State 1 are read. The PID and KID filters are skipped
                    // when their value is 0 or less, and the Serial filter is skipped when empty.
                    List<PtypeRepertoryModel> backInfo = context.Queryable<Main_CruPtypeSerialEntity>().Where(s=>s.State==1).Select(pp=> new PtypeRepertoryModel()
                    {
                        _ID=pp._ID,
                        PID=pp.PID,
                        KID=pp.KID,
                        Serial = pp.Serial,
                        InKtypeTime = pp.InKtypeTime,
                        OutKtypeTime = pp.OutKtypeTime
                    }).OrderBy(s=>s._ID).ToList();

                    if (input.PID>0)
                    {
                        backInfo = backInfo.Where(s => s.PID == input.PID).ToList();
                    }

                    if (input.KID>0)
                    {
                        backInfo = backInfo.Where(s => s.KID == input.KID).ToList();
                    }

                    if (!string.IsNullOrEmpty(input.Serial))
                    {
                        // Uses a case-sensitive substring match on the serial text.
                        backInfo = backInfo.Where(s => s.Serial.Contains(input.Serial)).ToList();
                    }

                    // Counted after all filters and before paging, as in the stock list.
                    rd.CountRows = backInfo.Count;

                    if (input.intPageSize>0)
                    {
                        backInfo = backInfo.Skip((input.intPageNo - 1) * input.intPageSize).Take(input.intPageSize).ToList();
                    }

                    rd.DetailList = backInfo;

                    Dictionary<string, object> returnInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(rd));
                    return new ApiResponse(ApiCode.SUCCESS, "获取商品序列号成功！", returnInfo);
                }
            }
            catch (Exception ex)
            {
                TelriDor.LoggerExtension.Error(Logger, ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取商品序列号失败，请确认后重试！失败原因：" + ex.Message);
            }
        }
    }
}
