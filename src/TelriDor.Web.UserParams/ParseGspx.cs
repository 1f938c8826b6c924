/*
 * Parses a set of page configuration XML strings, keyed by config ID, into a flat list of elements
 * per ID, returning null when there are no nodes or no usable tenant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.UserParam;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.UserParams
{
    public class ParseGspx : IParseGspx,ITransientDependency
    {
        public ParseGspx()
        {

        }

        public IDictionary<int, IList<XElement>> Conversion(ParseGspx_InParams inParams)
        {
            // Every key must parse as an int; keys such as 1 and 01 parse to the same number and
            // make ToDictionary throw.
            IDictionary<int, string> _nodeList = inParams.NodeList.ToDictionary(item => int.Parse(item.Key), item => item.Value);
           
            if (_nodeList.Count <= 0)
            {//配置节点未传入，不先解析节点结果
                return null;
            }
            // EID is 0 for an operator login, so operator sessions also get null here.
            if (EID <= 0)
            {//租户EID未取到，不允许保存页面定义
                return null;
            }
            int _firstConfigID = _nodeList.ToList().FirstOrDefault().Key;
            GetTableName(_firstConfigID);
            IDictionary<int, IList<XElement>> _userParamList = new Dictionary<int, IList<XElement>>();
            foreach (var item in _nodeList)
            {
                // Takes the descendants of the root, not the root itself, in document order at all
                // depths; for <Page><A><B/></A></Page> the list is A then B.
                var userList = XDocument.Parse(item.Value).Elements()
                                  .Descendants().ToList();
                _userParamList.Add(item.Key, userList);
            }

            return _userParamList;
        }

        private string GetTableName(int configID)
        {
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                string sql = @"SELECT TOP 1 moduletablename FROM Sys_Column_ConfigMoudle where ConfigModuleID=@ConfigID";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ConfigID", configID);
                return dbContext.ExecuteScalar<string>(sql, parameters);
            }
        }

        private int EID
        {
            get
            {
                // Operator logins report 0 so that Conversion rejects them.
                if (SessionManager.IsLoginOp)
                {
                    return 0;
                }
                return SessionManager.EID;
            }
        }
    }
}
