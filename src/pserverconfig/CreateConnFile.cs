/*
 * Builds a database connection description as XML and writes it to acs.dat in a Script folder
 * beside the application's base directory, with every byte XORed with 128. Encrypt drives the
 * whole path. CreateXmlFile fills a Config/Connection element from the ConnectionEntity given to
 * the constructor, using CreateNode for each setting. ConvertXmlToString then turns the document
 * into indented text.
 */
using System;
using System.IO;
using System.Xml;

namespace pserverconfig
{
    public class CreateConnFile
    {
        /// <summary>
        /// CreateXmlFile reads this on every call, so changes made to the entity after construction
        /// appear in the next file written.
        /// </summary>
        private ConnectionEntity model;

        public CreateConnFile(ConnectionEntity md)
        {
            model = md;
        }

        /// <summary>
        /// 创建数据库连接字符串文件(Xml文件)
        /// </summary>
        /// <returns>返回创建的xml文件</returns>
        public XmlDocument CreateXmlFile()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode head = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");//Xml头
            xmlDoc.AppendChild(head);
            XmlNode rootNode = xmlDoc.CreateElement("Config");//根节点
            xmlDoc.AppendChild(rootNode);
            XmlNode dbConn = xmlDoc.CreateElement("Connection");//连接节点
            rootNode.AppendChild(dbConn);

            // Each setting becomes an attribute of Connection, giving e.g. <Config><Connection
            // source="..." dbname="..." username="..." pwd="..." /></Config>.
            CreateNode(xmlDoc, dbConn, "source", model.DBServer);
            CreateNode(xmlDoc, dbConn, "dbname", model.DBName);
            CreateNode(xmlDoc, dbConn, "username", model.DBUserName);
            CreateNode(xmlDoc, dbConn, "pwd", model.DBPassword);

            // A pool size of zero or below is left out of the file entirely rather than written as
            // 0.
            if (model.MaxPool > 0)
            {
                CreateNode(xmlDoc, dbConn, "maxpool", model.MaxPool.ToString());
            }
            if (model.MinPool > 0)
            {
                CreateNode(xmlDoc, dbConn, "minpool", model.MinPool.ToString());
            }
            return xmlDoc;
        }

        /// <summary>
        /// 内存流转为xml字符流
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public string ConvertXmlToString(XmlDocument xmlDoc)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlTextWriter writer = new XmlTextWriter(stream, null))
                {
                    // A null encoding makes the writer emit UTF-8, which matches the reader below.
                    writer.Formatting = Formatting.Indented;
                    xmlDoc.Save(writer);
                    StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
                    // Save leaves the position at the end of the stream, so it must be rewound
                    // before reading or nothing would be read.
                    stream.Position = 0;
                    string xmlString = sr.ReadToEnd();
                    sr.Close();
                    stream.Close();
                    return xmlString;
                }
            }
        }

        /// <summary>
        /// 创建节点
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void CreateNode(XmlDocument xmlDoc, XmlNode parentNode, string name, string value)
        {
            // Settings are stored as attributes of parentNode, not as child elements.
            XmlAttribute node = xmlDoc.CreateAttribute(name);
            node.Value = value;
            parentNode.Attributes.Append(node);
        }

        /// <summary>
        /// 加密
        /// </summary>
        public bool Encrypt()
        {
            try
            {
                #region 加密ACS.DAT(数据库配置)

                //配置文件所在目录
                string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\Script");

                // The folder is resolved one level above the base directory, so a base of app\bin\
                // gives app\Script.
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                //获取Xml文件写入字符串
                string xmlString = ConvertXmlToString(CreateXmlFile());
                string txtPath = Path.Combine(configPath, "acs.dat");

                if (File.Exists(txtPath))
                {
                    File.Delete(txtPath);
                }

                byte[] bytes = System.Text.Encoding.Default.GetBytes(xmlString);

                //加密算法:ASCII异或128
                for (int i = 0; i < bytes.Length; i++)
                {
                    byte data = bytes[i];
                    // XOR with 128 flips only the top bit, e.g. 'A' (65) becomes 193, and applying
                    // it again restores the original byte.
                    bytes[i] = (byte)(data ^ 128);
                }

                using (Stream outstream = new FileStream(Path.GetFullPath(txtPath), FileMode.Create))
                {
                    outstream.Write(bytes, 0, bytes.Length);
                }

                #endregion

                return true;
            }
            catch (Exception)
            {
                // Any failure, from creating the folder to writing the file, is reported only as
                // false, and the exception is discarded.
                return false;
            }
        }
    }
}
