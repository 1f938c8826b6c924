/*
 * Tests how ParseGspxManager replaces configured page sections and how PageController.Build
 * handles an XML declaration. The first test puts ColumnsPerConfig in the container, so Execute
 * replaces each configured grid's content with one column named after its config ID, without any
 * database.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Galbenia.Dependency;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.UserParam;
using Xunit;

namespace Enterprise.Tests.TelriDorCore
{
    public class ParseGspxManagerTests
    {
        [Fact]
        public void ExecuteReplacesTheConfiguredSectionsUnderTheirMappedIDs()
        {
            // the module boots of other tests register the real ParseGspx; this one answers first
            if (!IocManager.Instance.IocContainer.Kernel.HasComponent(typeof(ColumnsPerConfig).FullName))
            {
                // Castle names a component after its implementation's full type name by default,
                // so the check keeps the registration from being added twice in one process;
                // IsDefault lets it win over a real ParseGspx that other tests register.
                IocManager.Instance.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<IParseGspx>().ImplementedBy<ColumnsPerConfig>().IsDefault().LifestyleTransient());
            }
            var doc = XDocument.Parse("<Page><Grid ConfigID='10'><Old/></Grid><Grid ConfigID='0'><Old/></Grid><Grid ConfigID='11'><Old/></Grid></Page>");
            var config = new Configuration { On = true, RootDoc = doc, PageConfigID = new Dictionary<string, string> { ["11"] = "12" } };

            new ParseGspxManager(config).Execute();

            var grids = doc.Root.Elements().ToList();
            // Traced: grid 10 keeps its ID and gets col10; grid 0 is left alone with its Old
            // child; grid 11 is renamed 12 by the mapping and gets col12, so the mapping applies
            // before the columns are built.
            Assert.Equal(new[] { "10", "0", "12" }, grids.Select(g => g.Attribute("ConfigID").Value));
            Assert.Equal(new[] { "col10", "Old", "col12" }, grids.Select(g => g.Elements().Single().Name.LocalName));

            var off = XDocument.Parse("<Page><Grid ConfigID='10'><Old/></Grid></Page>");
            new ParseGspxManager(new Configuration { On = false, RootDoc = off }).Execute();
            // Switched off, Execute leaves the page as it was.
            Assert.Equal("Old", off.Root.Element("Grid").Elements().Single().Name.LocalName);
        }

        private class XmlPage : PageController { }

        [Fact]
        public void APageWhoseRootFollowsTheDeclarationKeepsItsRoot()
        {
            using (var reader = new XmlTextReader(new StringReader("<?xml version=\"1.0\" encoding=\"utf-8\"?><Page><Grid ID=\"g\"/></Page>")))
            using (var stream = new XmlPage().Build(reader))
            {
                Assert.Equal("Page", XDocument.Load(stream).Root.Name.LocalName);
            }
        }

        private class Configuration : IParseGspxManagerConfiguration
        {
            public bool On;
            public bool IsOn => On;
            public XDocument RootDoc { get; set; }
            public IDictionary<string, string> PageConfigID { get; set; }
        }

        /// <summary>Gives each config ID one column named after it (the database lookup of the real one is left aside).</summary>
        private class ColumnsPerConfig : IParseGspx
        {
            /// <summary>
            /// Throws a FormatException on a key that is not a number; each numeric key gets
            /// exactly one column.
            /// </summary>
            public IDictionary<int, IList<XElement>> Conversion(ParseGspx_InParams rootDoc) =>
                rootDoc.NodeList.ToDictionary(n => int.Parse(n.Key), n => (IList<XElement>)new List<XElement> { new XElement("col" + n.Key) });
        }
    }
}
