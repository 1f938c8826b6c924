/*
 * Serves the page that turns a saved assembly/disassembly template into a bill. Initialize copies
 * the selected template's ID, name, maker name, bill type and PacketDiff from
 * ProduceModelToDraftDto into the page context, together with the rounding digits for quantities.
 * GetPFullName returns the product names in the template for one assembly type.
 * ProduceModelToBillDraft runs the stored procedure Gp_ProduceModelToDraft with the user's
 * quantity and warehouses and turns its return code into a message. Both web methods log database
 * errors and then rethrow them.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.ReportModules.Stocks.ProduceModel
{
    public class ProduceModelToDraft : ParamsPagerController<ProduceModelToDraftDto>
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");
        public override void Initialize()
        {
            base.Initialize();
            Context["packetmodelid"] = pageParams.PacketModelID;
            Context["ModelName"] = pageParams.ModelName;
            Context["PUserName"] = pageParams.PFullName;
            // Number of decimal places for quantities, taken from the digit configuration for
            // DigitType.Qty.
            Context["sysQtyConfig"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty);
            // drafttype and modeldrafttype both start with the same value, pageParams.DraftType.
            Context["drafttype"] = pageParams.DraftType;
            Context["modeldrafttype"] = pageParams.DraftType;
            Context["packetdiff"] = pageParams.PacketDiff;
        }
        /// <summary>
        /// 获取模板中商品名称
        /// </summary>
        /// <param name="PacketModelID"></param>
        /// <param name="DraftType"></param>
        /// <returns></returns>
        [WebMethod()]
        public string GetPFullName(long PacketModelID,int DraftType)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // Builds one semicolon-separated string of the distinct product full names in
                    // the template's detail rows of the given AssemblyType. FOR XML PATH('') joins
                    // the names into ";A;B", and STUFF removes the first character, giving "A;B".
                    // When no rows match, the result is NULL, which comes back as null.
                    string searchSql = @"SELECT STUFF((SELECT ';'+PFullName FROM (SELECT DISTINCT A.PacketModelID,P.FullName AS PFullName FROM  PacketModel_Index A
                INNER JOIN PacketModel_Detail B ON A.PacketModelID=B.PacketModelID
                INNER JOIN Bas_PType P ON P.PID=B.PID
                WHERE B.AssemblyType=@DraftType  AND A.PacketModelID =@PacketModelID GROUP BY A.PacketModelID,P.FullName)RE  WHERE PacketModelID=RE.PacketModelID FOR XML PATH('')),1,1,'') ";
                    var parameter = new SqlDbParameters();
                    parameter.Add("@PacketModelID", PacketModelID);
                    parameter.Add("@DraftType", DraftType);
                    var result = context.ExecuteScalar<string>(searchSql, parameter);
                    return result;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 调用存储过程按组装拆卸模板生成组装拆卸单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod()]
        public string ProduceModelToBillDraft(ProduceModelToDraftDto input)
        {
            string outBillCode = string.Empty;
            // -1 is only a starting value; the procedure's return value replaces it before any
            // check is made.
            int outResult = -1; 
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@OperatorId", SessionManager.EID);
                    parameter.Add("@PacketModelID", input.PacketModelID);
                    parameter.Add("@inputMQty", input.Qty);                  
                    parameter.Add("@KinID", input.KInID);
                    parameter.Add("@KoutID", input.KOutID);
                    parameter.Add("@drafttype", input.DraftType);
                    parameter.Add("@PacketDiff", input.PacketDiff);
                    // The caller's address from the current HTTP request is passed along with the
                    // operator ID.
                    parameter.Add("@clientip", base.HttpContext.Request.UserHostAddress);                    
                    // Output parameter that receives the generated bill code; it is read back
                    // right after the call.
                    parameter.Add("@outBillCode", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    outResult = context.ExecuteReturnValueProcedure("Gp_ProduceModelToDraft", parameter);
                    outBillCode = parameter.Get<string>("@outBillCode");
                    // Return code 0 means success, and the message includes the new bill code.
                    // Codes -10 to -15 each stand for one validation failure: a disabled product,
                    // a disabled in or out warehouse, invalid detail products, warehouses in
                    // different branches, or mixed cost algorithms when difference cost is
                    // recalculated by amount ratio. Any other code gives a general failure text.
                    if (outResult == 0)
                        return "组装拆卸单，" + outBillCode + "按计划生产数量生成成功";
                    else if (outResult == -10)
                        return "生成的商品已经被停用,请重新选择！";
                    else if (outResult == -11)
                        return "入库仓库已经被停用，请重新选择！";
                    else if (outResult == -12)
                        return "出库仓库已经被停用，请重新选择！";
                    else if (outResult == -13)
                        return "单据明细中存在无效或被停用的商品！";
                    else if (outResult == -14)
                        return "出库仓库与入库仓库必须属于同一分支机构！";
                    else if (outResult == -15)
                        return "使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！";
                    else
                        return "组装拆卸单生成失败！";
                }
                catch (Exception ex)
                {
                    // Logged by message only and then rethrown, so the page receives the exception
                    // instead of a message string.
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }
        }
    }
}
