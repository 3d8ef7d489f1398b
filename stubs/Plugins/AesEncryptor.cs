// Stand-in for the AvoEx "AES Encryptor" asset: real AES (CBC, PKCS7) over Base64, with the key of this file.
// The master, language and save-export texts of this project are encrypted with it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AvoEx
{
	public static class AesEncryptor
	{
		static readonly byte[] Key = Encoding.UTF8.GetBytes("DungeonDeckStandInKey-32bytes!!!");

		// The 16-byte IV leads the cipher text; both are Base64 as one string.
		public static string Encrypt(string plain)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				aes.GenerateIV();
				byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
				byte[] all = new byte[aes.IV.Length + data.Length];
				aes.IV.CopyTo(all, 0);
				data.CopyTo(all, aes.IV.Length);
				return Convert.ToBase64String(all);
			}
		}

		public static string DecryptString(string encrypted)
		{
			byte[] all = Convert.FromBase64String(encrypted.Trim());
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] iv = new byte[16];
				Array.Copy(all, iv, 16);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
			}
		}
	}
}
