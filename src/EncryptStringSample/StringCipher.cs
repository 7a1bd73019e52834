using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/*
	This snippet implements the AES backed symmetrical cipher to encrypt and decrypt strings. You could use
	similar methods to encrypt binary data. You must use a shared private key in order to have extended discussions.
*/

namespace EncryptStringSample
{
	public static class StringCipher
	{
		// This constant is used to determine the keysize of the encryption algorithm 
		private const int keysize = 256;

		private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tz82gehf34bt91uf");
		private static readonly byte[] initVectorBytes2 = Encoding.ASCII.GetBytes("tz82gehf@4bt91ufLl2qiM#h3bKs02Tm");

		public static string Encrypt(string plainText, string passPhrase)
		{
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
			byte[] keyBytes = password.GetBytes(keysize / 8);
			using (RijndaelManaged symmetricKey = new RijndaelManaged())
			{
				symmetricKey.Mode = CipherMode.CBC;
				using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
						{
							cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
							cryptoStream.FlushFinalBlock();
							byte[] cipherTextBytes = memoryStream.ToArray();
							return Convert.ToBase64String(cipherTextBytes);
						}
					}
				}
			}
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
			byte[] keyBytes = password.GetBytes(keysize / 8);
			using (RijndaelManaged symmetricKey = new RijndaelManaged())
			{
				symmetricKey.Mode = CipherMode.CBC;
				using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
				{
					using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
						{
							byte[] plainTextBytes = new byte[cipherTextBytes.Length];
							int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
							return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
					}
				}
			}
		}

		public static string DecryptRJ256(string prm_text_to_decrypt, string prm_key)
		{
			byte[] encrypted = Convert.FromBase64String(prm_text_to_decrypt);
			byte[] fromEncrypt = RJ256(false, encrypted, prm_key);

			return System.Text.ASCIIEncoding.ASCII.GetString(fromEncrypt);
		}

		public static string EncryptRJ256(string prm_text_to_encrypt, string prm_key)
		{
			byte[] toEncrypt = Encoding.ASCII.GetBytes(prm_text_to_encrypt);
			byte[] encrypted = RJ256(true, toEncrypt, prm_key);

			return Convert.ToBase64String(encrypted);
		}

		// Rijndael with a 256-bit block (which .NET's RijndaelManaged no longer runs) through BouncyCastle: CBC, zero padding,
		// the key zero-padded to 32 bytes as the server's mcrypt does.
		private static byte[] RJ256(bool encrypt, byte[] data, string prm_key)
		{
			byte[] key = new byte[keysize / 8];
			Array.Copy(Encoding.ASCII.GetBytes(prm_key), key, Math.Min(key.Length, prm_key.Length));
			var cipher = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(
				new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.RijndaelEngine(keysize)),
				new Org.BouncyCastle.Crypto.Paddings.ZeroBytePadding());
			cipher.Init(encrypt, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), initVectorBytes2));
			return cipher.DoFinal(data);
		}
	}
}
