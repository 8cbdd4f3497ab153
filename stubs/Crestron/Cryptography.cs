// Stand-in for Crestron.SimplSharp.Cryptography (not the real library): hands on to .NET's AES.
using System.Security.Cryptography;

namespace Crestron.SimplSharp.Cryptography
{
	public enum CipherMode
	{
		CBC = 1,
		ECB = 2
	}

	public enum PaddingMode
	{
		None = 1,
		PKCS7 = 2
	}

	public class RijndaelManaged
	{
		/// <summary>
		/// Mode, Padding and KeySize start at 0 in this stub, and .NET's Aes rejects that when
		/// CreateEncryptor copies them, so all three must be set first; .NET's own RijndaelManaged
		/// starts at CBC, PKCS7 and 256 bits.
		/// </summary>
		public CipherMode Mode { get; set; }

		public PaddingMode Padding { get; set; }

		public int KeySize { get; set; }

		public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			Aes aes = Aes.Create();
			aes.KeySize = KeySize;
			aes.Mode = (System.Security.Cryptography.CipherMode)Mode;
			aes.Padding = (System.Security.Cryptography.PaddingMode)Padding;
			return aes.CreateEncryptor(key, iv ?? new byte[16]);
		}
	}
}
