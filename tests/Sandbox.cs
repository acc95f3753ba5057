using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share one emulated registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYLEDEX.Tests
{
    /// <summary>
    /// Points Mono's emulated registry and key containers at a temporary folder of the tests' own
    /// before their first use, and clears the product's keys between tests.
    /// </summary>
    public abstract class Sandbox
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "cyledex-tests-" + Guid.NewGuid().ToString("N"));

        static Sandbox()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            // Mono keeps RSA key containers under the configuration folder; keep them here too.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        protected Sandbox()
        {
            try { Registry.LocalMachine.DeleteSubKeyTree(RegistrySettings.HKLM_DP); }
            catch (ArgumentException) { }
        }

        protected static RegistryKey Key(string szPath)
        {
            return Registry.LocalMachine.CreateSubKey(szPath);
        }
    }
}
