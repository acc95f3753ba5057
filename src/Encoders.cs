using System.Text;

namespace CYLEDEX
{
    /// <summary>
    /// Turns text into the bytes stored in storage data and back, as UTF-8.
    /// </summary>
    public static class Encoders
    {
        public static byte[] GetBytes(string szData)
        {
            return Encoding.UTF8.GetBytes(szData);
        }

        public static string GetString(byte[] Data)
        {
            return Encoding.UTF8.GetString(Data);
        }
    }
}
