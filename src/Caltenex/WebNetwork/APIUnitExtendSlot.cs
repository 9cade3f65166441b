using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUnitExtendSlot : ApiCore
	{
		private const int API_Code = 4050000;
		public ApiUnitExtendSlot.Request request;
		public ApiUnitExtendSlot.Response _response;
		public ApiUnitExtendSlot ()
		{
			api_url = GlobalData.url + "/api/unit/extend_slot";
			
			
			
request = new ApiUnitExtendSlot.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		public ApiUnitExtendSlot(ulong unit_id) : this ()
		{
request.unit_id = unit_id;
		}
		
		public ApiUnitExtendSlot SetRequest(ulong unit_id)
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
			_response = new ApiUnitExtendSlot.Response();
			_response.result_code = ((int)ApiUnitExtendSlot.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUnitExtendSlot.Response();
			_response.result_code = ((int)ApiUnitExtendSlot.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUnitExtendSlot.Response();
			_response.result_code = ((int)ApiUnitExtendSlot.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUnitExtendSlot.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUnitExtendSlot.Response>( byte_array );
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
							
	if ( unit_id == 0 )
	{
		throw new ArgumentNullException ( "unit_id" );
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
			public ApiUnitExtendSlot.Respace respace;
			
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
			ERROR_VALIDATION = 4059001,
			ERROR_APP_VERSION = 4059002,
			ERROR_RES_VERSION = 4059003,
			ERROR_AUTH = 4059004,
			ERROR_MAINTENANCE = 4059005,
			ERROR_MOVED_ACCOUNT = 4059006,
			ERROR_TIMEOUT = 4058999,
			ERROR_NETWORK = 4059998,
			ERROR_UNKNOWN = 4059999,
			ERROR_UNIT_NOT_FOUND = 4050001,
			ERROR_ITEM_SHORTAGE = 4050002,
			ERROR_EXTEND_SLOT = 4050003,
			ERROR_UNIT_LIST_NOT_FOUND = 4050004
		}

	}

}
