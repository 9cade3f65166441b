/*
 * Base for one API call: a subclass passes its request to Initialize, then a coroutine started
 * through Connecting sends it to api_url, retries on timeout or transport failure, and hands the
 * reply bytes to the subclass's SetResponse. Request parameters come from the request's dictionary
 * as a form string. When GameDataManager.enableEncrypt is set, every value except the app version,
 * resource version and uuid is encrypted, Base64-encoded and URL-escaped. Encrypted replies are
 * URL-unescaped, Base64-decoded, decrypted and LZ4-decompressed using a 4-byte length prefix.
 * Static helpers parse result codes and look up error messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using brivovio;
using UnityEngine;
using UnityEngine.Networking;
using LZ4ps;
using System.Text.RegularExpressions;

namespace Caltenex.WebNetwork
{
    public abstract class ApiCore
    {
        /// <summary>
        /// Keys whose values GetParamString sends as plain text even with encryption on; Downloader
        /// also uses the first two as SaveData keys.
        /// </summary>
        internal const string appVersionKey = "app_version";
        internal const string resVersionKey = "res_version";
        internal const string uuidKey = "uuid";
        public abstract class RequestCore
        {
            /// <summary>
            /// Read on every ParamString access, so once per ConnectingCore for a POST body but
            /// once per attempt for GET.
            /// </summary>
            public abstract Dictionary<string, object> getDictionary();
        }
        /// <summary>
        /// Common reply fields filled by JsonUtility through Deserialize; result_code arrives as a
        /// string and ResultCodeString turns it into a number.
        /// </summary>
        [Serializable]
        public class ResponseCore
        {
            public String result_code = null;
            public Int64 control_code;
            public UInt16 message_id;
            public UInt64 server_time;
        }

        /// <summary>
        /// Set by Initialize and read by every parameter property, so Initialize must run before
        /// Connecting.
        /// </summary>
        RequestCore pReq;

        public enum RESULT_CODE_BASE
        {
            SUCCESS = 0,
            ERROR_VALIDATION = 9001,
            ERROR_APP_VERSION = 9002,
            ERROR_RES_VERSION = 9003,
            ERROR_AUTH = 9004,
            ERROR_MAINTENANCE = 9005,
            ERROR_MOVED_ACCOUNT = 9006,
            ERROR_TIMEOUT = 8999,
            ERROR_NETWORK = 9998,
            ERROR_UNKNOWN = 9999,
        }

        /// <summary>
        /// What the client does after an error reply (the reply's control_code): stay, back to the
        /// title, back to the main menu. DisposeCountDown is the last code.
        /// </summary>
        public enum NetWorkReturnStatusCode
        {
            Continue = 0,
            Restart = 1,
            DisposeCloseAndIntroInit = 2,
            DisposeCountDown = 3,
        }

        protected string api_url;

		/// <summary>
		/// Runs ConnectingCore to completion, then passes this instance, cast to T, to the
		/// callback; the cast throws if this object is not a T.
		/// </summary>
		public IEnumerator Connecting<T>(Action<T> callback = null) where T : ApiCore
		{
			yield return this.ConnectingCore ();
            if (callback != null)
            {
                callback((T)this);
            }
        }
        
        protected void Initialize(RequestCore req)
        {
            pReq = req;
        }

        /// <summary>
        /// Called at most once per ConnectingCore, only for an HTTP 200 reply, with bytes already
        /// decrypted and decompressed when encryption is on.
        /// </summary>
        protected abstract void SetResponse(Byte[] byte_array);

        enum SERIALIZE_TYPE //! リクエスト送信時のデータ形式
        {
            GET, //! GET形式
            POST, //! POST形式
            JSON //! POST or GET JSON形式
        }
        /// <summary>
        /// Private and not reassigned anywhere in this class, so every request takes the POST
        /// branch of WebRequest.
        /// </summary>
        SERIALIZE_TYPE serialize_type = SERIALIZE_TYPE.POST;

        enum DESERIALIZE_TYPE //! レスポンス受信時のデータ形式
        {
            JSON, //! JSON形式
        }
        /// <summary>
        /// Left at its default, JSON, the enum's only member.
        /// </summary>
        DESERIALIZE_TYPE deserialize_type;

		/// <summary>
		/// Decodes the body as UTF-8 and parses it with JsonUtility into T1; any exception during
		/// parsing is caught, leaving default(T1), which is null for reference types.
		/// </summary>
		protected T1 Deserialize<T1>(Byte[] byte_array)
		{
            T1 response = default(T1);
            var text = Encoding.UTF8.GetString(byte_array);
            switch (deserialize_type)
			{
			case DESERIALIZE_TYPE.JSON: //! JSON形式

                try
                {
                    var autoPattern = Regex.Unescape(text);
                    response = JsonUtility.FromJson<T1>(text);
                }
                catch(Exception)
                {

                }
				break;
			}
			return response;
		}

        /// <summary>
        /// Called once per attempt because each request is disposed at the end of its using block;
        /// POST uses the paramBin computed once by ConnectingCore, while GET and JSON rebuild their
        /// parameters here. An unknown type returns null.
        /// </summary>
        UnityWebRequest WebRequest(Byte[] paramBin)
        {
            UnityWebRequest webRequest = null;
            switch (this.serialize_type)
            {
                case SERIALIZE_TYPE.GET: //! GET形式 GETの場合
                    webRequest = UnityWebRequest.Get(this.api_url + "?" + ParamString); //~ WEBリクエストに設定
                    break;

                case SERIALIZE_TYPE.POST: //! POST形式 POSTの場合

                    webRequest = new UnityWebRequest(this.api_url, UnityWebRequest.kHttpVerbPOST);
                    webRequest.uploadHandler = new UploadHandlerRaw(paramBin);
                    webRequest.downloadHandler = new DownloadHandlerBuffer();
                    webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
                    webRequest.SetRequestHeader("User-Agent", "Android WebView 5.0");
                    break;

                case SERIALIZE_TYPE.JSON: //! JSON形式 JSONの場合
                    webRequest = new UnityWebRequest(this.api_url, UnityWebRequest.kHttpVerbPOST);
                    webRequest.uploadHandler = new UploadHandlerRaw(ParamJsonBinary);
                    webRequest.downloadHandler = new DownloadHandlerBuffer();
                    webRequest.SetRequestHeader("Content-Type", "application/json");
                    break;

                default: //! いずれでもない場合
                    break;
            }

            return webRequest;
        }

        /// <summary>
        /// Makes up to WWWClientConfig.WWW_REQUEST_RETRY attempts. A timeout or transport error
        /// calls the matching Set...Error and tries again, so a later attempt can still succeed
        /// after an error was recorded. A non-200 status or a good reply ends the loop. Reflection
        /// runs after every attempt, whatever its outcome.
        /// </summary>
        IEnumerator ConnectingCore()
        {
            var paramBin = ParamBinary;
            bool finished = false;
            for (int i = 0; i < WWWClientConfig.WWW_REQUEST_RETRY; i++)
            {
                if (finished)
                    break;
                
                using (var webRequest = WebRequest(paramBin))
                {
					// The deadline slides: each frame where downloadProgress changed pushes it
					// WWW_TIME_OUT_LIMIT seconds further, so with 30 s a transfer that advances at
					// 10 s and 25 s cannot time out before 55 s; only a 30 s stall counts.
					var endTime = Time.realtimeSinceStartup + WWWClientConfig.WWW_TIME_OUT_LIMIT;
                    webRequest.Send();
                    // ステータス監視
                    float progWWW = 0.0f;
                    while (!webRequest.isDone && Time.realtimeSinceStartup < endTime)
                    {
                        if (progWWW != webRequest.downloadProgress)
                        {
                            endTime = Time.realtimeSinceStartup + WWWClientConfig.WWW_TIME_OUT_LIMIT;
                        }
                        progWWW = webRequest.downloadProgress;

                        yield return TBUnityUtility.WaitForEndOfFrame;
                    }

                    // Not done here means the loop ended on the deadline.
                    if (!webRequest.isDone)
                    {
                        SetTimeOutError();
                    }
                    else if (webRequest.isError)
                    {
                        SetNetworkError();
                    }
                    else
                    {
                        // Any status other than 200 is final and is not retried.
                        if (webRequest.responseCode != 200)
                        {
                            SetUnknownError();
                            finished = true;
                        }
                        else
                        {
                            // With encryption on, the body is read as text and decoded by
                            // DecryptResponseData with decompression; otherwise the raw bytes go
                            // through unchanged.
                            if (GameDataManager.enableEncrypt)
                            {
                                var responseText = webRequest.downloadHandler.text;
                                var response = DecryptResponseData(responseText, true);
                                SetResponse(response);
                            }
                            else
                            {
                                SetResponse(webRequest.downloadHandler.data);
                            }
                            finished = true;
                        }
                    }
                    Reflection();
                }
            }
        }

        /// <summary>
        /// Builds key=value pairs in dictionary enumeration order, and the count check keeps a
        /// trailing '&amp;' off: {uuid: u1, id: 5} with encryption off gives "uuid=u1&amp;id=5".
        /// Plain values are appended via their string form without escaping.
        /// </summary>
        private string GetParamString(Dictionary<string, object> dic)
        {
            int count = 0;
            StringBuilder sb = new StringBuilder();

            foreach (var key in dic.Keys)
            {
                sb.Append(key);
                sb.Append("=");
                if (appVersionKey == key ||
                    resVersionKey == key ||
                    uuidKey == key)
                {
                    sb.Append(dic[key]);
                    //! appVersionとres_versionは暗号化しない
                }
                else if (GameDataManager.enableEncrypt)
                {
                    // Encrypted values go UTF-8, TBcrypto.EncryptBytes, Base64, then URL escape,
                    // so the '+', '/' and '=' of Base64 survive form decoding. A null value throws
                    // at ToString.
                    var utf8 = Encoding.UTF8.GetBytes(dic[key].ToString());
                    var cryptData = TBcrypto.EncryptBytes(utf8);
                    var b64 = System.Convert.ToBase64String(cryptData);
                    var escapeData = UnityEngine.WWW.EscapeURL(b64);
                    sb.Append(escapeData);
                }
                else
                {
                    sb.Append(dic[key]);
                }
                if (dic.Count > ++count)
                {
                    sb.Append("&");
                }
            }

            return sb.ToString();
        }

        private string ParamString
        {
            get
            {
                return this.GetParamString(pReq.getDictionary());
            }
        }
        /// <summary>
        /// UTF-8 bytes of ParamString, used as the POST body.
        /// </summary>
        private Byte[] ParamBinary
        {
            get
            {
                return Encoding.UTF8.GetBytes(ParamString);
            }
        }
        /// <summary>
        /// Serializes pReq itself with JsonUtility, so its serializable fields are sent rather than
        /// the contents of getDictionary.
        /// </summary>
        private Byte[] ParamJsonBinary
		{
			get
			{
                return Encoding.UTF8.GetBytes(JsonUtility.ToJson(pReq));
			}
		}

        /// <summary>
        /// Called after every attempt in ConnectingCore, success or failure.
        /// </summary>
        protected abstract void Reflection();


        protected abstract void SetUnknownError();
        protected abstract void SetTimeOutError();
        protected abstract void SetNetworkError();

        /// <summary>
        /// TryParse always overwrites the initial value, so non-numeric or null input throws
        /// ArgumentException carrying the string instead of yielding ERROR_UNKNOWN.
        /// </summary>
        public static int ResultCodeString(String str)
		{
            int result = (int)RESULT_CODE_BASE.ERROR_UNKNOWN;

            if (int.TryParse(str, out result))
            {
                return result;
            }

            throw new System.ArgumentException(str);
		}

        /// <summary>
        /// The two listed ids are format strings filled with args[0], so callers must pass at least
        /// one argument for them or indexing args throws.
        /// </summary>
        public static string GetNetworkErrorMessage(ushort messageId, params string[] args)
        {
            string message = string.Empty;
            switch (messageId)
            {
                case 4716:
                case 4719:
                    message = string.Format(MessageManager.Instance.GetMessage(messageId), args[0]);
                    break;

                default:
                    message = MessageManager.Instance.GetMessage(messageId);
                    break;
            }
            return message;
        }


        /// <summary>
        /// Builds an HTTP Basic Authorization value: "user:pass" as ISO-8859-1 bytes in Base64 with
        /// a "Basic " prefix, e.g. "a" and "b" give "Basic YTpi".
        /// </summary>
        string authenticate(string username, string password)
        {
            String auth;
            auth = username + ":" + password;
            auth = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(auth));
            auth = "Basic " + auth;
            return auth;
        }

        /// <summary>
        /// Undoes the reply encoding: URL-unescape, Base64-decode, decrypt. The first four
        /// decrypted bytes hold the uncompressed length little-endian, e.g. 10 27 00 00 gives
        /// 0x2710 = 10000. With commpress set, the bytes after them are LZ4-decoded to that length;
        /// otherwise the whole buffer, prefix included, is returned.
        /// </summary>
        static byte[] DecryptResponseData(string data, bool commpress = false)
        {
            var unescapeData = UnityEngine.WWW.UnEscapeURL(data);
            var from64 = System.Convert.FromBase64String(unescapeData);
            var decryptData = TBcrypto.DecryptBytes(from64);
            int length = decryptData[3] << 24;
            length |= decryptData[2] << 16;
            length |= decryptData[1] << 8;
            length |= decryptData[0];
            if (commpress)
            {
                var uncompressData = LZ4ps.LZ4Codec.Decode64(decryptData, 4, decryptData.Length - 4, length);
                return uncompressData;
            }
            else
            {
                return decryptData;
            }
        }
    }
}
