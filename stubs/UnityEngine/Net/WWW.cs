// Stand-in of the engine's WWW (UnityEngine, old 3.x/4.x API), written from its callers in src/.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// An HTTP GET started at construction on a background task, or a file:// read done at once; a coroutine that
	// yields it resumes once isDone is true.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();

		readonly string address;
		byte[] body = new byte[0];
		string failure;
		volatile bool done;

		public WWW(string url)
		{
			address = url;
			// A file on this machine (or an address naming none) is done by the next frame, however
			// busy the machine is.
			if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && !uri.IsFile) Task.Run(Get);
			else Get().Wait();
		}

		async Task Get()
		{
			try
			{
				// The engine reads file:// addresses from disk.
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					body = await System.IO.File.ReadAllBytesAsync(uri.LocalPath);
					done = true;
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(address))
				{
					body = await response.Content.ReadAsByteArrayAsync();
					int status = (int)response.StatusCode;
					if (status >= 400) failure = status + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public string url { get { return address; } }
		public bool isDone { get { return done; } }
		// Null while downloading and on success.
		public string error { get { return done ? failure : null; } }
		// Empty until done; the body as received (also for an HTTP error status).
		public byte[] bytes { get { return done ? body : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public string data { get { return text; } }
	}
}
