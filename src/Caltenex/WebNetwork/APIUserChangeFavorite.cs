using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUserChangeFavorite : ApiCore
	{
		private const int API_Code = 2040000;
		public ApiUserChangeFavorite.Request request;
		public ApiUserChangeFavorite.Response _response;
		public ApiUserChangeFavorite ()
		{
			api_url = GlobalData.url + "/api/user/change_fav";
			
			
			
request = new ApiUserChangeFavorite.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		public ApiUserChangeFavorite(ulong unit_id) : this ()
		{
request.unit_id = unit_id;
		}
		
		public ApiUserChangeFavorite SetRequest(ulong unit_id)
		{
request.unit_id = unit_id;
			return this;
		}
		
		protected override void Reflection()
		{
			if ( Result == RESULT_CODE.SUCCESS )
			{
				LocalTimeUtility.SetSeerverTime(_response.server_time);
			}
		}

		protected override void SetUnknownError()
		{
			_response = new ApiUserChangeFavorite.Response();
			_response.result_code = ((int)ApiUserChangeFavorite.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUserChangeFavorite.Response();
			_response.result_code = ((int)ApiUserChangeFavorite.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUserChangeFavorite.Response();
			_response.result_code = ((int)ApiUserChangeFavorite.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUserChangeFavorite.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUserChangeFavorite.Response>( byte_array );
		}
		
		// *********************************
		// Request用の定義
		// *********************************
		[Serializable]
		public class Request : ApiCore.RequestCore
		{			
public string app_version;
public string res_version;
public string uuid;
public ulong unit_id;

public Request()
{
}

public override Dictionary< string, object > getDictionary()
{
	Dictionary< string, object > dic = new Dictionary< string, object > ();
	
	if ( app_version == null )
	{
		throw new ArgumentNullException ( "app_version" );
	}
							
	if ( res_version == null )
	{
		throw new ArgumentNullException ( "res_version" );
	}
							
	if ( uuid == null )
	{
		throw new ArgumentNullException ( "uuid" );
	}
							
	dic.Add ( "app_version", app_version );
						
	dic.Add ( "res_version", res_version );
						
	dic.Add ( "uuid", uuid );
						
	dic.Add ( "unit_id", unit_id );
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiUserChangeFavorite.Respace respace;
			
			public Response()
			{
			}

		}

		[Serializable]
		public class Respace
		{
			public NwoUserData user_info;
			public List<NwoVoiceData> fav_unit_voice_list;
			
			public Respace()
			{
			}

		}

		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_VALIDATION = 2049001,
			ERROR_APP_VERSION = 2049002,
			ERROR_RES_VERSION = 2049003,
			ERROR_AUTH = 2049004,
			ERROR_MAINTENANCE = 2049005,
			ERROR_MOVED_ACCOUNT = 2049006,
			ERROR_TIMEOUT = 2048999,
			ERROR_NETWORK = 2049998,
			ERROR_UNKNOWN = 2049999
		}

	}

}
