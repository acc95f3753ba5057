/*
 * Wraps XmlSerializer to turn any serializable object into an XML string and back. Failures are
 * logged, and null or the type's default is returned instead of throwing. Both writers drop the
 * XML declaration and the default xsi and xsd namespace declarations; Serialize indents the
 * output, while SerializeLight keeps it compact.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace CYLEDEX.XML
{
    public static class Utils
    {
        public static string Serialize<T>(T ObjectToSerialize)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its default xsi and xsd declarations to the root.
                ns.Add("", ""); //ns

                XmlWriterSettings xws = new XmlWriterSettings();
                xws.OmitXmlDeclaration = true;
                xws.Indent = true;
                // Line breaks inside text values are written as character references, so a
                // reader's newline normalization leaves them intact.
                xws.NewLineHandling = NewLineHandling.Entitize;
                xws.Encoding = System.Text.UnicodeEncoding.Unicode;        

                StringWriter stringWriter = new StringWriter();
                // Disposing the writer flushes it; reading stringWriter before that could miss the
                // end of the output.
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xws))
                {
                    ser.Serialize(xmlWriter, ObjectToSerialize, ns);
                }

                return stringWriter.ToString();
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        public static string SerializeLight<T>(T ObjectToSerialize)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", ""); //ns

                XmlWriterSettings xws = new XmlWriterSettings();
                xws.OmitXmlDeclaration = true;
                xws.Encoding = System.Text.UnicodeEncoding.Unicode;

                StringWriter stringWriter = new StringWriter();
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xws))
                {
                    ser.Serialize(xmlWriter, ObjectToSerialize, ns);
                }

                return stringWriter.ToString();
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        public static T Deserialize<T>(string szSerializedObject)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // The string is fed in as UTF-8 bytes, and the resolver is cleared below so
                // external references in the text are not fetched.
                MemoryStream mem = new MemoryStream(UTF8Encoding.UTF8.GetBytes(szSerializedObject));

                XmlTextReader xmlReader = new XmlTextReader(mem);
                xmlReader.XmlResolver = null;

                return (T)serializer.Deserialize(xmlReader);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                // A null or unparsable input yields null for reference types and, for example, 0
                // for int.
                return default(T);
            }
        }
    }
}
