using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using CYLEDEX;


namespace CYLEDEX.Data
{
    /// <summary>
    ///  StringCollection
    /// </summary>
    public class StringCollection : Dictionary<string, string>
    {
        public StringCollection()
        { }
    }

    /// <summary>
    /// ItemData
    /// </summary>
    public class ItemData : StringCollection
    {
        public ItemData()
        { }
    }

    /// <summary>
    /// ItemCollection
    /// </summary>
    public class ItemCollection : Dictionary<string, ItemData>
    {
        public ItemCollection()
        { }
    }

    /// <summary>
    /// GroupData
    /// </summary>
    public class GroupData : StringCollection
    {
        /// <summary>
        /// GroupName
        /// </summary>
        private string m_GroupName;

        /// <summary>
        /// This stays null when the group name is null or empty, so Items must be checked before
        /// use.
        /// </summary>
        private ItemCollection m_Items;

        /// <summary>
        /// GroupData object constructor
        /// </summary>
        /// <param name="GroupName">GroupName</param>
        public GroupData(string GroupName)
        {
            if (GroupName != null && GroupName.Length > 0)
            {
                this.m_GroupName = GroupName;
                this.m_Items = new ItemCollection();
            }
        }

        /// <summary>
        /// Gets the group name 
        /// </summary>
        public string GroupName
        {
            get
            {
                return this.m_GroupName;
            }
        }

        /// <summary>
        /// Gets or sets Collection of items in the group.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                return this.m_Items;
            }

            set
            {
                this.m_Items = value;
            }
        }

    }

    /// <summary>
    /// GroupCollection
    /// </summary>
    public class GroupCollection : Dictionary<string, GroupData>
    {
        public GroupCollection()
        { }
    }

    /// <summary>
    /// ClientData
    /// </summary>
    public class ClientData
    {
        internal StringCollection m_MetaData;
        internal GroupCollection m_Groups;
        internal StringCollection m_Commands;

        /// <summary>
        /// ClientData Object constructor
        /// </summary>
        public ClientData()
        {
            this.m_MetaData = new StringCollection();
            this.m_Groups = new GroupCollection();
            this.m_Commands = new StringCollection();
        }

        /// <summary>
        /// Gets the collection of XML command elements.
        /// </summary>
        public StringCollection Commands
        {
            get
            {
                return this.m_Commands;
            }
        }
        /// <summary>
        /// Gets or sets the collection of GroupData objects.
        /// </summary>
        public GroupCollection Groups
        {
            get
            {
                return this.m_Groups;
            }
            set
            {
                this.m_Groups = value;
            }
        }

        /// <summary>
        /// Gets or Set meta data
        /// </summary>
        public StringCollection MetaData
        {
            get
            {
                return this.m_MetaData;
            }
            set
            {
                this.m_MetaData = value;
            }
        }

        /// <summary>
        /// Adds a command to the collection of commands.
        /// </summary>
        /// <param name="ExportableObject">Command object to be added.</param>
        /// <returns></returns>
        public int AddCommand(XML.IXMLExportable ExportableObject)
        {
            try
            {
                this.Commands.Add(ExportableObject.GetType().Name, ExportableObject.Xml);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return ErrorCodes.E_UNEXPECTED;
            }

            return 0;
        }

    }
}
