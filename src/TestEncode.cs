/*
 * Round-trips a Japanese sentence through every encoding step and back, logging the result. The
 * text is UTF-8 encoded, LZ4 compressed into a 1024-byte buffer, encrypted, Base64 encoded and URL
 * escaped, then each step is undone in reverse order.
 */
using UnityEngine;
using System;

public class TestEncode : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		string text = "速いアーカイバはなぜ嬉しいか。端的に言えば圧縮されたバックアップからの書き戻し時間の短縮化であり、言ってみればMTTRというか、何らかの障害からの復旧速度に効いてくるからである。";
		byte[] byte_data = System.Text.Encoding.UTF8.GetBytes(text);
		int base_length = byte_data.Length;

		// compress
		byte[] enc_byte_data = new byte[1024];
		int enc_length = LZ4ps.LZ4Codec.Encode32(byte_data, 0, byte_data.Length, enc_byte_data, 0, enc_byte_data.Length);
		System.Array.Resize(ref enc_byte_data, enc_length);

		// 暗号化
		byte[] encrypt_data = TBcrypto.EncryptBytes(enc_byte_data);

		// base64
		string str_base64 = Convert.ToBase64String(encrypt_data);

		// urlencode
		string lpszUrlEncode = WWW.EscapeURL(str_base64);

		// urldecode
		string lpszUrlDecode = WWW.UnEscapeURL(lpszUrlEncode);
		byte[] dec_urldecode_data = Convert.FromBase64String(lpszUrlDecode);

		// 復号化
		byte[] decrypt_data = TBcrypto.DecryptBytes(dec_urldecode_data);

		// decompress
		System.Array.Resize(ref decrypt_data, enc_length);
		byte[] dec_byte_data = LZ4ps.LZ4Codec.Decode32(decrypt_data, 0, decrypt_data.Length, base_length);
		string byte_to_string = System.Text.Encoding.UTF8.GetString(dec_byte_data);
		Debug.Log(byte_to_string);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
