using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiUnitChangeDeck : ApiCore
	{
		private const int API_Code = 4040000;
		public ApiUnitChangeDeck.Request request;
		public ApiUnitChangeDeck.Response _response;
		public ApiUnitChangeDeck ()
		{
			api_url = GlobalData.url + "/api/unit/change_deck";
			
			
			
request = new ApiUnitChangeDeck.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		public ApiUnitChangeDeck(ulong unit_id, long costume_id, string card_ids) : this ()
		{
request.unit_id = unit_id;
			
request.costume_id = costume_id;
			
request.card_ids = card_ids;
		}
		
		public ApiUnitChangeDeck SetRequest(ulong unit_id, int costume_id, string card_ids)
		{
request.unit_id = unit_id;
			
request.costume_id = costume_id;
			
request.card_ids = card_ids;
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
			_response = new ApiUnitChangeDeck.Response();
			_response.result_code = ((int)ApiUnitChangeDeck.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiUnitChangeDeck.Response();
			_response.result_code = ((int)ApiUnitChangeDeck.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiUnitChangeDeck.Response();
			_response.result_code = ((int)ApiUnitChangeDeck.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiUnitChangeDeck.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiUnitChangeDeck.Response>( byte_array );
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
public long costume_id;
public string card_ids;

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
						
	dic.Add ( "costume_id", costume_id );
						
	dic.Add ( "card_ids", card_ids );
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiUnitChangeDeck.Respace respace;
			
			public Response()
			{
			}

		}

		[Serializable]
		public class Respace
		{
			public List<NwoUnitData> unit_list;
			public List<NwoCardData> card_list;
			
			public Respace()
			{
			}

		}

		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_VALIDATION = 4049001,
			ERROR_APP_VERSION = 4049002,
			ERROR_RES_VERSION = 4049003,
			ERROR_AUTH = 4049004,
			ERROR_MAINTENANCE = 4049005,
			ERROR_MOVED_ACCOUNT = 4049006,
			ERROR_TIMEOUT = 4048999,
			ERROR_NETWORK = 4049998,
			ERROR_UNKNOWN = 4049999,
			ERROR_UNIT_NOT_EXIST = 4040001,
			ERROR_CAN_NOT_EQUIP_CARD = 4040002,
			ERROR_CHANGE_DECK = 4040003,
			ERROR_UNIT_LIST_NOT_FOUND = 4040004
		}

	}

}
