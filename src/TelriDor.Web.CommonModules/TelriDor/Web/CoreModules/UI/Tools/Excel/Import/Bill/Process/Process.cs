using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class Process
    {
        protected IDbContext _dbContext;
        protected ConfigInfo _configInfo;

        /// <summary>
        /// Both arguments are stored as passed without null checks; subclasses use the protected
        /// fields directly.
        /// </summary>
        public Process(IDbContext dbContext, ConfigInfo configInfo)
        {
            _dbContext = dbContext;
            _configInfo = configInfo;
        }

        /// <summary>
        /// The products a row's product text names, among those the operator may see: by one of
        /// their barcodes when the import matches by barcode, else by code or by full name as the
        /// import matches; more than one row only where names repeat.
        /// </summary>
        protected Galbenia.Web.Script.IHashObjectList SelectPtypes(string value)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@EID", SessionManager.EID);
            // F_PType gives the login's product scope as a table source, spliced into the lookup
            var scope = _dbContext.SelectFirstRow(@"DECLARE @MangerPTypeID VARCHAR(500)
            SELECT  @MangerPTypeID = MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @EID
             SELECT  dbo.F_PType(@EID,@MangerPTypeID,0,0) AS ptype", parameters);
            var sql = " SELECT P.PID,P.deleted,StopBuy,P.typeId,sonnum,IfUseGoodsNum,FloatUID,IfSerial,IsService,SerialCount,Iscombinationproduct,I.ItemTypeid,I.IsCombined,CostingMethod,BaseUnitId FROM dbo.Bas_PType P"
                + " INNER JOIN " + scope.GetValue<string>("ptype", "Bas_PType") + " P1 ON P1.PID = P.PID LEFT JOIN dbo.Bas_PType_ItemType I ON P.ItemTypeid=I.ItemTypeid"
                + (_configInfo.Bybtypeentrycode ? " WHERE P.PID IN (SELECT PID FROM dbo.Bas_PType_EntryCode WHERE EntryCode = @Value)"
                    : _configInfo.BaseInfoKey == BaseInfoCheckerKey.ByFullName ? " WHERE P.FullName = @Value" : " WHERE P.UserCode = @Value");
            parameters = new SqlDbParameters();
            parameters.Add("@Value", value);
            return _dbContext.Select(sql, parameters);
        }

        /// <summary>
        /// Writes the product found onto the row: its PID, costing method, base unit and whether its
        /// free items combine.
        /// </summary>
        protected void SetPtype<T>(T detail, Galbenia.Web.Script.IHashObject ptype)
        {
            detail.SetPropertyValue("PID", ptype.GetValue("pid", string.Empty));
            detail.SetPropertyValue("CostingMethod", ptype.GetValue("costingmethod", 0));
            detail.SetPropertyValue("MUID", ptype.GetValue("baseunitid", 0));
            detail.SetPropertyValue("IsCombined", ptype.GetValue<int>("iscombined", 0) == 1);
        }
    }
}
