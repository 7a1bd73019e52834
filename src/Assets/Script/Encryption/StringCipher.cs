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
			RijndaelManaged myRijndael = new RijndaelManaged();

			myRijndael.Padding = PaddingMode.Zeros;
			myRijndael.Mode = CipherMode.CBC;
			myRijndael.KeySize = keysize;
			myRijndael.BlockSize = keysize;

			byte[] encrypted = Convert.FromBase64String(prm_text_to_decrypt);
			byte[] key = Encoding.ASCII.GetBytes(prm_key);

			ICryptoTransform decryptor = myRijndael.CreateDecryptor(key, initVectorBytes2);
			
			byte[] fromEncrypt = new byte[encrypted.Length];

			MemoryStream msDecrypt = new MemoryStream(encrypted);
			
			CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
			csDecrypt.Read(fromEncrypt, 0, fromEncrypt.Length);

			return System.Text.ASCIIEncoding.ASCII.GetString(fromEncrypt);
		}

		public static string EncryptRJ256(string prm_text_to_encrypt, string prm_key)
		{
			RijndaelManaged myRijndael = new RijndaelManaged();

			myRijndael.Padding = PaddingMode.Zeros;
			myRijndael.Mode = CipherMode.CBC;
			myRijndael.KeySize = keysize;
			myRijndael.BlockSize = keysize;

			byte[] key = Encoding.ASCII.GetBytes(prm_key);

			ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, initVectorBytes2);

			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

			byte[] toEncrypt = Encoding.ASCII.GetBytes(prm_text_to_encrypt);

			csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
			csEncrypt.FlushFinalBlock();

			byte[] encrypted = msEncrypt.ToArray();

			return Convert.ToBase64String(encrypted);
		}
	}
}
