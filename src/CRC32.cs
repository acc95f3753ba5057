using System.Security.Cryptography;

namespace CYLEDEX
{
    /// <summary>
    /// Standard CRC-32 (IEEE) as a HashAlgorithm. CrcValue holds the checksum of the last
    /// ComputeHash; the arithmetic is System.IO.Hashing's.
    /// </summary>
    public class CRC32 : HashAlgorithm
    {
        private System.IO.Hashing.Crc32 m_crc = new System.IO.Hashing.Crc32();

        public CRC32()
        {
            HashSizeValue = 32;
        }

        /// <summary>
        /// Checksum of the data hashed last.
        /// </summary>
        public uint CrcValue { get; private set; }

        public override void Initialize()
        {
            m_crc.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            m_crc.Append(new System.ReadOnlySpan<byte>(array, ibStart, cbSize));
        }

        protected override byte[] HashFinal()
        {
            // Read before ComputeHash calls Initialize, which resets the running value.
            CrcValue = m_crc.GetCurrentHashAsUInt32();
            return m_crc.GetCurrentHash();
        }
    }
}
