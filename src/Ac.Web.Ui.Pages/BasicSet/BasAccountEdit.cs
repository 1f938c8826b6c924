/*
 * Backs the page that creates, copies, edits or re-classifies an account record, selected by
 * operationtype. Initialize loads the currency and unit dropdown lists, builds the account DTO and
 * a BasAccountUserCodeEditInfo, and puts both into Context along with a flag that controls whether
 * the save button is shown. The page posts them back to Save. Save checks permission and then runs
 * BaseCheck, whose CheckUsercode loads the parent field. Only after that does Save map the DTO
 * into the model field, fill derived columns, and insert or update. The order matters because
 * FieldProcessing, BaseCheck and ModifyParent read parent, and Insert and Modify write model.
 */
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.BaseInfo;
using Ac.Model.QueryParams.BaseInfo;
using Ac.Model.System;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Script;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class BasAccountEdit : PageController<AcBasAccountEditParams>
    {
        /// <summary>
        /// Parent account row, set by CheckUsercode during Save and null before that. BaseCheck,
        /// FieldProcessing and ModifyParent all read it.
        /// </summary>
        private Ac_Bas_Account_Db parent;
        /// <summary>
        /// Row to be written, mapped from the posted DTO in Save once the checks pass.
        /// </summary>
        private Ac_Bas_Account_Db model;
        public override void Initialize()
        {
            base.Initialize();
            // Trimmed so that the prefix and Substring arithmetic in GetUserCode works on the bare
            // code.
            if (!pageParams.curusercode.IsNullOrEmpty())
            {
                pageParams.curusercode = pageParams.curusercode.Trim();
            }
            var query = new BaseInfoQueryService();

            //fk数据 币种
            var dataCurrency = query.GetCurrencylist();
            // Removes only the first currency with sysrow set. Breaking right after Remove also
            // stops the index loop from running over the shifted list.
            for (int i = 0; i < dataCurrency.Count; i++)
            {
                if (dataCurrency[i].sysrow)
                {
                    dataCurrency.Remove(dataCurrency[i]);
                    break;
                }
            }
            // Placeholder rows go at the top of the list. Because BaseCheck rejects ValidCid <= 0
            // when ValidCurrency is set, cid 0 acts as "nothing chosen".
            dataCurrency.Insert(0, new Ac_Bas_Currency_Dto() { cid = 0, fullname = "请选择默认币种" });
            dataCurrency.Insert(1, new Ac_Bas_Currency_Dto() { cid = 9999, fullname = "所有币种" });

            //fk数据 计量单位
            var dataPTypeUnit = query.GetPTypeUnitlist();
            // UId 0 is the placeholder; BaseCheck rejects UnitId <= 0 when ValidQty is set.
            dataPTypeUnit.Insert(0, new Ac_Bas_PType_Unit_Dto() { UId = 0, FullName = "请选择默认计量单位" });

            Context["dataCurrency"] = dataCurrency;
            Context["dataPTypeUnit"] = dataPTypeUnit;


            var OBJ = new Ac_Bas_Account_Dto();
            var tempData = new BasAccountUserCodeEditInfo();
            var id = pageParams.id;

            // Types 1 and 4 start from a blank DTO filled with the generated code, level and type.
            // Types 2 and 3 load the stored row by id. Type 3 keeps the stored code, while type 2
            // takes a generated one and zeroes the child counters.
            if (pageParams.operationtype == 1 || pageParams.operationtype == 4)
            {
                tempData = GetUserCode(pageParams);
                OBJ.UserCode = tempData.UserCode;
                OBJ.Leveal = tempData.Leveal;
                OBJ.Type = tempData.Kmtype;
            }
            else if (pageParams.operationtype == 2 || pageParams.operationtype == 3)
            {
                OBJ = ObjectMapper.Mapping<Ac_Bas_Account_Dto>(DbManger.Queryable<Ac_Bas_Account_Db>().First(p => p.Id == pageParams.id));
                tempData = GetUserCode(pageParams);
                if (pageParams.operationtype == 2)
                {
                    OBJ.UserCode = tempData.UserCode;
                    OBJ.SonCount = 0;
                    OBJ.SonNum = 0;
                }
            }


            OBJ.AcType = pageParams.actype;
            // The flags come from Type1 (2 gives TypeBank, 1 gives TypeCash), and FieldProcessing
            // maps them back on save. Except when editing, a code starting with 1001 or 1002 also
            // forces the matching flag on.
            OBJ.TypeBank = OBJ.Type1 == 2;
            OBJ.TypeCash = OBJ.Type1 == 1;
            if (pageParams.operationtype != 3)
            {
                if (OBJ.UserCode.StartsWith("1001"))
                {
                    OBJ.TypeCash = true;
                }
                if (OBJ.UserCode.StartsWith("1002"))
                {
                    OBJ.TypeBank = true;
                }
            }

            // Carries the source account id to Save, so that ClassifyUpdate can link the old and
            // new accounts when operationtype is 4.
            tempData.Id = id;
            if (pageParams.operationtype == 1 || pageParams.operationtype == 4)
            {
                OBJ.Direction = pageParams.direction;
            }
            Context["obj"] = OBJ;
            Context["tempData"] = tempData;
            Context["IsEnabledFinalAdjustment"] = OBJ.ValidCurrency;
            // Uses the same permission mapping as Save, and any other operationtype hides the
            // button.
            if (pageParams.operationtype == 1 || pageParams.operationtype == 2)
            {
                Context["btnSaveShow"] = UserPermission.Limit_Account_Add;
            }
            else if (pageParams.operationtype == 3)
            {
                Context["btnSaveShow"] = UserPermission.Limit_Account_Update;
            }
            else if (pageParams.operationtype == 4)
            {
                Context["btnSaveShow"] = UserPermission.Limit_Account_Classify;
            }
            else
            {
                Context["btnSaveShow"] = false;
            }



        }

        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<string> GetPyCode(string value)
        {
            // Lets the page fill PyCode from a typed name through DbSqlFun.GetPyCode.
            return new ObjResult<string>(DbSqlFun.GetPyCode(value));
        }

        public BasAccountUserCodeEditInfo GetUserCode(AcBasAccountEditParams pageParams)
        {
            return GetUserCode(pageParams.operationtype, pageParams.actype, pageParams.type, pageParams.leveal, pageParams.curusercode, pageParams.issys);
        }



        /// <summary>
        /// 获取新的科目编号
        /// </summary>
        /// <param name="operationtype"></param>
        /// <param name="acType"></param>
        /// <param name="Type"></param>
        /// <param name="Leveal"></param>
        /// <param name="curUserCode"></param>
        /// <param name="issys"></param>
        /// <returns></returns>
        private BasAccountUserCodeEditInfo GetUserCode(int operationtype, int acType, int Type, int Leveal, string curUserCode, bool issys)
        {
            // For type 4 the new account sits one level below curUserCode, so the level is raised
            // before any lengths are read.
            if (operationtype == 4) { Leveal++; }
            int curLength = 0;
            int upLenght = 0;
            int length = 0;
            string userCode = string.Empty;
            string ParUserCode = string.Empty;
            Ac_Sys_Finacial_Setting falncalSettings = CacheFinancialParameterSetting.Data;
            var settingType = falncalSettings.GetType();
            // curLength sums NumberLength1 through NumberLength{Leveal}, read by reflection from
            // the cached settings, and length is the current level's own length. Example: with
            // lengths 4, 2, 2 and Leveal 3, curLength is 8, length is 2 and upLenght is 6. Levels
            // 1 and 2 always use an upLenght of 4.
            for (int j = 1; j <= Leveal; j++)
            {
                curLength += (int)settingType.GetProperty(string.Format("NumberLength{0}", j)).GetValue(falncalSettings);
            }
            length = (int)settingType.GetProperty(string.Format("NumberLength{0}", Leveal)).GetValue(falncalSettings);
            if (Leveal <= 2) { upLenght = 4; } else { upLenght = curLength - length; }

            if (operationtype == 4)
            {
                // The first child is the parent code plus "1" left-padded to length, so "1001"
                // with length 2 gives "100101".
                userCode = curUserCode + "1".PadLeft(length, '0');
                ParUserCode = curUserCode;
            }
            else if (operationtype != 3)
            {
                // Takes the maximum existing sibling segment plus one. Level 1 uses the whole
                // code. Deeper levels use the segment starting at upLenght+1 (SUBSTRING is
                // 1-based) and count only siblings sharing the parent prefix. Example: with parent
                // "100102", length 2 and siblings 10010201 and 10010203, the result is 4, which
                // gives "10010204".
                string getCodeField = Leveal == 1 ? " MAX( UserCode)+1 " : string.Format("  MAX( SUBSTRING(UserCode, {0},{1} )) +1 ", upLenght + 1, length);
                string getCodeSql = @"
                SELECT  " + getCodeField + @"
                FROM dbo.Ac_Bas_Account 
                WHERE Sid =@sid AND AcType=1 AND Leveal= @leveal AND Type = @type ";
                if (Leveal > 1) { ParUserCode = curUserCode.Substring(0, upLenght); getCodeSql += "  AND LEFT(UserCode," + upLenght + ")=@parUserCode"; }
                userCode = DbManger.Ado.GetString(getCodeSql, new { sid = LoginUserInfo.Sid, leveal = Leveal, type = Type, parUserCode = ParUserCode });
                // When no sibling exists the query returns nothing, so numbering starts at "1",
                // which pads to "01" for length 2. At level 1 the returned value is used as it is.
                if (Leveal > 1) { if (userCode.IsNullOrEmpty()) { userCode = "1"; } userCode = ParUserCode + userCode.PadLeft(length, '0'); }
            }
            else if (Leveal > 1) { ParUserCode = curUserCode.Substring(0, upLenght); }

            return new BasAccountUserCodeEditInfo()
            {
                Leveal = Leveal,
                curLength = curLength,
                upLenght = upLenght,
                length = length,
                UserCode = userCode,
                ParUserCode = ParUserCode,
                operationtype = operationtype,
                actype = acType,
                Kmtype = Type,
                OldUserCode = operationtype == 3 ? curUserCode : string.Empty,
                issys = issys
            };
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="par"></param>
        /// <param name="editInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Account_Dto par, BasAccountUserCodeEditInfo editInfo)
        {
            // Uses the same mapping as Initialize, and any other operationtype is refused.
            bool allowed = (editInfo.operationtype == 1 || editInfo.operationtype == 2) ? UserPermission.Limit_Account_Add
                : editInfo.operationtype == 3 ? UserPermission.Limit_Account_Update
                : editInfo.operationtype == 4 && UserPermission.Limit_Account_Classify;
            if (!allowed) { return new ObjResult<bool>(false) { message = "没有操作权限" }; }
            var check = BaseCheck(par, editInfo);
            if (check.data)
            {
                // Mapped only after BaseCheck has passed and loaded parent, which FieldProcessing
                // needs.
                model = ObjectMapper.Mapping<Ac_Bas_Account_Db>(par);
                FieldProcessing(par, editInfo);
                if (new List<int> { 1, 2, 4 }.Contains(editInfo.operationtype)) { return Insert(par, editInfo); }
                else if (editInfo.operationtype == 3) { return Modify(); }
            }
            return check;
        }

        private ObjResult<bool> Insert(Ac_Bas_Account_Dto par, BasAccountUserCodeEditInfo editInfo)
        {
            // In SqlSugar, IgnoreColumns(true, false) skips null-valued columns, and the two date
            // columns are always left out.
            var result = DbManger.BizDb.Insertable<Ac_Bas_Account_Db>(model).IgnoreColumns(p => new { p.ModifyDate, p.CreateDate })
                  .IgnoreColumns(true, false).ExecuteReturnIdentity();

            if (result > 0)
            {
                // After the insert, the classify link is made and then the parent's counters are
                // raised. The overall result reports whether exactly one parent row changed.
                model.Id = result;
                ClassifyUpdate(editInfo);
                return ModifyParent();
            }
            else
            {
                return new ObjResult<bool>(result == 1);
            }
        }

        private ObjResult<bool> Modify()
        {
            // Only the listed columns are written, so Sid, AcType, TypeId, ParId and the child
            // counters stay unchanged. Success means exactly one row was updated.
            model.ModifyDate = DateTime.Now;
            return new ObjResult<bool>(DbManger.UpdateableAppointColumns(model, p => new
            {
                p.ModifyDate,
                p.UserCode,
                p.FullName,
                p.Name,
                p.PyCode,
                p.Direction,
                p.ValidCurrency,
                p.ValidCid,
                p.FinalAdjustment,
                p.Type1,
                p.ValidQty,
                p.UnitId,
                p.CheckBtype,
                p.CheckDepartment,
                p.CheckEmployee,
                p.CheckStock,
                p.CheckBrand,
                p.CheckStype,
                p.CheckProject,
                p.CheckPtype,
            }) == 1);
        }

        private ObjResult<bool> ModifyParent()
        {
            // Both counters are incremented from their current column values inside the UPDATE
            // itself.
            return new ObjResult<bool>(DbManger
                .Updateable<Ac_Bas_Account_Db>(p => new Ac_Bas_Account_Db() { SonCount = p.SonCount + 1, SonNum = p.SonNum + 1 },
                p => p.Id == parent.Id) == 1);
        }

        private ObjResult<bool> CheckUsercode(Ac_Bas_Account_Dto par, BasAccountUserCodeEditInfo code)
        {
            // Requires the parent prefix followed by exactly length digits. With "1001" and length
            // 2, "100105" passes and "10015" fails. At level 1 the prefix is empty.
            var patter = "^" + code.ParUserCode + "\\d{" + code.length + "}$";
            if (!Regex.IsMatch(par.UserCode, patter))
            {
                return new ObjResult<bool>(false) { message = "请使父类编号继承+该级长度规则填写科目编号" };
            }
            if (par.Leveal != 1)
            {
                // Looks up the parent by prefix within the same Sid, actype and Kmtype.
                parent = DbManger.Queryable<Ac_Bas_Account_Db>().First(p => p.UserCode == code.ParUserCode && p.Sid == LoginUserInfo.Sid && p.AcType == code.actype && p.Type == code.Kmtype);
                if (parent == null || parent.Id == 0) //在页面现在数据库已经检查过父节点是否存在了 所以此验证未否多余
                {
                    return new ObjResult<bool>(false) { message = string.Format("父节点科目编号【{0}】不存在", code.ParUserCode) };
                }
            }
            else
            {
                // At level 1 the parent is the row whose ParId is "00000" for this actype and
                // type.
                parent = DbManger.Queryable<Ac_Bas_Account_Db>().First(p => p.Sid == LoginUserInfo.Sid && p.ParId == "00000" && p.AcType == code.actype && p.Type == code.Kmtype);
            }
            // The duplicate check is skipped only for an edit that keeps the old code. Its scope
            // is Sid and actype, regardless of type.
            if (!(code.operationtype == 3 && code.OldUserCode == par.UserCode))
            {
                var any = DbManger.Queryable<Ac_Bas_Account_Db>().Any(p => p.Sid == LoginUserInfo.Sid && p.AcType == code.actype && p.UserCode == par.UserCode);
                if (any)
                {
                    return new ObjResult<bool>(false) { message = string.Format("编号【{0}】已存在", par.UserCode) };
                }
            }

            return new ObjResult<bool>(true);
        }

        private ObjResult<bool> BaseCheck(Ac_Bas_Account_Dto par, BasAccountUserCodeEditInfo code)
        {
            var checkEr = CheckUsercode(par, code);
            if (!checkEr.data) { return checkEr; }
            // Type must be between 1 and 6 and must equal the parent's Type.
            if (!new List<int> { 1, 2, 3, 4, 5, 6 }.Contains(par.Type) || parent.Type != par.Type) { return new ObjResult<bool>(false) { message = "科目类型错误" }; }
            if (par.ValidCurrency && par.ValidCid <= 0) { return new ObjResult<bool>(false) { message = "币种错误" }; }
            if (par.ValidQty && par.UnitId <= 0) { return new ObjResult<bool>(false) { message = "计量单位错误" }; }
            // OldUserCode is empty unless editing, so any IsSys account fails this check on
            // insert.
            if (par.IsSys && code.OldUserCode != par.UserCode) { return new ObjResult<bool>(false) { message = "统预置科目不能修改科目编号" }; }

            return new ObjResult<bool>(true);
        }

        private void FieldProcessing(Ac_Bas_Account_Dto par, BasAccountUserCodeEditInfo editInfo)
        {
            // Sid and AcType are taken from the parent, not from the posted DTO.
            model.Sid = parent.Sid;
            model.AcType = parent.AcType;
            model.PyCode = model.PyCode.IsNullOrEmpty() ? DbSqlFun.GetPyCode(model.FullName) : model.PyCode;
            if (editInfo.operationtype != 3)
            {
                // A new TypeId is generated under the parent's TypeId, and ParId links to the
                // parent by TypeId rather than by Id. Edits keep their existing values.
                model.TypeId = DbSqlFun.CreateAccountTypeId(model.AcType, parent.TypeId);
                if (model.TypeId.IsNullOrEmpty()) { throw new Exception("创建科目id异常"); }
                model.ParId = parent.TypeId;
            }
            model.ValidCid = model.ValidCurrency ? model.ValidCid : 0;
            model.UnitId = model.ValidQty ? model.UnitId : 0;
            // TypeCash is applied last, so it wins when both flags are set.
            model.Type1 = par.TypeBank ? 2 : model.Type1;
            model.Type1 = par.TypeCash ? 1 : model.Type1;

            if (!model.ValidCurrency)
            {
                model.ValidCid = 0;
            }
        }


        /// <summary>
        /// 分类调整处理科目关系
        /// </summary>
        /// <param name="editInfo"></param>
        private void ClassifyUpdate(BasAccountUserCodeEditInfo editInfo)
        {
            // Runs only for operationtype 4 and only when a source id was carried.
            if (editInfo.operationtype != 4) { return; }
            if (editInfo.Id <= 0) { return; }
            IocManager.Resolve<IAccountService>().ClassifyUpdate(editInfo.Id, model.Id);
        }

    }
}
