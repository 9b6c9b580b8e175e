// Stand-in for the Unity engine (not rebuilt): web requests for textures. Requests are real and
// finish inside SendWebRequest: http(s) through HttpClient, file:// or a plain path from disk.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public abstract class DownloadHandler
	{
		internal abstract bool Receive(byte[] pData);
	}

	public class DownloadHandlerTexture : DownloadHandler
	{
		public Texture2D texture { get; private set; }

		internal override bool Receive(byte[] pData)
		{
			texture = new Texture2D(2, 2);
			return texture.LoadImage(pData);
		}
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		private static readonly HttpClient sClient = new HttpClient();

		public string url { get; set; }
		public Result result { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public float downloadProgress { get; private set; }
		public DownloadHandler downloadHandler { get; set; }

		/// <summary>
		/// A status of 400 or more is a ProtocolError, no connection or no file a ConnectionError,
		/// bytes the handler can't decode a DataProcessingError.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			try
			{
				byte[] lData;
				if (url.StartsWith("http://") || url.StartsWith("https://"))
				{
					using (HttpResponseMessage lResponse = sClient.Send(new HttpRequestMessage(HttpMethod.Get, url)))
					{
						responseCode = (long)lResponse.StatusCode;
						lData = lResponse.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (responseCode >= 400)
						{
							Fail(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + lResponse.ReasonPhrase);
						}
					}
				}
				else
				{
					lData = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
				}
				downloadProgress = 1;
				if (result == Result.InProgress)
				{
					if (downloadHandler.Receive(lData))
					{
						result = Result.Success;
					}
					else
					{
						Fail(Result.DataProcessingError, "Failed to decode the downloaded data");
					}
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is IOException)
			{
				Fail(Result.ConnectionError, "Cannot connect to destination host");
			}
			return new UnityWebRequestAsyncOperation();
		}

		/// <summary>
		/// Lets go of the download handler; a texture taken from it stays.
		/// </summary>
		public void Dispose()
		{
			downloadHandler = null;
		}

		private void Fail(Result pResult, string pError)
		{
			result = pResult;
			error = pError;
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string pUri, bool pNonReadable)
		{
			return new UnityWebRequest { url = pUri, downloadHandler = new DownloadHandlerTexture() };
		}
	}
}
