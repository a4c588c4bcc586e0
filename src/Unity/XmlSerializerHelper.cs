/*
 * Wraps XmlSerializer to turn objects into XML strings or files and back, with an optional root
 * element name. ObjectToXml uses the object's runtime type and the default root, while XmlToObject
 * and SaveToXml take a root name. A file saved with a custom root must be read back with that same
 * name.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Beldevo.Year_2020_Rep.Unity
{
    /// <summary>
    /// XML 序列化
    /// </summary>
    public static class XmlSerializerHelper
    {
        private static XmlSerializer GetSerializer(Type type, string rootName)
        {
            return string.IsNullOrEmpty(rootName) ? new XmlSerializer(type) : new XmlSerializer(type, new XmlRootAttribute(rootName));
        }

        public static string ObjectToXml(object obj)
        {
            // A plain StringWriter reports UTF-16, so the XML declaration would say utf-16; this
            // subclass makes it say utf-8.
            using (StringWriter sw = new Utf8StringWriter())
            {
                GetSerializer(obj.GetType(), null).Serialize(sw, obj);
                return sw.ToString();
            }
        }

        public static T XmlToObject<T>(string xml, string rootName)
        {
            using (StringReader sr = new StringReader(xml))
            {
                return (T)GetSerializer(typeof(T), rootName).Deserialize(sr);
            }
        }

        public static void SaveToXml(string file, object obj, string rootName)
        {
            using (FileStream fs = File.Create(file))
            {
                GetSerializer(obj.GetType(), rootName).Serialize(fs, obj);
            }
        }

        /// <summary>
        /// 声明为 utf-8 的字符串，与写出的文件一致
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
