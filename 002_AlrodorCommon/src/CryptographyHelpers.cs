/*
 * Encrypts and decrypts whole files with a password and reports progress through both a callback
 * and a static event. The output starts with a 16-byte IV and a 16-byte salt. A Rijndael stream
 * follows, holding the plain length as Int64, FC_TAG, the file bytes and a SHA-256 hash of those
 * bytes. DecryptFile reads these parts in the same order and throws CryptoHelpException when the
 * tag, hash or length does not match.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Alrodor.Common
{

	#region CryptoHelpException

	public class CryptoHelpException : ApplicationException
	{
		public CryptoHelpException(string msg) : base(msg) {}
	}

	#endregion

	#region Symmetric encryption

	public class FileEncryption
	{
		/// <summary>
		/// DecryptFile compares this value, read right after the length, to catch a wrong password
		/// or a damaged start of the file.
		/// </summary>
		private const UInt64 FC_TAG = 0xFC010203040506FF;

		/// <summary>
		/// Files are copied in chunks of 131072 bytes.
		/// </summary>
		private const Int32 BUFFER_SIZE = 128 * 1024;

		#region CryptoProgress event+Delegate+EventArgs

		public delegate void CryptoProgressEventHandler(CryptoProgressEventArgs e);

		/// <summary>
		/// The event is static, so each subscriber receives progress from every EncryptFile and
		/// DecryptFile call.
		/// </summary>
		public static event CryptoProgressEventHandler CryptoProgress;

		public class CryptoProgressEventArgs : EventArgs
		{
			private Int64 _minValue;
			private Int64 _maxValue;
			private Int64 _currentValue;

			public CryptoProgressEventArgs(Int64 min, Int64 max, Int64 value)
			{
				_minValue		= min;
				_maxValue		= max;
				_currentValue	= value;
			}

			public Int64 MinValue
			{
				get { return _minValue; }
			}

			public Int64 MaxValue
			{
				get { return _maxValue; }
			}

			public Int64 Value
			{
				get { return _currentValue; }
				set { _currentValue = value; }
			}
		}

		private static void OnProgress(Int64 min, Int64 max, Int64 value)
		{
			if (CryptoProgress != null)
			{
				CryptoProgressEventArgs e = new CryptoProgressEventArgs(min, max, value);
				CryptoProgress(e);
			}
		}

		#endregion

		#region Private Functions
		private static bool CheckByteArrays(byte[] b1, byte[] b2)
		{
			if (b1.Length == b2.Length)
			{
				for (int i=0; i<b1.Length; i++)
				{
					if (b1[i] != b2[i])
						return false;
				}
				return true;
			}
			else 
				return false;
		}

		/// <summary>
		/// Derives the 32-byte key from the password and salt with 1000 SHA256 iterations. The
		/// caller must set the IV.
		/// </summary>
		private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
		{
			PasswordDeriveBytes secretKey = new PasswordDeriveBytes(password, salt, "SHA256", 1000);

			SymmetricAlgorithm sa = Rijndael.Create();
			sa.KeySize = 256;
			sa.Key = secretKey.GetBytes(32);
			sa.Padding = PaddingMode.PKCS7;

			return sa;
		}

		private static RandomNumberGenerator rand = new RNGCryptoServiceProvider();

		private static byte[] GenerateRandomBytes(int count)
		{
			byte[] bytes = new byte[count];
			rand.GetBytes(bytes);
			return bytes;
		}
		#endregion

		/// <summary>
		/// Security of inFile approach:
		///  1) create and write 16 byte random prefix
		///  2) create 16 byte salt and write it
		///  3) generate encryptionkey from salt
		///  4) set 16 byte random prefix as IV
		///  5) create outFile
		///  6) write Length to outFile
		///  7) enctrypt and write protected payload + hashcode to outFile
		/// 
		/// After generation of the outFile it can be moved over unprotected media.
		/// </summary>
		/// <param name="inFile"></param>
		/// <param name="outFile"></param>
		/// <param name="password"></param>
		/// <param name="callback"></param>
		public static void EncryptFile(string inFile, 
									   string outFile,
									   string password,
									   CryptoProgressCallBack callback)
		{
			using (FileStream fsIn = File.OpenRead(inFile))
			{
				using (FileStream fsOut = File.OpenWrite(outFile))
				{
					// OpenWrite keeps an existing file's old bytes, so truncating to zero stops
					// stale data from trailing the new output.
					fsOut.SetLength(0);

					long fileLength = fsIn.Length;

					long total = fileLength;

					byte[] fileBuffer = new byte[BUFFER_SIZE];
					Int32  bytesRead  = -1;
					Int64  bytesDone  = 0;

					// create and write random prefix
					byte[] randPrefix = GenerateRandomBytes(16);

					// create random salt and write it to file
					byte[] salt = GenerateRandomBytes(16);
					SymmetricAlgorithm sa = CreateRijndael(password, salt);
					sa.IV = randPrefix;

					// The IV and salt are written unencrypted, in this order, and DecryptFile
					// reads them back as the first 32 bytes.
					fsOut.Write(randPrefix, 0, randPrefix.Length);
					fsOut.Write(salt, 0, salt.Length);

					// Create HashAlgorithm
					HashAlgorithm hash = SHA256.Create();

					// hashStream writes into Stream.Null, so it only computes SHA-256 over the
					// plain bytes, while encStream carries the real output.
					using (CryptoStream encStream = new CryptoStream(fsOut, sa.CreateEncryptor(),CryptoStreamMode.Write))
					{
						using (CryptoStream hashStream = new CryptoStream(Stream.Null, hash, CryptoStreamMode.Write))
						{
							// Disposing this writer would close encStream, so it is left open
							// while the payload and the hash follow.
							BinaryWriter bw = new BinaryWriter(encStream);
							bw.Write(fileLength);
							bw.Write(FC_TAG);

							while ((bytesRead = fsIn.Read(fileBuffer, 0, fileBuffer.Length)) != 0)
							{
								encStream.Write(fileBuffer, 0, bytesRead);
								hashStream.Write(fileBuffer, 0, bytesRead);
								bytesDone += bytesRead;

								// callback is invoked without a null check, so callers must pass
								// one.
								callback(0, total, bytesDone);
								OnProgress(0, total, bytesDone);

							}

							// flush the hash
							hashStream.Flush();
							// Closing hashStream finalizes the digest, which makes hash.Hash
							// readable below.
							hashStream.Close();

							// write hashcode to file
							byte[] hashcode = hash.Hash;
							// The 32-byte hash is encrypted after the payload, and closing
							// encStream writes the final padded block.
							encStream.Write(hashcode, 0, hashcode.Length);

							encStream.Flush();
							encStream.Close();
						}
					}
				}
			}
		}

		public static void DecryptFile(string inFile, 
									   string outFile,
									   string password,
									   CryptoProgressCallBack callback)
		{
			using (FileStream fsIn = File.OpenRead(inFile))
			{
				using (FileStream fsOut = File.OpenWrite(outFile))
				{
					fsOut.SetLength(0);

					int total = (Int32)fsIn.Length;

					byte[] fileBuffer = new byte[BUFFER_SIZE];
					Int32  bytesRead  = -1;
					Int32  bytesDone  = 0;
					Int32  bytesTotal = 0;

					// read random prefix
					byte[] rand = new byte[16];
					fsIn.Read(rand, 0, 16);

					// read salt and create password/salt key
					byte[] salt = new byte[16];
					fsIn.Read(salt,0, 16);

					SymmetricAlgorithm sa = CreateRijndael(password, salt);
					sa.IV = rand;

					// Starts at 32 for the IV and salt already read, so progress counts against
					// the full encrypted file length.
					bytesDone = 32;
					
					// some casts for < 2GB files
					Int64 plainLength = -1;

					// Create HashAlgorithm
					HashAlgorithm hash = SHA256.Create();

					using (CryptoStream decStream = new CryptoStream(fsIn,
						sa.CreateDecryptor(), CryptoStreamMode.Read))
					{
						using (CryptoStream hashStream = new CryptoStream(Stream.Null,hash,CryptoStreamMode.Write))
						{
							BinaryReader br = new BinaryReader(decStream);
							plainLength = br.ReadInt64();

							UInt64 tag = br.ReadUInt64();
							if (FC_TAG != tag)
								throw new CryptoHelpException("File Corrupted!");

							// For example, a plain length of 300000 gives 2 full chunks and a
							// restCount of 37856. Reading exactly plainLength bytes keeps the
							// trailing hash out of outFile.
							long count = plainLength/BUFFER_SIZE;
							long restCount = plainLength % BUFFER_SIZE;

							int i;
							for (i=0; i<count; i++)
							{
								bytesRead = decStream.Read(fileBuffer, 0, fileBuffer.Length);
								fsOut.Write(fileBuffer, 0, bytesRead);
								hashStream.Write(fileBuffer, 0, bytesRead);

								bytesDone += bytesRead;
								bytesTotal += bytesRead;

								callback(0, total, bytesDone);
								OnProgress(0, total, bytesDone);
							}

							// now the rest
							if (restCount > 0)
							{
								bytesRead = decStream.Read(fileBuffer, 0, (int)restCount);
								fsOut.Write(fileBuffer, 0, bytesRead);
								hashStream.Write(fileBuffer, 0, bytesRead);

								bytesDone += bytesRead;
								bytesTotal += bytesRead;

								callback(0, total, bytesDone);
								OnProgress(0, total, bytesDone);
							}

							// flush the hash
							hashStream.Flush();
							hashStream.Close();

							// outFile is closed before the stored hash is checked, so the
							// decrypted bytes stay in it even when the check below throws.
							fsOut.Flush();
							fsOut.Close();

							// check hashs:
							byte[] plainHash = hash.Hash;
							// HashSize is given in bits, so 256/8 = 32 bytes are read.
							byte[] hashFromFile = new byte[hash.HashSize/8];
							bytesRead = decStream.Read(hashFromFile, 0,hashFromFile.Length);

							if (hashFromFile.Length != bytesRead
								|| !CheckByteArrays(hashFromFile, plainHash))
							{
								throw new CryptoHelpException("File Corrupted!");
							}
						}
					}

					// The bytes written must equal the length stored at the start of the payload.
					if (bytesTotal != plainLength)
						throw new CryptoHelpException("File Sizes don't match!");
				}
			}
		}
	}

	#endregion

}
