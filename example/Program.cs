using System;

namespace CYLEDEX.Example
{
    /// <summary>
    /// Does a script's part with the client: opens a session, pings, lists the groups and closes,
    /// printing each call's HRESULT. An empty password is a workstation logon.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe LogonName [Password] [ServerURL]");
                return 2;
            }
            string szPassword = (args.Length > 1) ? args[1] : "";
            string szURL = (args.Length > 2) ? args[2] : null;

            using (Client client = new Client())
            {
                int hr = Print("OpenSessionEx", client.OpenSessionEx(args[0], szPassword, szURL));
                if (Errors.Succeeded(hr))
                {
                    Print("Ping", client.Ping());
                    EnumeratedGroups Groups;
                    if (Errors.Succeeded(Print("EnumerateGroups", client.EnumerateGroups(out Groups))))
                    {
                        foreach (Group group in Groups)
                            Console.WriteLine("  {0}", group.Name);
                    }
                }
                Print("CloseSession", client.CloseSession());
                return Errors.Succeeded(hr) ? 0 : 1;
            }
        }

        static int Print(string szCall, int hr)
        {
            Console.WriteLine("{0} = 0x{1:X8}", szCall, hr);
            return hr;
        }
    }
}
