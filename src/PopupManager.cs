/*
 * Keeps a list of popup Info records that callers rebuild with RequestInfo and AddInfo.
 * RequestDownloadImage then sorts the list by priority and queues a coroutine that fetches each
 * banner image in turn. Info is a struct, so every change is made on a copy and written back into
 * the list. Once the download has been requested, indices passed to the getters refer to the
 * sorted order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Caltenex.WebNetwork;
using brivovio;

public class PopupManager : TBsingleton<PopupManager>
{
    private List<Info> _infos = new List<Info>();

	public Info GetInfo( int index ) {
		return _infos[ index ];
	}
	
	public void AddInfo( Info info ) {
		_infos.Add( info );
	}

	private static System.Comparison<Info>	gp;
	
	/// <summary>
	/// Sorts by ascending priority; the bytes are widened to int, so the difference cannot
	/// overflow.
	/// </summary>
	private static int CompareByPriority( Info info1, Info info2 ) {
		return ( info1._priority - info2._priority );
	}

	public bool IsRequestInfoFinished { get; private set; }
	
	public void RequestInfo() {
		IsRequestInfoFinished	= false;
		_infos.Clear();
	}
	
	public int numOfInfo { get{ return _infos.Count; } }

	public bool IsRequestFinished( int index ) {
		return _infos[index]._requested;
	}
	
	public void SetShowed( int index, bool showed ){
		Info	info	= _infos[index];
		info._showed	= showed;
		_infos[index]	= info;
	}
	
	/// <summary>
	/// Returns the index of the first Info marked shown, or -1 if none is.
	/// </summary>
	public int IsShowIndex(){
		int	idx	= -1;
		for( int i = 0, n = _infos.Count; i < n; ++ i ) {
			if( _infos[i]._showed ) {
				idx	= i;
				break;
			}
		}
		return idx;
	}
	
	public Texture GetTexture( int index ) { return _infos[index]._texture; }

	public void RequestDownloadImage() {
        // List.Sort is not stable, so entries of equal priority may change places.
        _infos.Sort (CompareByPriority);

		TBsingleton<TaskWorker>.Instance.AddTask( RequestCorutine(), false );
    }

    private IEnumerator RequestCorutine () {
		DownloadImage	dlimage = DownloadImage.MakeInstance();
		
        for ( int i = 0; i < _infos.Count; ++i ) {
			Info	info = _infos[i];
			// Types 4 and 5 are marked requested without a download and keep a null texture.
			if ( info._type == 4 ||
				 info._type == 5 ) {
				info._requested	= true;
				_infos[i] = info;
				continue;
			}
			// The image URL is banner_url, a slash, then the entry's _urn.
			System.Text.StringBuilder	strBuild = new System.Text.StringBuilder( GlobalData.banner_url );
			strBuild.Append("/");
			strBuild.Append(info._urn);
			string dlFile = strBuild.ToString();
			
			dlimage.Request( dlFile );
			
			yield return TBUnityUtility.WaitForEndOfFrame;
			
			// Stops waiting on error as well as on finish; after an error the texture stays null,
			// but the entry is still marked requested.
			while ( !dlimage.IsFinished ) {
				if ( dlimage.IsError ) {
					// エラー終了
					break;
				}
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			if ( !dlimage.IsError ) {
				info._texture = dlimage.texture;
			}
			dlimage.Dispose();

			info._requested	= true;
			_infos[i] = info;
		}
		dlimage.Destroy();
		dlimage	= null;
		yield break;
    }
    public struct Info {
		public int		_uid;
		internal byte   _priority;
		public int		_type;
		public string   _urn;
		public ushort   _message;
		public long     _startDate;
		public long     _endDate;
		public Texture	_texture;
		public bool		_requested;
		public bool		_showed;
		
		public Info( int uid, byte priority, int type, string urn, ushort message, long startDate, long endDate ) {
			_uid		= uid;
			_priority	= priority;
			_type		= type;
			_urn		= urn;
			_message	= message;
			_startDate	= startDate;
			_endDate	= endDate;
			_texture	= null;
			_requested	= false;
			_showed		= false;
        }
    }
}
