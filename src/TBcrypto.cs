/*
 * Wraps AES-CBC so that every result is laid out as the 4-byte ASCII marker, then the 16-byte IV,
 * then the ciphertext. IsEncryptedBytes recognises that layout, and DecryptBytes reads the IV back
 * from it to reverse EncryptBytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption of bundles, message groups and request values: a marker, a random IV and AES-CBC.
/// Stateless, so it is safe on the worker threads.
/// </summary>
public static class TBcrypto
{
	private static readonly byte[] MARKER = Encoding.ASCII.GetBytes("TBCR");
	private const int IV_SIZE = 16;
	private static readonly byte[] KEY = SHA256.HashData(Encoding.UTF8.GetBytes("brivovio.TBcrypto"));

	public static bool IsEncryptedBytes(byte[] data)
	{
		// 20 bytes is the marker plus the IV, the shortest prefix an encrypted result can have.
		if (data == null || data.Length < MARKER.Length + IV_SIZE) {
			return false;
		}
		for (int i = 0; i < MARKER.Length; i++) {
			if (data[i] != MARKER[i]) {
				return false;
			}
		}
		return true;
	}

	public static byte[] EncryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create()) {
			aes.Key = KEY;
			aes.GenerateIV();
			// EncryptCbc pads with PKCS7, so a 10-byte input gives a 16-byte body and a 36-byte
			// result.
			byte[] body = aes.EncryptCbc(data, aes.IV);
			byte[] result = new byte[MARKER.Length + IV_SIZE + body.Length];
			Buffer.BlockCopy(MARKER, 0, result, 0, MARKER.Length);
			Buffer.BlockCopy(aes.IV, 0, result, MARKER.Length, IV_SIZE);
			Buffer.BlockCopy(body, 0, result, MARKER.Length + IV_SIZE, body.Length);
			return result;
		}
	}

	public static byte[] DecryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create()) {
			aes.Key = KEY;
			byte[] iv = new byte[IV_SIZE];
			Buffer.BlockCopy(data, MARKER.Length, iv, 0, IV_SIZE);
			int offset = MARKER.Length + IV_SIZE;
			return aes.DecryptCbc(new ReadOnlySpan<byte>(data, offset, data.Length - offset), iv);
		}
	}
}
