using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using GameCenter.CookieSystem;

/// <summary>
/// class that handes the submission process to the WB scoreboard
/// </summary>
public class WBScoring : MonoBehaviour 
{
	#region Fields
	// reporting capabilities
	public bool debug = false;
	bool showDebug = false;

	/// <summary>
	/// defines the domain target
	/// </summary>
	public string site = "__";
	
	/// <summary>
	/// the game identifier to be sent with the score
	/// </summary>
	public string gameID = "__";
	
	bool submitOk = false;
	bool submitDone = false;
	
	// strings
	private const string login = "/games/score/get-key?game=";
	private const string dump = "/games/score/dump?game=";
	private const string submit = "/games/score/save?game=";
	private string username = "";
	private string key = "";
	private const string hashkey = "YOUR_HASH_KEY";
	
	string result = "no response yet";
	
	MD5 md5;
	
	static WBScoring _inst;
	
	#endregion
	#region Properties
	/// <summary>
	/// string result of the last submission attempt
	/// </summary>
	public string debugReport { get { return result; } }

	/// <summary>
	/// whether the submission was stated to be sucessful, by the submisson query
	/// </summary>
	public bool submitSucceeded { get { return submitOk; } }
	
	/// <summary>
	/// indicates whether the communication with the server has completed and should also indicate the submission".
	/// </summary>
	public bool submitCompleted { get { return submitDone; } }
	
	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	public static WBScoring instance    
	{
        get   
		{   
			if (_inst == null)   
			{
               // Reuses an instance already in the scene. Only a newly created one is kept across
               // scene loads.
               _inst = (WBScoring)FindObjectOfType(typeof (WBScoring));  
			   if (_inst == null) 
			   {  
				   GameObject go = new GameObject("WBScoring");  
				   _inst = go.AddComponent(typeof(WBScoring)) as WBScoring;  
				   DontDestroyOnLoad(go);  
			   }  
			}   
            return _inst; 
        }
	}
	#endregion
	#region Unity events
	void Start()
	{
		Cookies.instance.Initialize();
		// Crypt depends on this, so a score must not be submitted before Start has run.
		md5 = MD5.Create();
	}
	#endregion
	#region Public Methods

	/// <summary>
	/// Submits the score to the server defined by the site parameter (see class description). runs as a coroutine, but return handle should not be required.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="score">Score.</param>
	public Coroutine SubmitScore(int score)
	{
		return SubmitScore(score,0);
	}

	/// <summary>
	/// Submits the score with the specified level.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="score">Score.</param>
	/// <param name="level">Level.</param>
	public Coroutine SubmitScore(int score, int level)
	{
		return SubmitScore(score,level,0);
	}
	
	/// <summary>
	/// Submits the score with the specified level and opt1 score.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="score">Score.</param>
	/// <param name="level">Level.</param>
	/// <param name="opt1">Opt1.</param> 
	public Coroutine SubmitScore(int score, int level, int opt1)
	{
		return SubmitScore(score,level,opt1,0);
	}
	
	/// <summary>
	/// Submits the score with the specified level and both opts 1 and 2.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="score">Score.</param>
	/// <param name="level">Level.</param>
	/// <param name="opt1">Opt1.</param>
	/// <param name="opt2">Opt2.</param>
	public Coroutine SubmitScore(int score, int level, int opt1, int opt2)
	{
		return StartCoroutine(Submit(score.ToString(), level.ToString(), opt1.ToString(), opt2.ToString()));	
	}
	
	/// <summary>
	/// Gets all the scores for the current game in order.
	/// </summary>
	/// <returns>The dump.</returns>
	public Coroutine GetDump()
	{
		return StartCoroutine(Dump());
	}
	#endregion
	#region Generators
	IEnumerator Dump()
	{
		WWW dumpResponse = new WWW(site+dump+gameID);
		yield return dumpResponse;
		// Replaces result rather than appending to it.
		result = dumpResponse.data;
	}
	
	IEnumerator ObtainKey()
	{
		bool loginOk = false;
		
		WWW loginResponse = new WWW(site+login+gameID);
		yield return loginResponse;
		
		Hashtable table=null;
		if(loginResponse.error!=null)
		{
			result = "error\n" + loginResponse.error + "\n" + site+login+gameID + "\n";
		}
		else
		{
			table = ParseServerResponse(loginResponse.data);
			result = loginResponse.data + "\n";
			// A reply without a "result" field counts as failure.
			if(table.Contains("result")) loginOk = (string)table["result"]=="success";
		}
		
		if(loginOk)
		{
			key = (string)table["key"];
			result += "success\n" + key + "\n";
		}
		else
		{
			key = "no key found";
			result += "failure\n";
		}
	}

	IEnumerator Submit(string score, string level, string opt1, string opt2)
	{
		// The flags are reset for this attempt. Overlapping submissions share these flags and
		// result.
		submitOk = false;
		submitDone = false;
		// The key must come first because the hash includes it. If fetching it fails, key becomes
		// "no key found" and the submission still goes ahead.
		yield return StartCoroutine("ObtainKey");
		
		while (!Cookies.instance.loaded) yield return null;
			
		username = Cookies.instance.GetCookie("username");
		
		WWW submitEvent = new WWW(site+submit+gameID+"&score="+score+"&level="+level+"&opt1="+opt1+"&opt2="+opt2+"&k="+key+"&h="+CryptWB(score, level, opt1, opt2));
		result += submitEvent.url + "\n\n";
		yield return submitEvent; 
		
		// Set after either an error or a reply. submitOk becomes true only when the reply says
		// result=success.
		submitDone = true;
		
		if(submitEvent.error!=null)
		{
			result += "error\n" + submitEvent.error + "\n" + site+login+gameID+"\n";
		}
		else
		{
			result = result + submitEvent.data + "\n";
			
			Hashtable table = ParseServerResponse(submitEvent.data);
			if(table.Contains("result")) submitOk = (string)table["result"]=="success";
		}
	}
	#endregion
	#region Utils
	/// <summary>
	/// Returns a ready-for-submission hash. Used in submission
	/// </summary>
	/// <returns>The WB score.</returns>
	/// <param name="score">Score.</param>
	/// <param name="level">Level.</param>
	/// <param name="opt1">Opt1.</param>
	/// <param name="opt2">Opt2.</param>
	string CryptWB( string score, string level, string opt1, string opt2 )
	{
		// Field order and lowercasing must match the server. Only the fields are lowercased;
		// hashkey keeps its case. Example: "AbC","7","Bob","200","0","0","0" gives "abc7bob200000"
		// + hashkey.
		string combined = key+gameID+username+score+level+opt1+opt2;
		combined = combined.ToLower()+hashkey;
		
		return Crypt(combined);
	}
	
	string Crypt(string data)
	{
		// Bytes come from Encoding.Default, so non-ASCII text must be encoded the same way on the
		// server. The output is 32 lowercase hex characters.
		byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(data));
		StringBuilder strBuilder = new StringBuilder();
		for(int i=0; i < hash.Length; i++) 
		{
			strBuilder.Append(hash[i].ToString("x2"));
		}
		return strBuilder.ToString();
	}


	/// <summary>
	/// Example: "result=success&amp;key=abc" gives {result:success, key:abc}. A pair that does not
	/// split into exactly two parts on '=' is dropped. Names are trimmed, values are not, and a
	/// later duplicate overwrites an earlier one.
	/// </summary>
	Hashtable ParseServerResponse(string response) 
	{
		Hashtable reply = new Hashtable();
		
		string[] nameValuePairs = response.Split('&');
		foreach(string nameValuePair in nameValuePairs) 
		{
			string[] parts = nameValuePair.Split('=');
			if(parts.Length == 2) 
			{
				reply[parts[0].Trim()] = parts[1];
			}
		}
		return reply;
	}
	
	void Update()
	{
		// Debug keys: Return toggles the overlay, K submits a score of 200, L fetches the dump.
		if ( debug && Input.GetKeyDown(KeyCode.Return) ) showDebug = !showDebug;
		if ( debug && Input.GetKeyDown(KeyCode.K) ) { SubmitScore(200); } 
		if ( debug && Input.GetKeyDown(KeyCode.L) ) { GetDump(); } 
	}
	
	void OnGUI()
	{
		if ( debug && showDebug ) 
		{ 
			Rect outrc = new Rect(200,0,400,600); 
			GUI.TextArea(outrc,result);
		}
		
		if ( debug && showDebug && Cookies.instance.loaded )
		{
			Rect l1 = new Rect(0,0,200,20); 
			GUI.Label(l1,"cookies: "+Cookies.instance.cookies.Count);
			int y = 20;
			foreach ( DictionaryEntry entry in Cookies.instance.cookies ) 
			{
				Rect lo = new Rect(0,y,200,20); 
				GUI.Label(lo,entry.Key+"="+entry.Value);
				y += 20;
			}	
		}
	}
	#endregion
}
