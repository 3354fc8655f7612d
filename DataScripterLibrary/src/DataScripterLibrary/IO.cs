using System.IO;
using System.Xml.Serialization;

namespace DataScripterLibrary
{
    public class IO
    {
        /// <summary>
        /// Reads a Config from an XML settings file whose elements carry the property names.
        /// </summary>
        public static Config Load(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            using (StreamReader reader = new StreamReader(fileName))
            {
                return (Config)serializer.Deserialize(reader);
            }
        }
    }
}
