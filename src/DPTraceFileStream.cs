using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Globalization;
using Microsoft.Win32;

namespace CYLEDEX
{
    // Summary:
    // Provides tracing stream and data obsfucation.
    //
    public sealed class DPTraceFileStream : FileStream
    {
        // Summary:
        // Gets a 32-bit integer from the specified array of bytes.
        //
        private static int MakeInt(Byte[] bytes, int index)
        {
            // Little-endian: bytes 0x78, 0x56, 0x34, 0x12 starting at index give 0x12345678. Four
            // bytes are read from index onward, so the array must hold index + 3.
            UInt16 low = (UInt16)(bytes[index] | (bytes[index + 1] << 8));
            UInt16 high = (UInt16)(bytes[index + 2] | (bytes[index + 3] << 8));
            return (int) (((UInt32) low) | (((UInt32)high) << 16));
        }

        // Summary:
        // Encrypts data prior to writing the data to the file.
        //
        // Remarks:
        // Based on TEA algorithm that is known to be invertible.
        //
        private static void Encrypt(ref Byte[] buffer)
        {
            Byte[] key = new Byte[] {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            int dataLength = buffer.Length;
            Byte[] encryptedData = new Byte[dataLength];
            int[] k = new int[4];
            int v0, v1;
            int retries;
            int x = 0;
            int y = 0;
            int dataLeft = dataLength;
            int chunkSize;

            uint sum;
            uint delta = unchecked ((uint)0x9e3779b9);
            // Every call starts from this same state, so each record can be deciphered on its own
            // without the records before it.
            int[] bytes = {0x35096523, 0x78688051};
            Byte[] chunk;
            Byte[] junk;
            BitArray junk0, junk1;
            Byte[] shortJunk;
            Byte[] encryptedChunk;
            BitArray junk2;
            BitArray junk3;

            // obtain the key
            k[0] = MakeInt(key, 0);
            k[1] = MakeInt(key, 4);
            k[2] = MakeInt(key, 8);
            k[3] = MakeInt(key, 12);

            // make an additional effort to mask the key
            k[0] ^= 0x23650935;
            k[1] ^= 0x79642590;
            k[2] ^= 0x51806878;
            k[3] ^= unchecked ((int)0x91341639);

            // perform encryption
            while (dataLeft > 0)
            {
                // Only this 8-byte state goes through the 32 rounds, and the data is just XORed
                // with the result. A reader runs the same rounds and XORs again, taking the next
                // state from the enciphered bytes rather than from its own output.
                v0 = bytes[0];
                v1 = bytes[1];
                sum = 0;
                // Chunks are 8 bytes and only the last can be shorter: 21 bytes give chunks of 8,
                // 8 and 5.
                chunkSize = (dataLeft > 8) ? 8 : dataLeft;
                for (retries = 0; retries < 32; retries++)
                {
                    sum += delta;
                    v0 += ((v1 << 4) + k[0]) ^ (v1 + (int)sum) ^ ((int)(v1 >> 5) + k[1]);
                    v1 += ((v0 << 4) + k[2]) ^ (v0 + (int)sum) ^ ((int)(v0 >> 5) + k[3]);
                }
                bytes[0] = v0;
                bytes[1] = v1;

                // XOR the bytes
                chunk = new Byte[chunkSize];
                Array.Copy(buffer, x, chunk, 0, chunkSize);
                junk0 = new BitArray(chunk);

                junk1 = null;
                // BitArray.Xor needs equal lengths, so for a short final chunk the 8-byte
                // keystream is cut to the chunk's length.
                if (chunkSize < 8)
                {
                    junk = new Byte[8];
                    // A BitArray over ints packs each int low byte first, so junk holds bytes[0]
                    // then bytes[1] in the same byte order MakeInt reads.
                    junk2 = new BitArray(bytes);
                    junk2.CopyTo(junk, 0);

                    shortJunk = new Byte[chunkSize];
                    Array.Copy(junk, shortJunk, chunkSize);
                    junk1 = new BitArray(shortJunk);
                }
                else
                {
                    junk1 = new BitArray(bytes);
                }

                junk3 = junk0.Xor(junk1);

                encryptedChunk = new Byte[chunkSize];
                junk3.CopyTo(encryptedChunk, 0);
                encryptedChunk.CopyTo(encryptedData, y);

                // update the IV if there is more data to encrypt
                if (dataLeft > chunkSize)
                {
                    // The next state is the ciphertext just produced. The guard means this runs
                    // only after a full 8-byte chunk, so the read at y + 4 stays inside the array.
                    bytes[0] = DPTraceFileStream.MakeInt(encryptedData, y);
                    bytes[1] = DPTraceFileStream.MakeInt(encryptedData, y + 4);
                }

                // do some book keeping
                dataLeft -= chunkSize;
                x += chunkSize;
                y += chunkSize;
            }

            // The result replaces the caller's array contents in place, with the same length.
            encryptedData.CopyTo(buffer, 0);
        }

        // Summary:
        // Writes data to the stream raw; no usage of buffer.Write() allowed.
        //
        private static void WriteRawString(Action<byte[], int, int> op, string value)
        {
            // Header text is plain UTF-8 with no framing. Any failure is dropped, so a header
            // problem never reaches the caller.
            try
            {
                // write directly to the base stream
                Encoding encoding = new UTF8Encoding();
                byte[] data = encoding.GetBytes(value);
                op(data, 0, data.Length);
            }
            catch
            {
                // ignore trace errors
            }
        }

        // Summary:
        // Writes length-prefixed data to the stream raw; no usage of
        // buffer.Write() allowed.
        //
        private static void WritePrefixedData(Action<byte[], int, int> op, 
            byte[] array, int offset, int count)
        {
            try
            {
                // An empty write produces nothing, not even the thread id.
                if (count == 0)
                    return;

                // write the Thread Id
                int threadId = AppDomain.GetCurrentThreadId();
                // Record layout is a 4-byte thread id, 1 type byte, a 2-byte payload length, then
                // the payload. BitConverter uses the machine's byte order.
                op(BitConverter.GetBytes(threadId), 0, sizeof(int));

                // write the type of the log entry (the first char of the string)
                op(array, offset, 1);

                // write the length of data
                UInt16 Length = (UInt16) Math.Min(count - 1, 400);
                // The length counts bytes after the type byte and is capped at 400. A count of
                // 1000 writes 400 and drops the rest, and a count of 1 writes length 0 with no
                // payload.
                op(BitConverter.GetBytes(Length), 0, sizeof(UInt16));

                // write the first 400 bytes of data after the first char without timestamps/prefixes
                if (Length > 0)
                {
                    // The payload is copied first, so in-place encryption never alters the
                    // caller's array.
                    byte[] buffer = new byte[Length];
                    Array.Copy(array, offset + 1, buffer, 0, Length);

                    // encrypt the data is smarter way
                    Encrypt(ref buffer);

                    op(buffer, 0, Length);
                }
            }
            catch
            {
                // ignore trace errors
            }
        }

        // Summary:
        // Writes text descriptors.
        //
        // Remarks:
        // Unencrypted descriptors include:
        // N - new file started
        // t - changed the day
        // T - changed the time
        //
        private void WriteTimeStamp()
        {
            DateTime value = DateTime.Now;
            CultureInfo culture = CultureInfo.InvariantCulture;
            Encoding encoding = new UTF8Encoding();

            // m_lastTimeStamp starts at DateTime.MinValue, so the first entry after opening always
            // gets a day record and then a time record.
            if (value.Date != m_lastTimeStamp.Date)
            {
                string format = String.Format("t{0}", value.ToString(@"MM\/dd\/yy", culture));
                byte[] data = encoding.GetBytes(format);
                // base.Write is passed rather than this.Write, so these records bypass the
                // override and are not stamped and framed a second time.
                WritePrefixedData(base.Write, data, 0, data.Length);
            }

            // A time record follows whenever the clock has moved since the last entry, so nearly
            // every entry gets one. A day record appears only when the date changes.
            if (value.TimeOfDay != m_lastTimeStamp.TimeOfDay)
            {
                string format = String.Format("T{0}", value.ToString(@"HH\:mm\:ss.fff", culture));
                byte[] data = encoding.GetBytes(format);
                WritePrefixedData(base.Write, data, 0, data.Length);
            }

            m_lastTimeStamp = value;
        }

        private DateTime m_lastTimeStamp = DateTime.MinValue;

        // Summary:
        // Creates a tracing stream.
        //
        public DPTraceFileStream(string path)
            : base(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read, 4096)
        {
            // if the file is empty, start with a new file
            if (Length == 0)
            {
                // write the manifest
                WriteRawString(base.Write,"trace3\r\n");

                // write the asseby compilation time
                Assembly assembly = Assembly.GetExecutingAssembly();
                // Only a new, empty file gets this header: plain UTF-8 lines ending with a line
                // holding just ".", after which come framed records.
                FileInfo file_info = new FileInfo(assembly.Location);
                WriteRawString(base.Write, String.Format("Compiled: {0}\r\n", file_info.LastWriteTime.ToString()));

                // write the OS version
                OperatingSystem os = Environment.OSVersion;
                WriteRawString(base.Write, String.Format("OS: {0}\r\n", os.VersionString));

                // write the machine name
                WriteRawString(base.Write, String.Format("Machine name: {0}\r\n", Environment.MachineName));

                // write the trace version
                WriteRawString(base.Write, "Trace Ver: 3.0.1\r\n");

                // write the product configuration
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
                WriteRawString(base.Write, String.Format("FileVersion: {0}\r\n", info.FileVersion));

                try
                {
                    // A missing key makes OpenSubKey return null and the next call throw, and
                    // non-string values fail the casts. Either way the single product line from
                    // this assembly's version info is written, after any product lines already
                    // written.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NorteNor\Products", false);
                    string[] subKeys = key.GetSubKeyNames();
                    foreach (string subKey in subKeys)
                    {
                        RegistryKey productKey = key.OpenSubKey(subKey, false);
                        string caption = (string)productKey.GetValue("ProductCaption", subKey);
                        string version = (string)productKey.GetValue("Version", @"(unknown version)");
                        WriteRawString(base.Write, String.Format("Product: {0} {1}\r\n", caption, version));
                        productKey.Close();
                    }
                    key.Close();
                }
                catch (Exception)
                {
                    WriteRawString(base.Write, String.Format("Product: {0} {1}\r\n", info.ProductName, info.ProductVersion));
                }

                WriteRawString(base.Write, "Installation: NETWORK\r\n");

                // write the time stamp
                {
                    DateTime value = DateTime.Now;
                    CultureInfo culture = CultureInfo.InvariantCulture;
                    // The header uses a four-digit year, while day records use two digits.
                    WriteRawString(base.Write, String.Format("{0}\r\n", value.ToString(@"MM\/dd\/yyyy HH\:mm\:ss.fff", culture)));

                    // write the end of manifest
                    WriteRawString(base.Write, ".\r\n");
                }
            }
            else
            {
                // otherwise put the new entry at the end of the file
                Seek(0, SeekOrigin.End);

                // write "new file" mark
                DateTime value = DateTime.Now;
                // OpenOrCreate leaves the position at the start, and the seek above keeps the
                // existing header and records from being overwritten. The N record carries no time
                // record; the first Write after it adds day and time records.
                CultureInfo culture = CultureInfo.InvariantCulture;
                string format = String.Format("N{0}", value.ToString(@"MM-dd-yy", culture));
                Encoding encoding = new UTF8Encoding();
                byte[] data = encoding.GetBytes(format);
                WritePrefixedData(base.Write, data, 0, data.Length);
            }
        }

        // Summary:
        // Override the operation of CanRead property.
        //
        public override bool CanRead
        {
            // The stream is opened with FileAccess.Write only.
            get { return false; }
        }

        // Summary:
        // Override the operation of Write method.
        //
        public override void Write(byte[] array, int offset, int count)
        {
            // write the time stamp before writing the data
            WriteTimeStamp();

            // write data raw and encrypted
            WritePrefixedData(base.Write, array, offset, count);
        }
    }
}
