/*
 * Exercises the registry helpers against the emulated registry that Sandbox sets up. Opening a key
 * creates it under HKEY_LOCAL_MACHINE. Checking and deleting a subkey report 0 or an error code.
 * The CoreRatio policy value switches Signatures.IsEnabledInRegistry on and off.
 */
using Microsoft.Win32;
using Xunit;

namespace CYLEDEX.Tests
{
    public class RegistryTests : Sandbox
    {
        const string Path = @"SOFTWARE\NorteNor\CYLEDEX\Tests";

        [Fact]
        public void OpeningAMissingKeyCreatesIt()
        {
            RegistryKey Key = null;
            Assert.Equal(0, RegistrySettings.OpenRegistryKey(Path + @"\Writable", ref Key));
            Key.SetValue("Value", 1);
            // Reading the value back through Registry.LocalMachine shows that the helper opened
            // the key under that hive with write access.
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Path + @"\Writable").GetValue("Value"));

            RegistryKey ReadOnly = null;
            Assert.Equal(0, RegistrySettings.OpenRegistryKeyReadOnly(Path + @"\ReadOnly", ref ReadOnly));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(Path + @"\ReadOnly"));
        }

        [Fact]
        public void CheckAndDeleteSubKeys()
        {
            RegistryKey Parent = Key(Path);
            Parent.CreateSubKey("Child");
            Assert.Equal(0, RegistrySettings.CheckRegistryKey("Child", Parent));
            // unchecked is needed because 0x8000FFFF is 2147549183, which is more than
            // int.MaxValue; the cast gives -2147418113, the code returned for a missing subkey.
            Assert.Equal(unchecked((int)0x8000FFFF), RegistrySettings.CheckRegistryKey("Missing", Parent));

            Assert.Equal(0, RegistrySettings.DeleteRegistrySubKey("Child", Parent));
            Assert.Equal(unchecked((int)0x8000FFFF), RegistrySettings.CheckRegistryKey("Child", Parent));
            // Deleting the same subkey a second time gives a nonzero code rather than an
            // exception.
            Assert.NotEqual(0, RegistrySettings.DeleteRegistrySubKey("Child", Parent));
        }

        [Fact]
        public void CoreRatioFollowsThePolicy()
        {
            // With no CoreRatio value written yet in this test, the policy reads as disabled.
            Assert.False(Signatures.IsEnabledInRegistry());
            Key(@"SOFTWARE\NorteNor\Policies\Default").SetValue("CoreRatio", 1);
            Assert.True(Signatures.IsEnabledInRegistry());
            Key(@"SOFTWARE\NorteNor\Policies\Default").SetValue("CoreRatio", 0);
            Assert.False(Signatures.IsEnabledInRegistry());
        }
    }
}
