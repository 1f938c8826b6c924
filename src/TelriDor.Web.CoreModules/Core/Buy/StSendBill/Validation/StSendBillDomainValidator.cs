/*
 * Runs the checks for a StSendBillEntity in a fixed order: header, then details, then end, then a
 * last header check before save. The constructor keeps a database context and the bill, and builds
 * a common validator on that same context, so every check can reach all three.
 * PassProcessValidation is not part of that sequence; ProcessValidation never calls it.
 */
using SqlSugar;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Validation
{
    public class StSendBillDomainValidator: IStSendBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected StSendBillEntity StSendBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }
        
        /// <summary>
        /// Both arguments are stored as given. The common validator is built here on the same
        /// context object, so a new one exists for each validator instance.
        /// </summary>
        public StSendBillDomainValidator(IDbContext dbContext ,StSendBillEntity stSendBillEntity)
        {
            this.IDbContext = dbContext;
            this.StSendBillEntity = stSendBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        
        /// <summary>
        /// The check methods return nothing, so this sequence stops early only if a check throws; a
        /// header failure would then keep the detail, end and pre-save checks from running.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //1、单据头部校验
            this.CheckBillIndex(IsCruxDataModify);
            //2、单据明细校验
            this.CheckBillDetails(IsCruxDataModify, false);
            //3、单据尾部校验
            this.CheckBillEnd(true, true);
            //4、保存之前对单据头信息做补充性验证
            this.BeforeSaveIndexValidate();
        }

        #region 抽象方法区
        /// <summary>
        /// 单据头部校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            

        }

        /// <summary>
        /// 单据详细校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            
           
        }


        /// <summary>
        ///  单据结尾校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
           
        }


        /// <summary>
        /// 保存之前最后一步验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
           

        }

        /// <summary>
        /// 验证通过
        /// </summary>
        public void PassProcessValidation()
        {
           
        }
        #endregion
    }
}
