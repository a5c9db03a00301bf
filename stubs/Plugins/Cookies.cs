// Stand-in of the web portal's cookie reader GameCenter.CookieSystem.Cookies (an outside add-on, not the project's own code), written from its callers in src/.
using System.Collections;

namespace GameCenter.CookieSystem
{
	// The host sets cookieString as the browser page would give it ("name=value; name2=value2");
	// Initialize reads it into cookies and sets loaded.
	public class Cookies
	{
		public static string cookieString = "";
		public static readonly Cookies instance = new Cookies();

		public bool loaded;
		public Hashtable cookies = new Hashtable();

		public void Initialize()
		{
			cookies = new Hashtable();
			foreach (string pair in (cookieString ?? "").Split(';'))
			{
				int eq = pair.IndexOf('=');
				string name = (eq < 0 ? pair : pair.Substring(0, eq)).Trim();
				if (name.Length > 0) cookies[name] = eq < 0 ? "" : pair.Substring(eq + 1).Trim();
			}
			loaded = true;
		}

		// Null when there is no such cookie.
		public string GetCookie(string name)
		{
			return (string)cookies[name];
		}
	}
}
