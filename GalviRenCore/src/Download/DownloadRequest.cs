/*
 * Carries one download from caller to context and back. URL, scene Guid and completion callback
 * are set at construction. Tag, Message and SceneTag can be seen by the caller. Context, Status,
 * Error and Result are internal and set by processors and contexts. Error starts as Unknown until
 * a context records Succeeded or Error.
 */
using System;

namespace GalviRen.Core.Download
{
	public class DownloadRequest
	{
		private string mResourceUrl;
		private object mResourceTag;
		private DownloadError mDownloadError = DownloadError.Unknown;
		private string mMessage;
		private string mSceneTag;
		private Action<DownloadRequest> mCompleteAction;

		private IDownloadContext mDownloadContext;
		private DownloadStatus mDownloadState;
		private IDownloadData mData;

		private Guid mSceneGuid;

		public DownloadRequest(string url, Action<DownloadRequest> complete, Guid sceneGuid)
		{
			mResourceUrl = url;
			mCompleteAction = complete;
			mSceneGuid = sceneGuid;
		}

		public string Url
		{
			get { return mResourceUrl; }
			private set { mResourceUrl = value; }
		}

		public Guid Guid
		{
			get { return mSceneGuid; }
		}

		public object Tag
		{
			get { return mResourceTag; }
			set { mResourceTag = value; }
		}

		public string Message
		{
			get { return mMessage; }
			set { mMessage = value; }
		}

		public string SceneTag
		{
			get { return mSceneTag; }
			set { mSceneTag = value; }
		}

		public Action<DownloadRequest> Completed
		{
			get { return mCompleteAction; }
			set 
			{
				// The contexts call Completed without a null check, so the setter refuses null.
				if( value == null )
					throw new Exception("This can not be set to null");
				mCompleteAction = value; 
			}
		}

		#region Internal

		internal IDownloadContext Context
		{
			get { return mDownloadContext; }
			set { mDownloadContext = value; }
		}

		internal DownloadStatus Status
		{
			get { return mDownloadState; }
			set { mDownloadState = value; }
		}

		internal DownloadError Error
		{
			get { return mDownloadError; }
			set { mDownloadError = value; }
		}

		/// <summary>
		/// The file context leaves this unset on failure, so check Error before reading it.
		/// </summary>
		internal IDownloadData Result
		{
			get { return mData; }
			set { mData = value; }	
		}

		#endregion
	}
}
