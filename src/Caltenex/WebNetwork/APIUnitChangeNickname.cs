using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUnitChangeNickname : ApiCore
	{
		private const int API_Code = 4020000;
		public ApiUnitChangeNickname.Request request;
		public ApiUnitChangeNickname.Response _response;
		public ApiUnitChangeNickname ()
		{
			api_url = GlobalData.url + "/api/unit/change_nickname";
			
			
			
request = new ApiUnitChangeNickname.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		public ApiUnitChangeNickname(ulong unit_id, string nickname) : this ()
		{
request.unit_id = unit_id;
			
request.nickname = nickname;
		}
		
		public ApiUnitChangeNickname SetRequest(ulong unit_id, string nickname)
		{
request.unit_id = unit_id;
			
request.nickname = nickname;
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
			_response = new ApiUnitChangeNickname.Response();
			_response.result_code = ((int)ApiUnitChangeNickname.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUnitChangeNickname.Response();
			_response.result_code = ((int)ApiUnitChangeNickname.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUnitChangeNickname.Response();
			_response.result_code = ((int)ApiUnitChangeNickname.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUnitChangeNickname.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUnitChangeNickname.Response>( byte_array );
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
public string nickname;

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
							
	if ( unit_id == 0 )
	{
		throw new ArgumentNullException ( "unit_id" );
	}
							
	if ( nickname == null )
	{
		throw new ArgumentNullException ( "nickname" );
	}
							
	dic.Add ( "app_version", app_version );
						
	dic.Add ( "res_version", res_version );
						
	dic.Add ( "uuid", uuid );
						
	dic.Add ( "unit_id", unit_id );
						
	dic.Add ( "nickname", nickname );
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiUnitChangeNickname.Respace respace;
			
			public Response()
			{
			}

		}

		[Serializable]
		public class Respace
		{
			public List<NwoUnitData> unit_list;
			
			public Respace()
			{
			}

		}

		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_VALIDATION = 4029001,
			ERROR_APP_VERSION = 4029002,
			ERROR_RES_VERSION = 4029003,
			ERROR_AUTH = 4029004,
			ERROR_MAINTENANCE = 4029005,
			ERROR_MOVED_ACCOUNT = 4029006,
			ERROR_TIMEOUT = 4028999,
			ERROR_NETWORK = 4029998,
			ERROR_UNKNOWN = 4029999,
			ERROR_UNIT_NOT_FOUND = 4020001,
			ERROR_UNIT_SET_NICKNAME = 4020002,
			ERROR_UNIT_LIST_NOT_FOUND = 4020003,
			ERROR_DISABLED_WORD = 4020004
		}

	}

}
