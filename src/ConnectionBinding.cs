namespace CYLEDEX
{
    #region ConnectionBinding enum

    /// <summary>
    /// Constant that defines server connection binding.
    /// </summary>
    public enum ConnectionBinding
    {
        Unknown = 0,
        Http = 1,
        NetTcp = 2,
    }
    #endregion ConnectionBinding enum
}
