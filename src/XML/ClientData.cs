/*
 * Converts between the in-memory client data object (metadata, named groups of items, and
 * commands) and an XML document held in m_xmlDoc. Setting Data calls ImportData, which rebuilds
 * the whole document. Reading Data calls ExportData, which walks the current document through
 * ParseItems, ParseGroup and ParseItem into a new object. Xml, Export, Import and LoadXml read or
 * replace the raw document text directly. The two directions are not symmetric: commands and
 * unrecognised group tags are written but never read back.
 */
using System;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Linq;
using CYLEDEX.Data;

namespace CYLEDEX.XML
{
    /// <summary>
    /// Converts ClientData Object to an XML string and
    /// converts an XML string to a ClientData Object.
    /// </summary>
    public class ClientData : IXMLExportable, IXMLImportable
    {
        /// <summary>
        /// Initialize XmlDocument object.
        /// </summary>
        private XmlDocument m_xmlDoc;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ClientData()
        {
            try
            {
                m_xmlDoc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by loaded text are not
                // fetched.
                m_xmlDoc.XmlResolver = null;
            }
            catch
            {
                // A null document makes LoadXml return E_INVALIDARG and makes reading Xml throw.
                m_xmlDoc = null;
            }
        }

        /// <summary>
        /// Loads parameter pClientDataObject to XML.
        /// </summary>
        /// <param name="ImportData">Client Data object to import to XML.</param>
        public ClientData(CYLEDEX.Data.ClientData ImportData)
        {
            // This constructor skips the default one, because ImportData creates the document
            // itself. A null argument throws out of this constructor.
            this.Data = ImportData;
        }

        public int LoadXml(string xmlClientData)
        {
            if (m_xmlDoc == null)
                return ErrorCodes.E_INVALIDARG;
            try
            {
                // The whole document is replaced. A parse error is logged and reported as
                // E_UNEXPECTED rather than thrown.
                m_xmlDoc.LoadXml(xmlClientData);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return ErrorCodes.E_UNEXPECTED;
            }

            return 0;
        }

        /// <summary>
        /// Gets or sets the data contained in the ClientData XML.
        /// </summary>
        public CYLEDEX.Data.ClientData Data
        {
            get
            {
                // Each read parses the document again and returns a new object, so changes to it
                // reach the XML only when it is assigned back. Null means parsing failed.
                return ExportData();
            }
            set
            {

                ImportData(value);
            }
        }

        /// <summary>
        /// Gets or sets the ClientData object as an XML string.
        /// </summary>
        public string Xml
        {
            get
            {
                // Includes the declaration added by ImportData. After LoadXml it carries whatever
                // declaration the loaded text had, if any.
                return m_xmlDoc.InnerXml;
            }
            set
            {
                LoadXml(value);
            }
        }

        /// <summary>
        /// Exports the ProWorkgroup data as an XML formatted string.
        /// </summary>
        /// <returns>XML formatted string.</returns>
        public string Export()
        {
            return this.Xml;
        }

        public int Import(string szXml)
        {
            // Returns 0 on success, E_INVALIDARG when there is no document, and E_UNEXPECTED on a
            // parse error.
            return LoadXml(szXml);
        }

        private void ParseItem(XmlNode xmlItemNode, ref CYLEDEX.Data.GroupData ParsedGroupData)
        {
            if (xmlItemNode == null)
                return;

            ItemData itemData = new ItemData();
            // Every child node becomes a key of its local name holding its text. Two children with
            // the same name make Add throw, and ExportData then returns null.
            foreach(XmlNode xmlItemMetaNode in xmlItemNode)
            {
                itemData.Add(xmlItemMetaNode.LocalName, xmlItemMetaNode.InnerText);
            }
            // An item without a Name child is dropped silently. A duplicate item name in the same
            // group throws at the Add below.
            if (!itemData.Keys.Contains(ClientData.Defs.NAME))
                return;

            string szItemName = itemData[ClientData.Defs.NAME];
            ParsedGroupData.Items.Add(szItemName, itemData);
        }

        private void ParseGroup(XmlNode xmlGroupNode, ref CYLEDEX.Data.ClientData ParsedData)
        {
            if (xmlGroupNode == null)
                return;
            StringCollection RootData = new StringCollection();
            
            // The first pass keeps only the five known group tags, wherever they sit among the
            // Item children, so the Name is known before any item is attached.
            foreach (XmlNode xmlGroupMetaNode in xmlGroupNode)
            {

                switch (xmlGroupMetaNode.LocalName)
                {
                    case ClientData.Defs.ROOT:
                    case ClientData.Defs.ATTRIBUTES:
                    case ClientData.Defs.REPLACE:
                    case ClientData.Defs.TYPE:
                    case ClientData.Defs.NAME:
                        RootData.Add(xmlGroupMetaNode.LocalName, xmlGroupMetaNode.InnerText);
                        break;
                }
            }

            // A group without Name is skipped along with its items. An empty Name gives a
            // GroupData with no item collection, so any Item child then throws and the whole
            // export yields null.
            if (!RootData.Keys.Contains(ClientData.Defs.NAME))
                return;
            string GroupName = RootData[ClientData.Defs.NAME];
            GroupData gpData = new GroupData(GroupName);

            // The group is registered before its items are parsed; a second group with the same
            // Name throws here.
            ParsedData.m_Groups.Add(GroupName,gpData);
            
            foreach(string szKey in RootData.Keys)
                gpData.Add(szKey, RootData[szKey]);


            // In the second pass only Item children are parsed; unknown tags are ignored.
            foreach (XmlNode xmlGroupMetaNode in xmlGroupNode)
            {
                switch (xmlGroupMetaNode.LocalName)
                {
                    case ClientData.Defs.ITEM:
                        ParseItem(xmlGroupMetaNode, ref gpData);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Parse that data component of the XML
        /// </summary>
        /// <param name="xmlItemsNode"></param>
        /// <param name="ParsedData"></param>
        private void ParseItems(XmlNode xmlItemsNode, ref CYLEDEX.Data.ClientData ParsedData)
        {
            if (xmlItemsNode == null)
                return;

            // Only Group children are read; anything else under Items is ignored.
            foreach (XmlNode xmlItemNode in xmlItemsNode)
            {
                switch (xmlItemNode.LocalName)
                {
                    case ClientData.Defs.GROUP:
                        ParseGroup(xmlItemNode, ref ParsedData);
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Element names used in the ClientData XML.
        /// </summary>
        internal static class Defs
        {
            /// <summary>
            /// Root element name written by ImportData; ExportData does not check the root's name
            /// when reading.
            /// </summary>
            public const string WGCLIENTDATA = "WgClient_Data";
            public const string VERSION = "Version";
            public const string CLIENT = "Client";
            public const string SID = "SID";
            public const string TIME = "Time";
            public const string GROUP = "Group";
            public const string ITEMS = "Items";
            public const string ITEM = "Item";
            public const string NAME = "Name";
            public const string DATA = "Data";
            public const string COMMANDS = "Commands";
            public const string COMMAND = "Command";
            public const string ROOT = "Root";
            public const string ATTRIBUTES = "Attributes";
            public const string REPLACE = "Replace";
            public const string TYPE = "Type";
        }

        /// <summary>
        /// Converts the loaded XML document back to a ClientData object.
        /// </summary>
        /// <returns>ClientData object, or null on failure.</returns>
        private CYLEDEX.Data.ClientData ExportData()
        {
            if (m_xmlDoc == null)
                return null;

            try
            {
                CYLEDEX.Data.ClientData ParsedClientData = new CYLEDEX.Data.ClientData();

                // With nothing loaded, DocumentElement is null, so the loop below throws and the
                // catch turns it into a null result.
                XmlNode xmlClientDataNode = this.m_xmlDoc.DocumentElement;

                //Parse the meta data and set internal data members:
                XmlNode xmlGroupNode = null;
                foreach (XmlNode xmlNode in xmlClientDataNode.ChildNodes)
                {

                    switch (xmlNode.LocalName)
                    {
                        case ClientData.Defs.TIME:
                        case ClientData.Defs.SID:
                        case ClientData.Defs.CLIENT:
                        case ClientData.Defs.VERSION:
                            // A repeated metadata element throws on Add and so yields null.
                            ParsedClientData.m_MetaData.Add(xmlNode.LocalName, xmlNode.InnerText);
                            break;
                        // The first Items element holds the groups. The scan goes on, so meta
                        // elements are read wherever they stand; ImportData writes them last.
                        case ClientData.Defs.ITEMS:
                            xmlGroupNode = xmlGroupNode ?? xmlNode;
                            break;
                        default:
                            break;
                    }
                }

                // If no Items element exists, ParseItems returns at once and the object holds only
                // metadata.
                ParseItems(xmlGroupNode, ref ParsedClientData);

                return ParsedClientData;
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        private void ImportData(CYLEDEX.Data.ClientData WGClientData)
        {
            // Replaces any document loaded earlier; nothing from it is kept.
            m_xmlDoc = new XmlDocument();
            m_xmlDoc.XmlResolver = null;

            XmlDeclaration xmlDeclaration = m_xmlDoc.CreateXmlDeclaration("1.0",//Version
                                                                          "utf-16",//Encoding
                                                                          null);//Standalone null (not specified)
            //AppendChild
            m_xmlDoc.AppendChild(xmlDeclaration);

            XmlElement xmlClientDataNode = m_xmlDoc.CreateElement(ClientData.Defs.WGCLIENTDATA);
            m_xmlDoc.AppendChild(xmlClientDataNode);


            //Create Groups
            if (WGClientData.Groups.Count > 0)
            {
                // The Items element is written only when there is at least one group; ExportData
                // copes with its absence through ParseItems' null check.
                XmlElement xmlItemsNode = m_xmlDoc.CreateElement(ClientData.Defs.ITEMS);
                xmlClientDataNode.AppendChild(xmlItemsNode);

                foreach (string szGroupName in WGClientData.Groups.Keys)
                {
                    XmlElement xmlGroupNode = m_xmlDoc.CreateElement(ClientData.Defs.GROUP);

                    foreach (string szMetaTag in WGClientData.Groups[szGroupName].Keys)
                    {
                        // Dictionary keys become element names, so a key that is not a valid XML
                        // name makes CreateElement throw. ImportData has no catch, so the
                        // exception leaves the Data setter or constructor.
                        XmlElement xmlGroupMetaNode = m_xmlDoc.CreateElement(szMetaTag);
                        xmlGroupMetaNode.InnerText = WGClientData.Groups[szGroupName][szMetaTag];
                        xmlGroupNode.AppendChild(xmlGroupMetaNode);
                    }

                    foreach (string szItemName in WGClientData.Groups[szGroupName].Items.Keys)
                    {
                        XmlElement xmlItemNode = m_xmlDoc.CreateElement(ClientData.Defs.ITEM);

                        foreach (string szItemMetaTag in WGClientData.Groups[szGroupName].Items[szItemName].Keys)
                        {
                            XmlElement xmlItemMetaNode = m_xmlDoc.CreateElement(szItemMetaTag);
                            xmlItemMetaNode.InnerText = WGClientData.Groups[szGroupName].Items[szItemName][szItemMetaTag];
                            xmlItemNode.AppendChild(xmlItemMetaNode);
                        }
                        xmlGroupNode.AppendChild(xmlItemNode);
                    }
                    xmlItemsNode.AppendChild(xmlGroupNode);
                }
            }

            //Create command node
            if (WGClientData.Commands.Count > 0)
            {
                XmlElement xmlCommandsNode = m_xmlDoc.CreateElement(ClientData.Defs.COMMANDS);

                xmlClientDataNode.AppendChild(xmlCommandsNode);

                foreach (string szCommandClassName in WGClientData.Commands.Keys)
                {
                    // A command stored under the key "Command" is taken as raw XML and spliced in
                    // as a fragment. Every other key, such as the type name AddCommand uses, is
                    // wrapped in a Command element whose text is the escaped value, and the key
                    // itself is not written.
                    bool bFreeCommand = (ClientData.Defs.COMMAND == szCommandClassName);
                    if (bFreeCommand)
                    {
                        try
                        {
                            if (ClientData.Defs.COMMAND == szCommandClassName)
                            {
                                XmlDocumentFragment xd = m_xmlDoc.CreateDocumentFragment();
                                xd.InnerXml = WGClientData.Commands[szCommandClassName];
                                xmlCommandsNode.AppendChild(xd);
                            }
                        }
                        catch
                        {
                            // If the raw XML does not parse, the value falls back to the
                            // escaped-text form below.
                            bFreeCommand = false;
                        }
                    }
                    if (!bFreeCommand)
                    {
                        XmlElement xmlCommandNode = m_xmlDoc.CreateElement(ClientData.Defs.COMMAND);
                        xmlCommandNode.InnerText = WGClientData.Commands[szCommandClassName];
                        xmlCommandsNode.AppendChild(xmlCommandNode);
                    }
                }
            }

            //Meta data element
            foreach (string szMetaTag in WGClientData.MetaData.Keys)
            {
                // Metadata elements go after Items and Commands, directly under the root.
                XmlElement xmlMetaNode = m_xmlDoc.CreateElement(szMetaTag);
                xmlMetaNode.InnerText = WGClientData.MetaData[szMetaTag];
                xmlClientDataNode.AppendChild(xmlMetaNode);
            }
        }
    }
}
