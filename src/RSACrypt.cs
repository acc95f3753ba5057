using System;
using System.Text;
using System.Security.Cryptography;

namespace CYLEDEX
{
    /// <summary>
    /// Summary description for RSACrypt.
    /// </summary>
    public class RSACrypt
    {
        private RSACryptoServiceProvider m_rsa = null;

        /// <summary>
        /// Every instance of the RSACrypt class should use the same hasing algorithm
        /// </summary>
        private const string RSACRYPT_HASHING_ALG = "SHA1";

        /// <summary>
        /// Every instance of the RSACrypt class defaults to the same default security
        /// level of 2048-bits.
        /// </summary>
        private const int RSACRYPT_DEFAULT_KEYLENGTH = 2048;
        /// <summary>
        /// When true, the finalizer deletes the key container from the CSP. When false, a named
        /// container stays on the machine after the object goes away.
        /// </summary>
        private bool m_bAutoClean = false;
        #region Constructor

        /// <summary>
        /// Constructor using autoClean
        /// 
        /// Try to create the RSACryptoServiceProvider object using all the defaults.
        /// This will use a RSA-CSP with a 2048 bit key size and generate a random container
        /// name so that we wont be picking up an already generated default key a user may
        /// have laying around on their system
        /// </summary>
        public RSACrypt(bool bAutoClean)
            : this(null, bAutoClean)
        {
        }

        /// <summary>
        /// Constructor using autoClean
        /// </summary>
        /// <param name="szContainerName">Specifies a name for the container of the generated
        /// keys</param>
        /// <param name="bAutoClean">Destructor delete persistent container</param>
        public RSACrypt(string szContainerName, bool bAutoClean)
        {
            try
            {
                CspParameters cspParams = new CspParameters();

                //if they gave us a valid container name, use it, otherwise, generate the keys
                // with a random container name
                if (szContainerName == null)
                {
                    cspParams.KeyContainerName = System.Guid.NewGuid().ToString();
                }
                else if (szContainerName.Length == 0)
                {
                    cspParams.KeyContainerName = System.Guid.NewGuid().ToString();
                }
                else
                {
                    cspParams.KeyContainerName = szContainerName;
                }

                // If a named container already exists, its stored key is loaded instead of making
                // a new one.
                m_rsa = new RSACryptoServiceProvider(RSACRYPT_DEFAULT_KEYLENGTH, cspParams);
                // Nobody asks for a random name again, so that container is not kept.
                if (string.IsNullOrEmpty(szContainerName))
                    m_rsa.PersistKeyInCsp = false;
                m_bAutoClean = bAutoClean;
            }
            catch (Exception e)
            {
                // If creation fails, m_rsa stays null. Methods that check it return null or false,
                // but ExportKeyCspBlob and ImportKeyInfo catch the resulting exception instead.
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                m_rsa = null;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RSACrypt()
            : this(null, false)
        {
        }

        /// <summary>
        /// Constructor
        /// 
        /// Create the RSA-CSP with a 2048 bit key size and use the container
        /// name specified
        /// </summary>
        /// <param name="szContainerName">Specifies a name for the container of the 
        /// generated keys</param>
        public RSACrypt(string szContainerName)
            : this(szContainerName, false)
        {
        }
        #endregion

        /// <summary>
        /// Runs only on garbage collection, so the container is removed at an unknown time, or not
        /// at all if the process ends first.
        /// </summary>
        ~RSACrypt()
        {
            if (m_rsa != null && m_bAutoClean == true)
            {
                // PersistKeyInCsp has to be false before Clear, or the key container is kept in
                // the store.
                m_rsa.PersistKeyInCsp = false;
                m_rsa.Clear();
            }
        }

        /// <summary>
        /// ExportKeyCspBlob
        /// </summary>
        /// <param name="bExportPrivate">Whether to export a private or public 
        /// key</param>
        /// <returns>key data</returns>
        public byte[] ExportKeyCspBlob(bool bExportPrivate)
        {
            try
            {
                return m_rsa.ExportCspBlob(bExportPrivate);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        /// <summary>
        /// ExportKeyBytes
        /// </summary>
        /// <param name="bExportPrivate">Whether to export a private or public 
        /// key</param>
        /// <returns>XML string containing key</returns>
        public byte[] ExportKeyBytes(bool bExportPrivate)
        {
            string szKey = this.ExportKey(bExportPrivate);
            if (szKey == null)
                return null;
            return Encoding.ASCII.GetBytes(szKey);
        }

        /// <summary>
        /// ExportKey
        /// </summary>
        /// <param name="bExportPrivate">Whether to export a private or public 
        /// key</param>
        /// <returns>XML string containing key</returns>
        public string ExportKey(bool bExportPrivate)
        {
            if (m_rsa == null)
                return null;
            try
            {
                // Output the key as an XML string
                return m_rsa.ToXmlString(bExportPrivate);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        /// <summary>
        /// ImportKeyInfo
        /// 
        /// Import a parameter object into the CSP.
        /// </summary>
        /// <param name="KeyInfo"></param>
        public bool ImportKeyInfo(RSAParameters KeyInfo)
        {
            try
            {
                m_rsa.ImportParameters(KeyInfo);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ImportKeyBytes
        /// 
        /// Import come key blob obtained with ExportKeyBytes 
        /// 
        /// </summary>
        /// <param name="bytesKey">Buffer containing Key blob</param>
        public bool ImportKeyBytes(byte[] bytesKey)
        {
            if (bytesKey == null)
                return false;
            string xmlKey = Encoding.ASCII.GetString(bytesKey);
            return this.ImportKey(xmlKey);
        }

        /// <summary>
        /// ImportKey
        /// 
        /// Import an RSA key from an XML document created by ExportKey
        /// 
        /// </summary>
        /// <param name="szKey">XML string containing key</param>
        public bool ImportKey(string szKey)
        {
            //check for valid m_rsa
            if (m_rsa == null)
                return false;
            try
            {
                // Importing replaces the key in the CSP. For a named persistent container, the
                // stored key is replaced too.
                m_rsa.FromXmlString(szKey);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encrypt
        /// 
        /// Encrypts the given set of bytes with the key held in the CSP.
        /// 
        /// </summary>
        /// <param name="toEncrypt"> Bytes to be encrypted</param>
        /// <returns>The encrypted bytes</returns>
        public byte[] Encrypt(byte[] toEncrypt)
        {
            //check for validity of r_rsa
            if (m_rsa == null)
                return null;
            try
            {
                return m_rsa.Encrypt(toEncrypt, false);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }
        /// <summary>
        /// Decrypt
        /// 
        /// 
        /// </summary>
        /// <param name="toDecrypt">Cypher to be decrypted</param>
        ///<returns>The decrypted bytes</returns>
        public byte[] Decrypt(byte[] toDecrypt)
        {
            //check for validity of r_rsa
            if (m_rsa == null)
                return null;
            try
            {
                return m_rsa.Decrypt(toDecrypt, false);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return null;
            }
        }

        /// <summary>
        /// Sign
        /// 
        /// Sign the given set of bytes with the key held in the CSP.
        /// </summary>
        /// <param name="toSign">Bytes to be signed (hashed)</param>
        /// <param name="signature">The signed hash for the datagram</param>
        /// <returns></returns>
        public bool Sign(byte[] toSign, ref byte[] signature)
        {

            //check for validity of m_rsa
            if (m_rsa == null)
                return false;

            try
            {
                signature = m_rsa.SignData(toSign, RSACRYPT_HASHING_ALG);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Verify
        /// 
        /// Verify the signature of the given set of bytes with the key held
        /// in the CSP.
        /// </summary>
        /// <param name="toVerify">Bytes to be signed (hashed)</param>
        /// <param name="signature">The signed hash for the datagram</param>
        /// <returns></returns>
        public bool Verify(byte[] toVerify, byte[] signature)
        {
            //check for validity of m_rsa
            if (m_rsa == null)
                return false;
            try
            {
                return m_rsa.VerifyData(toVerify, RSACRYPT_HASHING_ALG, signature);
            }
            catch (Exception e)
            {
                Tracer.Message(System.Reflection.MethodInfo.GetCurrentMethod(), e);
                return false;
            }
        }
    }
}
