/*
 * Checks the tracer through its registry settings. With DoTrace and TracePath set, opening and
 * closing a client leaves one trace file. That file has a plain-text header ending in a lone dot
 * line, followed by binary records. With tracing off, Tracer.Throw hands back the very exception
 * it was given.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace CYLEDEX.Tests
{
    public class TracingTests : Sandbox
    {
        [Fact]
        public void ClientWritesATraceFileWithAPlainHeaderThenRecords()
        {
            string szFolder = Path.Combine(Folder, "trace");
            Directory.CreateDirectory(szFolder);
            RegistryKey key = Key(@"SOFTWARE\NorteNor\Tracing");
            key.SetValue("DoTrace", 1);
            key.SetValue("TracePath", szFolder);
            try
            {
                using (var client = new Client())
                {
                    client.CloseSession();
                }
                // Single fails if the client left no trace file or more than one matching the
                // pattern.
                string szFile = Directory.GetFiles(szFolder, "BradaVel.*.trc3").Single();
                byte[] bytes;
                // FileShare.ReadWrite lets the read succeed even if the file is still open for
                // writing elsewhere.
                using (var file = new FileStream(szFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bytes = new byte[file.Length];
                    file.Read(bytes, 0, bytes.Length);
                }
                // One character a byte, so positions in the text are positions in the file.
                string szText = Encoding.ASCII.GetString(bytes);
                Assert.StartsWith("trace3\r\n", szText);
                // Adding 5 skips past the dot-line terminator. If the terminator is missing,
                // IndexOf gives -1, iRecords becomes 4 and the next check fails.
                int iRecords = szText.IndexOf("\r\n.\r\n") + 5;
                Assert.True(iRecords > 5);
                // A record is a thread id, a type byte and a length; a new file's first is the day.
                Assert.True(bytes.Length > iRecords + 7);
                Assert.Equal((byte)'t', bytes[iRecords + 4]);
            }
            finally
            {
                // Terminate runs in finally so it happens even when an assertion above fails.
                Tracer.Terminate();
            }
        }

        [Fact]
        public void ThrowRethrowsWithTracingOff()
        {
            var Error = new InvalidOperationException();
            // Assert.Same checks identity, so a new exception of the same type would not pass.
            Assert.Same(Error, Assert.Throws<InvalidOperationException>(() => Tracer.Throw(MethodBase.GetCurrentMethod(), Error)));
        }
    }
}
