using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUnitRelease : ApiCore
	{
		private const int API_Code = 4030000;
		public ApiUnitRelease.Request request;
		public ApiUnitRelease.Response _response;
		public ApiUnitRelease ()
		{
			api_url = GlobalData.url + "/api/unit/release";
			
			
			
request = new ApiUnitRelease.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		
		public ApiUnitRelease SetRequest(int unit_label)
		{
request.unit_label = unit_label;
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
			_response = new ApiUnitRelease.Response();
			_response.result_code = ((int)ApiUnitRelease.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUnitRelease.Response();
			_response.result_code = ((int)ApiUnitRelease.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUnitRelease.Response();
			_response.result_code = ((int)ApiUnitRelease.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUnitRelease.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUnitRelease.Response>( byte_array );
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
public int unit_label;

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
						
	dic.Add ( "unit_label", unit_label );
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiUnitRelease.Respace respace;
			
			public Response()
			{
			}

		}

		[Serializable]
		public class Respace
		{
			public List<NwoUnitData> unit_list;
			public List<NwoItemData> item_list;
			
			public Respace()
			{
			}

		}

		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_VALIDATION = 4039001,
			ERROR_APP_VERSION = 4039002,
			ERROR_RES_VERSION = 4039003,
			ERROR_AUTH = 4039004,
			ERROR_MAINTENANCE = 4039005,
			ERROR_MOVED_ACCOUNT = 4039006,
			ERROR_TIMEOUT = 4038999,
			ERROR_NETWORK = 4039998,
			ERROR_UNKNOWN = 4039999,
			ERROR_EXIST_UNIT = 4030001,
			ERROR_SOUL_SHORTAGE = 4030002,
			ERROR_SOUL_RELEASE = 4030003,
			ERROR_UNIT_LIST_NOT_FOUND = 4030004
		}

	}

}
