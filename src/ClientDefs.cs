namespace CYLEDEX
{
    internal static class ClientDefs
    {
        // Do not tamper with these please
        public const int   MAXCLOCKDIFFERENCE = 1440;  // One day in minutes
    }
}
