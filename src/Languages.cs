/*
 * Looks up Translators by subject and the current language, caching each under the key
 * subject_language. A missing one is registered at once as a Translator built from mirrorFile,
 * then filled by a download from the page's folder. WaitForTranslator yields until no download is
 * in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Languages : MonoBehaviour
{
	public const string mirrorFile = "{\"language\":\"mirror\",\"subject\":\"mirror\",\"dictionary\":{}}";
	
	public static string language = "";
	
	public static string directory = "lang/";
	public static string fileExtension = ".json.txt";
	
	// Editor-only
	public List<TextAsset> dictionaries;
	public bool persistent = true;
	
	void Awake()
	{
		if( persistent && transform.root == transform ) DontDestroyOnLoad(gameObject);
				
		// language is static, so only the first Awake reads the URL parameter, falling back to
		// english.
		if( string.IsNullOrEmpty(language) )
			language = Support.GetParameter("language", "english");
		
		if( Application.isEditor )
		{
			foreach( var a in dictionaries )
			{
				var t = new Translator(a);
				var key = t.subject + "_" + t.language;
				// When two editor assets share a subject and language, the first one listed is
				// kept.
				if( !translators.ContainsKey(key) )
					translators.Add(key, t);
			}
		}
	}
	
	public static Coroutine WaitForTranslator()
	{
		return Coroutines.Run( WaitForTranslatorImpl() );
	}

	static IEnumerator WaitForTranslatorImpl()
	{
		// runCount is shared by all downloads, so this waits for every pending one, not just a
		// single translator.
		while( runCount > 0 )
			yield return null;
	}
	
	static int runCount = 0;
	static IEnumerator Download(Translator t, string address)
	{
		var www = new WWW(address);
		runCount++;
		yield return www;
		runCount--;
		
		if( !string.IsNullOrEmpty(www.error) ){
			Debug.LogError("Error downloading translator from: " + address + "\n" + www.error);
			yield break;
		}
		
		t.LoadDictionary(www.data, address);
	}
	
	static Dictionary<string, Translator> translators = new Dictionary<string, Translator>();
	
	static Translator AttemptDownload(string subject, string language, string key)
	{
		var address = new StringBuilder(Support.absoluteAddress);
		address.Append(directory);
		address.Append(language);
		address.Append("/");
		address.Append(subject);
		address.Append(fileExtension);
		var target = address.ToString();
		
		var mirror = new Translator(mirrorFile, target);
		// Registering before the download starts means repeat requests for the same key reuse this
		// object instead of downloading again.
		translators.Add(key, mirror);
		
		Coroutines.Run( Download( mirror, target ) );
		return mirror;
	}
	
	static Translator _mirror = null;
	static Translator mirror{
		get{
			if( _mirror == null ){
				_mirror = new Translator( mirrorFile, "mirror" );
			}
			
			return _mirror;
		}
	}
	
	public static Translator GetTranslator(string subject)
	{
		// Subject "menu" with language "english" gives key "menu_english" and a download path
		// ending in lang/english/menu.json.txt.
		var builder = new StringBuilder(subject);
		builder.Append("_");
		builder.Append(language);
		var key = builder.ToString();
		
		if( translators.ContainsKey(key) == false )
			AttemptDownload(subject, language, key);
		
		if( translators.ContainsKey(key) )
			return translators[key];
		else{
			Debug.LogWarning("Cannot find: " + subject + " (" + language + ") - Mirror language loaded, instead!");
			return mirror;
		}
	}
}
