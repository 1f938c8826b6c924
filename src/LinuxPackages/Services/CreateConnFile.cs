/*
 * Builds an XML document holding the server, the master database name, the login and the password,
 * plus pool sizes when they are positive. It serializes the document as indented UTF-8 text, XORs
 * every byte with 0x80 and writes the result to Script/acs.dat in the parent of the base
 * directory. Encrypt drives these steps and returns the file path, or an empty string on any
 * exception, so callers must test for empty.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using LinuxPackages.Models;

namespace LinuxPackages.Services
{
    /// <summary>
    /// 生成加密的acs.dat文件
    /// </summary>
    public class CreateConnFile
    {
        private readonly ConnectionEntity _model;

        public CreateConnFile(ConnectionEntity model)
        {
            _model = model;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <returns></returns>
        public string Encrypt()
        {
            try
            {
                // 1. 创建Script目录
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // DirectoryInfo.Parent is null only at a root, in which case Script is created
                // under the base directory itself.
                string parentDir = Path.Combine(new DirectoryInfo(baseDir).Parent?.FullName ?? baseDir, "Script");
                if (!Directory.Exists(parentDir))
                    Directory.CreateDirectory(parentDir);

                // 2. 生成XML字符串
                var xmlDoc = CreateXmlFile();
                string xmlStr = ConvertXmlToString(xmlDoc);

                // 3. 加密（异或）
                string filePath = Path.Combine(parentDir, "acs.dat");
                // Any failure from here on, including the delete, returns an empty string rather
                // than a path.
                if (File.Exists(filePath))
                    File.Delete(filePath);
                // Encoding.Default is UTF-8 on .NET Core and later, and XOR with the same value is
                // its own inverse, so reading the file back means XORing each byte again and
                // decoding.
                byte[] data = Encoding.Default.GetBytes(xmlStr);
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)(data[i] ^ 0x80);

                // 4. 写入文件
                using (Stream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                }

                return filePath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 创建XML配置文件
        /// </summary>
        public XmlDocument CreateXmlFile()
        {
            var xmlDoc = new XmlDocument();
            XmlNode declaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
            xmlDoc.AppendChild(declaration);

            XmlNode config = xmlDoc.CreateElement("Config");
            xmlDoc.AppendChild(config);

            XmlNode connection = xmlDoc.CreateElement("Connection");
            config.AppendChild(connection);

            // 添加属性
            CreateAttribute(xmlDoc, connection, "source", _model.DBServer);
            // dbname carries the master database name, not the business one.
            CreateAttribute(xmlDoc, connection, "dbname", _model.DBFxMasterName);
            CreateAttribute(xmlDoc, connection, "username", _model.DBUserName);
            CreateAttribute(xmlDoc, connection, "pwd", _model.DBPassword);

            // Program never sets MaxPool or MinPool, so they stay 0 and these attributes are left
            // out of the files it produces.
            if (_model.MaxPool > 0)
                CreateAttribute(xmlDoc, connection, "maxpool", _model.MaxPool.ToString());
            if (_model.MinPool > 0)
                CreateAttribute(xmlDoc, connection, "minpool", _model.MinPool.ToString());

            return xmlDoc;
        }

        /// <summary>
        /// 创建XML属性
        /// </summary>
        private void CreateAttribute(XmlDocument xmlDoc, XmlNode parentNode, string attrName, string attrValue)
        {
            XmlAttribute attr = xmlDoc.CreateAttribute(attrName);
            attr.Value = attrValue;
            parentNode.Attributes.Append(attr);
        }

        /// <summary>
        /// XML转字符串（缩进格式）
        /// </summary>
        public string ConvertXmlToString(XmlDocument xmlDoc)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlTextWriter xtw = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                {
                    xtw.Formatting = Formatting.Indented;
                    xmlDoc.Save(xtw);
                    // The stream is rewound after Save so the reader starts at the first byte of
                    // the written XML.
                    ms.Position = 0;
                    using (StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }
    }
}
