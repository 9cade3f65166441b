using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUnitList : ApiCore
	{
		private const int API_Code = 4010000;
		public ApiUnitList.Request request;
		public ApiUnitList.Response _response;
		public ApiUnitList ()
		{
			api_url = GlobalData.url + "/api/unit/list";
			
			
			
request = new ApiUnitList.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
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
			_response = new ApiUnitList.Response();
			_response.result_code = ((int)ApiUnitList.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUnitList.Response();
			_response.result_code = ((int)ApiUnitList.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUnitList.Response();
			_response.result_code = ((int)ApiUnitList.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUnitList.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUnitList.Response>( byte_array );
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
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiUnitList.Respace respace;
			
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
			ERROR_VALIDATION = 4019001,
			ERROR_APP_VERSION = 4019002,
			ERROR_RES_VERSION = 4019003,
			ERROR_AUTH = 4019004,
			ERROR_MAINTENANCE = 4019005,
			ERROR_MOVED_ACCOUNT = 4019006,
			ERROR_TIMEOUT = 4018999,
			ERROR_NETWORK = 4019998,
			ERROR_UNKNOWN = 4019999
		}

	}

}
