using System;
using System.IO;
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
            using (StringWriter sw = new StringWriter())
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
    }
}
