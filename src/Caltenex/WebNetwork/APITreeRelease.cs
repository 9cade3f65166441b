using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_ANDROID
#endif

namespace Caltenex.WebNetwork
{
    public class ApiTreeRelease : ApiCore
	{
		private const int API_Code = 10020000;
		public ApiTreeRelease.Request request;
		public ApiTreeRelease.Response _response;
		public ApiTreeRelease ()
		{
			api_url = GlobalData.url + "/api/tree/release";
			
			
			
request = new ApiTreeRelease.Request();
request.app_version = brivovio.TBversion.GetAppVersion();
			
request.res_version = GlobalData.res_version;
			
request.uuid = brivovio.TBsingleton<UserInfoManger>.Instance.GetUUID();

			Initialize ( request );
		}
		
		
		public ApiTreeRelease(int tree_id, int square_id) : this ()
		{
request.tree_id = tree_id;
			
request.square_id = square_id;
		}
		
		public ApiTreeRelease SetRequest(int tree_id, int square_id)
		{
request.tree_id = tree_id;
			
request.square_id = square_id;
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
			_response = new ApiTreeRelease.Response();
			_response.result_code = ((int)ApiTreeRelease.RESULT_CODE.ERROR_UNKNOWN).ToString();
			_response.control_code = 0;
			_response.message_id = 4716;
		}
		
		protected override void SetTimeOutError()
		{
			_response = new ApiTreeRelease.Response();
			_response.result_code = ((int)ApiTreeRelease.RESULT_CODE.ERROR_TIMEOUT).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		protected override void SetNetworkError()
		{
			_response = new ApiTreeRelease.Response();
			_response.result_code = ((int)ApiTreeRelease.RESULT_CODE.ERROR_NETWORK).ToString();
			_response.control_code = 0;
			_response.message_id = 7618;
		}

		public RESULT_CODE Result
		{
			get
			{
				return (ApiTreeRelease.RESULT_CODE)ResultCodeString( _response.result_code );
			}
		}
		
		protected override void SetResponse( byte[] byte_array )
		{
			_response = Deserialize<ApiTreeRelease.Response>( byte_array );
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
public int tree_id;
public int square_id;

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
						
	dic.Add ( "tree_id", tree_id );
						
	dic.Add ( "square_id", square_id );
	 
	return dic;
}
		}

		[Serializable]
		public class Response : ApiCore.ResponseCore
		{
			public ApiTreeRelease.Respace respace;
			public ApiTreeRelease.Update update;
			
			public Response()
			{
			}

		}

		[Serializable]
		public class Respace
		{
			public NwoUserData user_info;
			public List<NwoTreeData> tree_list;
			public List<NwoItemData> item_list;
			public List<NwoStoryData> story_list;
			public NwoCardInfo card_info;
			
			public Respace()
			{
			}

		}

		[Serializable]
		public class Update
		{
			public NwoRewardItemData reward_info;
			public uint unread_story;
			
			public Update()
			{
			}

		}

		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_VALIDATION = 10029001,
			ERROR_APP_VERSION = 10029002,
			ERROR_RES_VERSION = 10029003,
			ERROR_AUTH = 10029004,
			ERROR_MAINTENANCE = 10029005,
			ERROR_MOVED_ACCOUNT = 10029006,
			ERROR_TIMEOUT = 10028999,
			ERROR_NETWORK = 10029998,
			ERROR_UNKNOWN = 10029999,
			ERROR_SQUARE_RELEASE = 10020001,
			ERROR_TREE_LIST_NOT_FOUND = 10020002,
			ERROR_USER_NOT_FOUND = 10020003,
		}

	}

}
