using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
/// <summary>
/// Encrypt and Decrypt share the static key and IV, so text can only be decrypted with the Key and
/// IV that encrypted it.
/// </summary>
public sealed class CryptoString
{
	private static byte[] savedKey = new byte[24];
	private static byte[] savedIV = new byte[16];
	
	/// <summary>
	/// Con el constructor privado se evita poder instanciar esta clase.
	/// </summary>
	private CryptoString()
	{ 
	}
	
	
	/// <summary>
	/// Genera una nueva Key para encriptar.
	/// Usual opción a salvar para el futuro desencriptados.
	/// </summary>
	/// <param name="rdProvider">Servidor donde se genera la nueva Key.</param>
	private static void RdGenerateSecretKey(RijndaelManaged rdProvider)
	{
		// savedKey starts non-null, so a new key is generated only after Key has been set to null.
		// The generated key is 256 bits.
		if(savedKey == null)
		{
			rdProvider.KeySize = 256;
			rdProvider.GenerateKey();
			
			savedKey = rdProvider.Key;
		}
	}
	
	
	/// <summary>
	/// Genera una nueva clave de inicialización posible para encriptar.
	/// Usual opción a salvar para  el futuro desencriptado.
	/// </summary>
	/// <param name="rdProvider">Servidor donde se genera la nueva clave de iniciación.</param>
	private static void RdGenerateSecretInitVector(RijndaelManaged rdProvider)
	{
		// A new IV is generated only after IV has been set to null.
		if(savedIV == null)
		{
			rdProvider.GenerateIV();
			savedIV = rdProvider.IV;
		}
	}
	
	# region Encryption/Decryption methods
	/// <summary>
	/// Encripta el String dado y retorna el resultado encriptado en Base64 String.
	/// </summary>
	/// <param name="originalStr">String a ser encriptado</param>
	/// <returns>Resultado encriptado en Base64 String</returns>
	public static string Encrypt(string originalStr)
	{
		// Encode the string
		byte[] b = System.Text.Encoding.UTF8.GetBytes(originalStr);
		
		// Null input makes GetBytes throw ArgumentNullException.
		byte[] final = new byte[0];
		
		// Initalize the streams, provider, and encoder
		using (MemoryStream msEncrypt = new MemoryStream(b.Length))
		{
			using (RijndaelManaged rdProvider = new RijndaelManaged())
			{
				// Generate a secret key and initialization vector
				RdGenerateSecretKey(rdProvider);
				RdGenerateSecretInitVector(rdProvider);
				
				if(savedKey == null || savedIV == null)
				{
					throw new NullReferenceException("savedKey and savedIV must be non-null.");
				}
				
				// The transform gets copies, so the stored arrays themselves are never passed out.
				using (ICryptoTransform encryptor = rdProvider.CreateEncryptor((byte[])savedKey.Clone(), 
						(byte[])savedIV.Clone()))
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt,
							encryptor,
							CryptoStreamMode.Write))
					{
						// Write all data to the stream.
						csEncrypt.Write(b, 0, b.Length);
						// Writes the final padded block. Without it ToArray would be missing the
						// last block. Example: "hi" is 2 bytes, padded to one 16-byte block, which
						// gives 24 Base64 characters.
						csEncrypt.FlushFinalBlock();
						
						final = msEncrypt.ToArray();
						return Convert.ToBase64String(final);
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Desencripta un String encriptado con el método Encrypt.
	/// </summary>
	/// <param name="encryptedStr">String a desencriptar</param>
	/// <returns>Descencripta el resultado uty8 String</returns>
	public static string Decrypt(string encryptedStr)
	{
		byte[] b = Convert.FromBase64String(encryptedStr);
		// Padded ciphertext is never shorter than the plaintext, so a buffer of the ciphertext
		// length always fits the result.
		byte[] txt = new byte[b.Length];

		// Initalize the streams, provider, and encoder
		using (RijndaelManaged rdProvider = new RijndaelManaged())
		{
			using (MemoryStream msDecrypt = new MemoryStream(b))
			{
				if(savedKey == null || savedIV == null)
				{
					throw new NullReferenceException("savedKey and savedIV must be non-null.");
				}
				using (ICryptoTransform decryptor = rdProvider.CreateDecryptor((byte[])savedKey.Clone(), 
						(byte[])savedIV.Clone()))
				{
					using (CryptoStream csDecrypt = new CryptoStream(msDecrypt,
							decryptor,
							CryptoStreamMode.Read))
					{
						// Read through all the bytes
						int total = 0;
						int read;
						// Read may return fewer bytes than asked for, so the loop continues until
						// the stream ends.
						while(total < txt.Length && (read = csDecrypt.Read(txt, total, txt.Length - total)) > 0)
						{
							total += read;
						}

						// Only total bytes are decoded, so unused buffer space never reaches the
						// string.
						return (Encoding.UTF8.GetString(txt, 0, total));
					}
				}
			}
		}
	}
	#endregion
	
	#region Public Properties
	
	/// <summary>
	/// Propiedad de la clave de encriptado.
	/// </summary>
	public static byte[] Key
	{
		get
		{
			return (savedKey);
		}
		// Setting null makes the next Encrypt generate a new key, while Decrypt throws until one
		// exists.
		set
		{
			savedKey = value;
		}
	}
	
	
	/// <summary>
	/// Propiedad de la clave de inicialización de encriptado.
	/// </summary>
	public static byte[] IV
	{
		get
		{
			return (savedIV);
		}
		set
		{
			savedIV = value;
		}
	}
	# endregion
}
