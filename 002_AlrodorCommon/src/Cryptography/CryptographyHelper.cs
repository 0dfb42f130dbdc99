/*
 * Provides Rijndael encryption with a key and IV held by the instance, RSA encryption and signing
 * with XML keys passed to each call, and SHA-512 and MD5 hashing. The instance key and IV are
 * exposed as Base64 strings, so EncryptKey and EncryptSalt can send them through RSA with a public
 * key, and DecryptKey and DecryptSalt can restore them on the other side with the private key.
 * Instance Encrypt and Decrypt only agree when both sides hold the same Key and Salt. Every method
 * except GetMd5Hash turns strings into bytes as UTF-16.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Alrodor.Common.Cryptography
{
	/// <summary>
	/// Helper class used to encrypt and decrypt values.
	/// </summary>
	public sealed class CryptographyHelper
	{
		//RSA doesn't handle large amounts of data
		//therefore, it must be broken into packets
		private const int RSAPacketSize = 50;

		/// <summary>
		/// _key is the Rijndael key and _salt is passed as the IV to CreateEncryptor and
		/// CreateDecryptor.
		/// </summary>
		private byte[] _key;
		private byte[] _salt;

		/// <summary>
		/// Generates a random 256-bit key and an IV. The IV is 16 bytes because the block size
		/// keeps its 128-bit default.
		/// </summary>
		public CryptographyHelper()
		{
			using (RijndaelManaged rij = new RijndaelManaged())
			{
				rij.KeySize = 256;

				rij.GenerateKey();
				_key = rij.Key;

				rij.GenerateIV();
				_salt = rij.IV;
			}
		}

		/// <summary>
		/// Both arguments must be Base64 text, or the setters throw.
		/// </summary>
		public CryptographyHelper(string key, string salt)
		{
			Key = key;
			Salt = salt;
		}

		public string Key
		{
			get { return Convert.ToBase64String(_key); }
			set { _key = Convert.FromBase64String(value); }
		}

		public string Salt
		{
			get { return Convert.ToBase64String(_salt); }
			set { _salt = Convert.FromBase64String(value); }
		}

		#region Class variable-usage public methods

		/// <summary>
		/// Null or empty input returns an empty string. Otherwise the Base64 text is decoded,
		/// decrypted with the instance key and IV, read as UTF-16, and any trailing null characters
		/// are removed.
		/// </summary>
		public string Decrypt(string encryptedValue)
		{
			if (encryptedValue == null || encryptedValue.Length == 0)
			{
				return string.Empty;
			}

			byte[] encryptedBytes = Convert.FromBase64String(encryptedValue);
			string plainValue = Encoding.Unicode.GetString(this.Decrypt(encryptedBytes));
            plainValue = plainValue.TrimEnd('\0'); // strip off null char
			return plainValue;
		}

		/// <summary>
		/// With the default PKCS7 padding the plaintext is shorter than the ciphertext, so a buffer
		/// the size of the ciphertext is large enough. Only the decryptedByteCount bytes are copied
		/// out; for example, 32 cipher bytes holding 20 plain bytes give a 20-byte array.
		/// </summary>
		public byte[] Decrypt(byte[] encryptedBytes)
		{
			byte[] plainBytes = new byte[encryptedBytes.Length];
			int decryptedByteCount = 0;

			using (MemoryStream msDecrypt = new MemoryStream(encryptedBytes))
			{
				using (RijndaelManaged rij = new RijndaelManaged())
				{
					using (ICryptoTransform decryptor = rij.CreateDecryptor(_key, _salt))
					{
						using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
						{
							decryptedByteCount = csDecrypt.Read(plainBytes, 0, plainBytes.Length);
						}
					}
				}
			}

			byte[] bytes = new byte[decryptedByteCount];
			Array.Copy(plainBytes, bytes, decryptedByteCount);

			return bytes;
		}
        #endregion

        #region Static public methods
        /// <summary>
        /// Reverses the static Encrypt below. The value is split on '|', and each Base64 packet is
        /// RSA-decrypted with PKCS#1 v1.5 padding (fOAEP false) and appended as UTF-16 text in
        /// order.
        /// </summary>
        public static string Decrypt(string privateKey, string encryptedValue)
        {
            StringBuilder plainValue = new StringBuilder();
            if (encryptedValue == null || encryptedValue.Length == 0)
            {
                return string.Empty;
            }

            string[] secret = encryptedValue.Split('|');
            using (RSACryptoServiceProvider rsa = GetRSACryptoProvider(privateKey))
            {
                // GetRSACryptoProvider returns null when the key XML cannot be loaded; this turns
                // that null into an InvalidOperationException.
                if (rsa == null)
                {
                    throw new InvalidOperationException("Unable to reference cryptography provider.");
                }

                for (int i = 0; i < secret.Length; i++)
                {
                    byte[] encryptedBytes = Convert.FromBase64String(secret[i]);
                    byte[] plainBytes = rsa.Decrypt(encryptedBytes, false);
                    plainValue.Append(Encoding.Unicode.GetString(plainBytes).TrimEnd('\0')); // strip off null char
                }

            }

            return plainValue.ToString();
        }

        /// <summary>
        /// The encrypted key must come from EncryptKey with the matching public key, since the
        /// decrypted text is fed to the Base64 Key setter.
        /// </summary>
        public void DecryptKey(string privateKey, string encryptedKey)
        {
            this.Key = Decrypt(privateKey, encryptedKey);
        }

        public void DecryptSalt(string privateKey, string encryptedSalt)
        {
            this.Salt = Decrypt(privateKey, encryptedSalt);
        }

        /// <summary>
        /// Null or empty text returns an empty string, which Decrypt maps back to an empty string.
        /// </summary>
        public string Encrypt(string plainValue)
        {
            if (plainValue == null || plainValue.Length == 0)
            {
                return string.Empty;
            }

            byte[] plainBytes = Encoding.Unicode.GetBytes(plainValue);
            string encryptedValue = Convert.ToBase64String(this.Encrypt(plainBytes));
            return encryptedValue;
        }

        /// <summary>
        /// The starting array is replaced by the stream contents after FlushFinalBlock. That flush
        /// writes the padded last block, so reading msEncrypt any earlier would miss it.
        /// </summary>
        public byte[] Encrypt(byte[] plainBytes)
        {
            byte[] encryptedBytes = new byte[plainBytes.Length];

            using (MemoryStream msEncrypt = new MemoryStream(plainBytes.Length))
            {
                using (RijndaelManaged rij = new RijndaelManaged())
                {
                    using (ICryptoTransform encryptor = rij.CreateEncryptor(_key, _salt))
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            csEncrypt.Write(plainBytes, 0, plainBytes.Length);
                            csEncrypt.FlushFinalBlock();

                            encryptedBytes = msEncrypt.ToArray();
                        }
                    }
                }
            }

            return encryptedBytes;
        }

        /// <summary>
        /// Splits the UTF-16 bytes into packets of RSAPacketSize bytes, RSA-encrypts each and joins
        /// the Base64 results with '|'. For example, 30 characters give 60 bytes, which become
        /// packets of 50 and 10 bytes and two Base64 parts.
        /// </summary>
        public static string Encrypt(string publicKey, string plainValue)
        {
            StringBuilder encryptedValue = new StringBuilder();
            if (plainValue == null || plainValue.Length == 0)
            {
                return string.Empty;
            }

            byte[] plainBytes = Encoding.Unicode.GetBytes(plainValue);
            List<byte> byteList = new List<byte>(plainBytes);

            using (RSACryptoServiceProvider rsa = GetRSACryptoProvider(publicKey))
            {
                if (rsa == null)
                {
                    throw new InvalidOperationException("Unable to reference cryptography provider.");
                }

                int count = 0;
                while (count < byteList.Count)
                {
                    // The last packet takes whatever bytes remain, so it can be shorter than
                    // RSAPacketSize.
                    int size = Math.Min(RSAPacketSize, (byteList.Count - count));
                    List<byte> packet = byteList.GetRange(count, size);
                    byte[] cipherBytes = rsa.Encrypt(packet.ToArray(), false);
                    string base64 = Convert.ToBase64String(cipherBytes);
                    if (encryptedValue.Length > 0)
                    {
                        encryptedValue.Append('|');
                    }
                    encryptedValue.Append(base64);
                    count += size;
                }
            }

            return encryptedValue.ToString();
        }

        public string EncryptKey(string publicKey)
        {
            return Encrypt(publicKey, this.Key);
        }

        public string EncryptSalt(string publicKey)
        {
            return Encrypt(publicKey, this.Salt);
        }
        #endregion

        #region Hash Methods
        public static string Hash(string valueToHash)
        {
            return Hash(valueToHash, string.Empty);
        }

        /// <summary>
        /// Appends salt to the value before encoding and returns the 64-byte SHA-512 digest as 88
        /// Base64 characters. A null or empty value gives an empty string even when a salt is
        /// given.
        /// </summary>
        public static string Hash(string valueToHash, string salt)
        {
            string hashedValue = string.Empty;

            if (valueToHash == null || valueToHash.Length == 0)
            {
                return string.Empty;
            }

            SHA512Managed sha = null;
            try
            {
                sha = new SHA512Managed();
                byte[] bytes = Encoding.Unicode.GetBytes(valueToHash + salt);
                byte[] hashedBytes = sha.ComputeHash(bytes);
                hashedValue = Convert.ToBase64String(hashedBytes);
            }
            finally
            {
                if (sha != null)
                {
                    sha.Clear();
                }
            }

            return hashedValue;
        }

        /// <summary>
        /// Creates an MD5 hash from a given string
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Hash from the input string</returns>
        public static string GetMd5Hash(string input)
        {
            if (input == null || input.Length == 0)
            {
                return string.Empty;
            }

            // Create a new instance of the MD5 object.
            MD5 md5 = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest becomes a
                // 32-character string.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        #endregion

        #region Signature Methods

        /// <summary>
        /// Signs the UTF-16 bytes of value with the private key, using MD5 as the digest.
        /// VerifySignature needs the same text and the matching public key.
        /// </summary>
        public static string SignValue(string privateKey, string value)
        {
            string signedValue = string.Empty;
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            using (RSACryptoServiceProvider rsa = GetRSACryptoProvider(privateKey))
            {
                if (rsa == null)
                {
                    throw new InvalidOperationException("Unable to reference cryptography provider.");
                }
                byte[] sigBytes = rsa.SignData(bytes, new MD5CryptoServiceProvider());
                signedValue = Convert.ToBase64String(sigBytes);
            }
            return signedValue;
        }

        /// <summary>
        /// Returns false when the signature does not match. A malformed signedValue or a key that
        /// cannot be loaded throws instead.
        /// </summary>
        public static bool VerifySignature(string publicKey, string value, string signedValue)
        {
            bool verified = false;
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            byte[] sigBytes = Convert.FromBase64String(signedValue);
            using (RSACryptoServiceProvider rsa = GetRSACryptoProvider(publicKey))
            {
                if (rsa == null)
                {
                    throw new InvalidOperationException("Unable to reference cryptography provider.");
                }
                verified = rsa.VerifyData(bytes, new MD5CryptoServiceProvider(), sigBytes);
            }
            return verified;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Create/Initialize cryptography provider using RSA key
        /// </summary>
        /// <param name="RSAKey">XML RSA Key to assign to cryptography provider</param>
        /// <returns>Cryptography provider</returns>
        private static RSACryptoServiceProvider GetRSACryptoProvider(string RSAKey)
        {
            // Uses the machine key store for the provider and loads either a public or a private
            // key from the XML. Any failure while creating or loading is caught and reported as
            // null.
            RSACryptoServiceProvider rsa = null;
            try
            {
                CspParameters param = new CspParameters();
                param.Flags = CspProviderFlags.UseMachineKeyStore;
                rsa = new RSACryptoServiceProvider(param);
                rsa.FromXmlString(RSAKey);
            }
            catch
            {
                rsa = null;
            }
            return rsa;
        }
        #endregion
    }
}
