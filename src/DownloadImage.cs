/*
 * Downloads one image as a Texture in a TaskWorker coroutine: Request resets the flags and starts
 * DownloadImageProc, callers poll IsFinished and IsError, and Destroy cancels any running task and
 * clears the texture. The task key is kept so Cancel can stop the coroutine, and is reset to 0
 * once it ends.
 */
using UnityEngine;
using System.Collections;
using brivovio;

public class DownloadImage
{
	private DownloadImage(){}
	public enum State
	{
		None,
		Request,
		Finished,
		Error,
	}
	
	[SerializeField]
	private uint _taskKey;
	
	public Texture texture{ get; private set; }
	public void Dispose()
	{
		texture = null;
		state = State.None;
	}
	private State state{get;set;}

	public bool IsFinished
	{
		get
		{
			return (State.Finished == state);
		}
	}

	public bool IsError{get;private set;}

	public static DownloadImage MakeInstance()
	{
		DownloadImage instance = new DownloadImage();
		instance.Initialize();
		return instance;
	}
	private void Initialize()
	{
		state = State.None;
		IsError = false;
	}
	public void Destroy()
	{
		Cancel();
		Dispose();
	}

	/// <summary>
	/// Request the download image.
	/// </summary>
	/// <returns>The download image.</returns>
	/// <param name="urlImage">URL image.</param>
	public void Request(string urlImage)
	{
		state = State.Request;
		IsError = false;
		
		_taskKey = TaskWorker.Instance.AddTask(this.DownloadImageProc(urlImage), false);
	}
	
	/// <summary>
	///　画像を取得して保存します
	/// </summary>
	IEnumerator DownloadImageProc(string urlImage)
	{
		bool error = false;
		for(int i = 0 ; i < 3; ++i)
		{
			error = false;
			using(var www = new WWW(urlImage))
			{
				var endTime = Time.realtimeSinceStartup + 30.0f;
				while(www.isDone == false && Time.realtimeSinceStartup < endTime)
				{
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
				
				if(string.IsNullOrEmpty(www.error) == false)
				{
					error = true;
				}
				else if(www.isDone == false)
				{
					error = true;
				}
				else
				{
					state = State.Finished;
				}
				
				if(error)continue;
				
				texture = www.texture;
				break;
			}
		}
		// IsError reflects the last attempt; after three failures state stays Request, so
		// IsFinished remains false.
		IsError = error;
		_taskKey = 0;
		yield break;
	}

	private void Cancel()
	{
		if(_taskKey != 0)
		{
			TaskWorker.Instance.Cancel(_taskKey);
		}
		_taskKey = 0;
	}
}
