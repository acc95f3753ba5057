namespace CYLEDEX.XML
{
    /// <summary>
    /// Defines capability to import CDF data as defined in MS-GPPREF.pdf document.
    /// </summary>
    public interface IXMLImportable
    {
        /// <summary>
        /// Imports CDF data as specified in szXml string.
        /// </summary>
        /// <param name="szXml">String containing XML formatted data.</param>
        /// <returns>0 on success or -1 on error.</returns>
        int Import(string szXml);
    }
}
