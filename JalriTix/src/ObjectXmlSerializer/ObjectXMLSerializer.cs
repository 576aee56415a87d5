using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace JalriTix.ObjectXmlSerializer
{
    /// <summary>
    /// Saves an object of type T to an XML file and loads it back, with the XmlSerializer.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        /// <summary>
        /// Reads the object from the file; the file must exist
        /// </summary>
        public static T Load(string path)
        {
            using (StreamReader reader = new StreamReader(path, true))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes the object to the file in the given encoding, replacing the file
        /// </summary>
        public static void Save(T obj, string path, Encoding encoding)
        {
            Save(obj, path, encoding, null);
        }

        /// <summary>
        /// Writes the object with the given namespace declarations on its root element
        /// </summary>
        public static void Save(T obj, string path, Encoding encoding, XmlSerializerNamespaces namespaces)
        {
            using (StreamWriter writer = new StreamWriter(path, false, encoding))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj, namespaces);
            }
        }
    }
}
