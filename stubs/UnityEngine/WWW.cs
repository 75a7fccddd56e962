// Stand-in for the Unity 4.6 engine: WWW, a real HTTP request run on a worker thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
	// GET, or POST when post data is given; a "Host" header names the host the request is for while
	// the URL gives the address it goes to. error is null on success, else the status or the failure.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false });

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_IsDone;
		string m_Error;
		byte[] m_Bytes = new byte[0];

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			var copy = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			System.Threading.Tasks.Task.Run(() => Run(url, postData, copy));
		}

		void Run(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, address))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					foreach (var h in headers)
					{
						if (string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase)) request.Headers.Host = h.Value;
						else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage response = s_Client.SendAsync(request, m_Cancel.Token).GetAwaiter().GetResult())
					{
						m_Bytes = response.Content.ReadAsByteArrayAsync(m_Cancel.Token).GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				m_Error = inner.Message;
			}
			finally
			{
				m_IsDone = true;
			}
		}

		public bool isDone { get { return m_IsDone; } }

		public string error { get { return m_IsDone ? m_Error : null; } }

		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

		public string text { get { return TextAsset.Decode(bytes); } }

		public void Dispose()
		{
			if (!m_IsDone) m_Cancel.Cancel();
		}
	}
}
