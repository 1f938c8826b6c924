/*
 * Rewrites a page's XML in place through a resolved IParseGspx converter. Execute runs only when a
 * configuration exists and is on and a converter resolves. It gathers the elements carrying a
 * ConfigID, remaps each ID through PageConfigID and writes it back, and sends the serialized
 * elements keyed by ID to Conversion. It then replaces the content of the matching elements with
 * what comes back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core.UserParam
{
    public class ParseGspxManager : IParseGspxManager, ITransientDependency
    {
        /// <summary>
        /// This attribute name is shared by selection, remapping and the final match, so all three
        /// steps see the same IDs.
        /// </summary>
        private const string ConfigID_Key = "ConfigID";
        public IParseGspxManagerConfiguration Configuration { get; set; }
        public ParseGspxManager(IParseGspxManagerConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The converter is resolved anew on each Execute; a null result makes Execute return
        /// without touching the document.
        /// </summary>
        private IParseGspx parseGspxProvider()
        {
            return IocInstance.Resolve<IParseGspx>();
        }

        public void Execute()
        {
            if (Configuration == null)
            {
                return;
            }
            if (!Configuration.IsOn)
            {
                return;
            }
            var graspxPareseProvider = parseGspxProvider();
            if(graspxPareseProvider == null)
            {
                return;
            }
            var doc = Configuration.RootDoc;
            var visiableModels = GetConfigModels(doc);
            IDictionary<string, string> nodeList = new Dictionary<string, string>();
            foreach (var node in visiableModels)
            {
                var attributes = node.Attribute(ConfigID_Key);
                if (attributes == null)
                {
                    continue;
                }
                var key = attributes.Value;
                // Elements whose ConfigID is empty or 0 are left out of the conversion.
                if (string.IsNullOrEmpty(key) || key == "0")
                {
                    continue;
                }
                var configID = GetConfigID(key);
                if(key != configID)
                {
                    key = configID;
                    // The remapped ID is written back so that the replace loop below finds the
                    // element by its new ID.
                    node.SetAttributeValue(ConfigID_Key, configID);
                }
                // Keys must be unique after remapping; a second element with the same ID makes
                // Dictionary.Add throw.
                nodeList.Add(key, node.ToString());
            }
            var inputParam = new ParseGspx_InParams();
            inputParam.NodeList = nodeList;
            var replaceNodes = graspxPareseProvider.Conversion(inputParam);
            if (replaceNodes == null)
            {
                return;
            }
            foreach (var item in replaceNodes)
            {
                // Replaces the child content of the first element whose current ConfigID equals
                // the returned key. Every element here has the attribute, because GetConfigModels
                // keeps only those.
                visiableModels.Where(node => node.Attribute(ConfigID_Key).Value == item.Key.ToString()).FirstOrDefault().ReplaceNodes(item.Value);
            }            
        }

        private string GetConfigID(string key)
        {
            if(Configuration == null)
            {
                return key;
            }
            if(Configuration.PageConfigID == null)
            {
                return key;
            }
            var Changed_ConfigID = "-1"; 
            // With PageConfigID mapping 101 to 205, key 101 returns 205. A key that is not in the
            // map, or a missing map, comes back unchanged.
            if(Configuration.PageConfigID.TryGetValue(key,out Changed_ConfigID))
            {
                return Changed_ConfigID;
            }
            return key;
        }

        private List<XElement> GetConfigModels(XDocument doc)
        {
            return doc.Descendants().Where(node => node.Attribute(ConfigID_Key) != null).ToList();
        }

        public bool IsOn()
        {
            if(Configuration == null)
            {
                return false;
            }
            return Configuration.IsOn;
        }

        
    }
}
