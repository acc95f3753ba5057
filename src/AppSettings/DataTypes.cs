/*
 * Converts a list of named settings, each holding an int or a string, to and from an XML document
 * rooted at AppData. EnumeratedGroupSettingsSerialized wraps each GroupSetting in a
 * GroupSettingSerialized, which exposes Name, a Type tag and a Data element to XmlSerializer, and
 * Data writes ints as hex text and strings as CDATA. On reading, Type must be applied before Data:
 * the Type setter plants a placeholder value of the right kind, and the Data setter chooses how to
 * parse from that placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace CYLEDEX.AppSettings
{
    public struct GroupSetting
    {
        public string Name { get; set; }
        public object Value { get; set; }

    }

    /// <summary>
    /// This class represents a serialized version of the value of a setting
    /// </summary>
    public class GroupSettingValueSerialized
    {
        /// <summary>
        /// Starts as a bare object, which is neither int nor string, so reading ValueSerialized
        /// before Value is set throws E_INVALIDARG.
        /// </summary>
        private object m_object = new object();
        public GroupSettingValueSerialized()
        {
        }

        public GroupSettingValueSerialized(object _object)
        {
            this.Value = _object;
        }

        [XmlText]
        public XmlNode[] ValueSerialized
        {
            get
            {
                if (m_object is int)
                {
                    // An int is written as hex text: 255 becomes 0xFF and -1 becomes 0xFFFFFFFF.
                    // The Data setter of GroupSettingSerialized parses these back in base 16.
                    return 
                    new XmlNode[] { 
                        //The "0x" is important!  It can be followed by upper or lower case hex digits
                        s_xmldocument.CreateTextNode(string.Format("0x{0:X}",m_object))
                    };
                }
                else if (m_object is string)
                {
                    // A string goes out as a CDATA section, so markup characters inside it need no
                    // escaping.
                    return
                    new XmlNode[] {
                        s_xmldocument.CreateCDataSection(((string)m_object)),
                        null
                    };
                }
                else
                    throw new Errors.DPException(ErrorCodes.E_INVALIDARG);
            }

            set
            {
                // Only the first node's text is kept, so after deserialization the value is that
                // text, for example "0xFF" for a former int. An empty array throws.
                if (value.Count() > 0)
                    m_object = value[0].Value;
                else
                    throw new Errors.DPException(ErrorCodes.E_INVALIDARG);
            }
        }

        [XmlIgnore]
        public object Value
        {
            get
            {
                return m_object;
            }

            set
            {
                m_object = value;
            }
        }

        /// <summary>
        /// Shared factory for the text and CDATA nodes built above; those nodes are created but
        /// never appended to it.
        /// </summary>
        private static XmlDataDocument s_xmldocument = new XmlDataDocument();
    }

    [XmlType("Item")]
    public class GroupSettingSerialized
    {
        public GroupSettingSerialized()
        {
            m_groupsetting = new GroupSetting();
        }

        public GroupSettingSerialized(GroupSetting groupsetting)
        {
            this.GroupSetting = groupsetting;
        }

        public string Name
        {
            get
            {
                return m_groupsetting.Name;
            }
            set
            {
                m_groupsetting.Name = value;
            }
        }

        public const string REG_UNKNOWN = "UNKNOWN";
        public const string REG_DWORD = "REG_DWORD";
        public const string REG_SZ = "REG_SZ";

        /// <summary>
        /// Maps the held value's runtime type to the REG_DWORD or REG_SZ tag; any other type,
        /// including null, throws.
        /// </summary>
        public string Type
        {
            get
            {
                if (m_groupsetting.Value is int)
                {
                    return REG_DWORD;
                }
                else if (m_groupsetting.Value is string)
                {
                    return REG_SZ;
                }
                else
                    throw new Errors.DPException(ErrorCodes.E_INVALIDARG);
            }
            set
            {
                // Matching is case-insensitive through ToUpper. The value set here is only a
                // placeholder whose type steers the Data setter.
                switch (value.ToUpper())
                {
                    case REG_DWORD:
                        m_groupsetting.Value = 0;
                        break;

                    case REG_SZ:
                        m_groupsetting.Value = "";
                        break;
                    default:
                        throw new Errors.DPException(ErrorCodes.E_INVALIDARG);
                }
            }
        }

        public GroupSettingValueSerialized Data
        {
            get
            {
                // Each read wraps the current value in a new object, so edits to the returned
                // wrapper are not written back.
                return new GroupSettingValueSerialized(m_groupsetting.Value);
            }
            set
            {
                // Requires Type to have been set first: after the default constructor the value is
                // null and this throws. For REG_DWORD, text such as "0x1F" becomes 31, since
                // base-16 parsing accepts the 0x prefix.
                if (m_groupsetting.Value is int)
                {
                    m_groupsetting.Value = Convert.ToInt32((string)value.Value, 16);
                }
                else if (m_groupsetting.Value is string)
                {
                    m_groupsetting.Value = value.Value;
                }
                else
                    throw new Errors.DPException(ErrorCodes.E_INVALIDARG);
            }
        }

        /// <summary>
        /// Mutated in place by the Name, Type and Data setters; reading GroupSetting returns a copy
        /// of the struct.
        /// </summary>
        [XmlIgnore]
        private GroupSetting m_groupsetting;

        [XmlIgnore]
        public GroupSetting GroupSetting
        {
            get
            {
                return m_groupsetting;
            }

            set
            {
                m_groupsetting = value;
            }
        }
    }

    [XmlRoot("AppData",Namespace = "schemas.NorteNor.ProWorkgroup110")]
    public class EnumeratedGroupSettingsSerialized
    {
        public EnumeratedGroupSettingsSerialized()
        {
        }

        public EnumeratedGroupSettingsSerialized(List<GroupSetting> groupsettings)
        {
            GroupSettings = groupsettings;
        }

        [XmlArray("Items")]
        public List<GroupSettingSerialized> GroupSettingsSerialized { get; set; }

        [XmlIgnore]
        public List<GroupSetting> GroupSettings
        {
            get
            {
                List<GroupSetting> _GroupSettings = new List<GroupSetting>();
                // Builds a fresh list on each read; throws if GroupSettingsSerialized was never
                // set.
                foreach (GroupSettingSerialized gsSerialized in GroupSettingsSerialized)
                {
                    _GroupSettings.Add(gsSerialized.GroupSetting);
                }

                return _GroupSettings;
            }

            set
            {
                // Replaces rather than appends. Each struct is copied into its wrapper, so later
                // changes to the caller's list are not seen.
                GroupSettingsSerialized = new List<GroupSettingSerialized>();
                foreach (GroupSetting gs in value)
                {
                    GroupSettingsSerialized.Add(new GroupSettingSerialized(gs));
                }
            }
        }

        public string Serialize()
        {
            XmlSerializer ser = new XmlSerializer(typeof(EnumeratedGroupSettingsSerialized));

            StringWriter stringWriter = new StringWriter();

            // A StringWriter reports UTF-16, so the XML declaration written here names utf-16.
            ser.Serialize(stringWriter, this);

            return stringWriter.ToString();
        }

        public static EnumeratedGroupSettingsSerialized Deserialize(string xml)
        {
            StringReader stringReader = new StringReader(xml);

            XmlSerializer ser = new XmlSerializer(typeof(EnumeratedGroupSettingsSerialized));

            return (EnumeratedGroupSettingsSerialized)ser.Deserialize(stringReader);
        }

    }

}
