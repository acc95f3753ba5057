namespace CYLEDEX.XML
{
    /// <summary>
    /// Defines capability to export CDF data as defined in MS-GPPREF.pdf document.
    /// </summary>
    public interface IXMLExportable
    {
        /// <summary>
        /// Exports self to XML format.
        /// </summary>
        /// <returns>XML string.</returns>
        string Export();

        /// <summary>
        /// Represents the property and method entry point.
        /// </summary>
        string Xml { get; }
    }
}
