/*
 * Names the client roles a connection can have, numbered explicitly from None at zero to 5.
 */
namespace CYLEDEX
{
    #region ConnectionRole enum

    /// <summary>
    /// Weblink connection client roles.
    /// </summary>
    public enum ConnectionRole
    {
        None = 0,
        Admin = 1,
        Workstation = 2,
        WS_Deleted = 3,
        WSAdderAutomatic = 4,
        WSAdderInteractive = 5, 
    }

    #endregion ConnectionRole
}
