/*
 * Covers what Crypt and RSACrypt provide: random passwords, in-place Rijndael encryption with a
 * generated key, named RSA key pairs, and RSACrypt's encryption, signing and key export. Named
 * pairs are checked both for repeatability and for the key-container files they leave.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace CYLEDEX.Tests
{
    /// <summary>
    /// Derives from Sandbox so that named key containers stay in the tests' folder.
    /// </summary>
    public class CryptTests : Sandbox
    {
        /// <summary>
        /// The code DecryptReijndall returns when decryption fails.
        /// </summary>
        const int E_UNEXPECTED = unchecked((int)0x8000FFFF);

        [Fact]
        public void RandomPasswordsHaveTheLengthAndAlphabetAsked()
        {
            string szPassword = Crypt.GenerateRandomPassword(24);
            Assert.Equal(24, szPassword.Length);
            // The allowed alphabet has 32 symbols: the 26 capital letters plus the digits 2 to 7.
            Assert.All(szPassword, c => Assert.Contains(c, "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567"));
            // A length of zero throws instead of returning an empty string.
            Assert.Throws<ArgumentException>(() => Crypt.GenerateRandomPassword(0));
        }

        [Fact]
        public void RijndaelRoundTripsAndRefusesAWrongKey()
        {
            // Key starts as null, and GenerateReijndallSymKey fills it through ref with a 32-byte,
            // that is 256-bit, key.
            byte[] Key = null;
            Assert.Equal(0, Crypt.GenerateReijndallSymKey(ref Key));
            Assert.Equal(32, Key.Length);
            byte[] IV = new byte[16];
            byte[] Plain = Encoding.UTF8.GetBytes("the machine password, in a few blocks");

            // Encryption and decryption rewrite the buffer through ref, so a clone is used to keep
            // Plain for comparison.
            byte[] Buffer = (byte[])Plain.Clone();
            Assert.Equal(0, Crypt.EncryptReijndall(Key, IV, ref Buffer));
            Assert.NotEqual(Plain, Buffer);
            // Decryption gives back exactly the original 37 bytes, so whatever encryption appended
            // is removed again.
            Assert.Equal(0, Crypt.DecryptReijndall(Key, IV, ref Buffer));
            Assert.Equal(Plain, Buffer);

            // Fixed keys, so the wrong one fails the padding every time.
            Buffer = (byte[])Plain.Clone();
            Crypt.EncryptReijndall(Enumerable.Repeat((byte)1, 32).ToArray(), IV, ref Buffer);
            byte[] Cipher = (byte[])Buffer.Clone();
            Assert.Equal(E_UNEXPECTED, Crypt.DecryptReijndall(Enumerable.Repeat((byte)2, 32).ToArray(), IV, ref Buffer));
            // After a failed decryption, the buffer still holds the ciphertext unchanged.
            Assert.Equal(Cipher, Buffer);
        }

        [Fact]
        public void NamedKeyPairIsTheSameEachTime()
        {
            // A new GUID names a new container, so no pair left over from an earlier run can be
            // picked up.
            string szID = Guid.NewGuid().ToString();
            byte[] Public1 = null, Private1 = null, Public2 = null, Private2 = null;
            Assert.Equal(0, Crypt.GetRSAKeyPair(szID, ref Public1, ref Private1));
            // The second call names the same container and so reads back the pair the first call
            // created.
            Assert.Equal(0, Crypt.GetRSAKeyPair(szID, ref Public2, ref Private2));
            Assert.Equal(Public1, Public2);
            Assert.Equal(Private1, Private2);
            Assert.NotEqual(Public1, Private1);

            // Without a name each pair is new, and no key container is left behind.
            string szStore = Path.Combine(Folder, ".mono", "keypairs");
            int iContainers = Directory.GetFiles(szStore).Length;
            // With a null name the call overwrites Public2 and Private2 through ref with a new
            // pair.
            Assert.Equal(0, Crypt.GetRSAKeyPair(null, ref Public2, ref Private2));
            Assert.NotEqual(Public1, Public2);
            Assert.Equal(iContainers, Directory.GetFiles(szStore).Length);
        }

        [Fact]
        public void RsaEncryptsSignsAndMovesKeys()
        {
            var Owner = new RSACrypt(Guid.NewGuid().ToString());
            byte[] Message = Encoding.ASCII.GetBytes("machine-password");

            Assert.Equal(Message, Owner.Decrypt(Owner.Encrypt(Message)));
            // New keys are 2048 bits long: the ciphertext is as long as the modulus.
            Assert.Equal(256, Owner.Encrypt(Message).Length);

            byte[] Signature = null;
            // Sign reports success as a bool and hands the signature back through ref.
            Assert.True(Owner.Sign(Message, ref Signature));
            Assert.True(Owner.Verify(Message, Signature));
            // Changing only the last letter of the message is enough to make verification fail.
            Assert.False(Owner.Verify(Encoding.ASCII.GetBytes("machine-passwore"), Signature));

            // A public key moved elsewhere verifies; the private key moved elsewhere decrypts.
            var Verifier = new RSACrypt(Guid.NewGuid().ToString());
            Assert.True(Verifier.ImportKeyBytes(Owner.ExportKeyBytes(false)));
            Assert.True(Verifier.Verify(Message, Signature));
            var Holder = new RSACrypt(Guid.NewGuid().ToString());
            Assert.True(Holder.ImportKey(Owner.ExportKey(true)));
            Assert.Equal(Message, Holder.Decrypt(Owner.Encrypt(Message)));
            // Malformed key XML makes ImportKey return false rather than throw.
            Assert.False(Holder.ImportKey("<RSAKeyValue>broken"));
        }
    }
}
