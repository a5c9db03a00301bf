/*
 * Static helpers for web builds: SHA-256 signatures keyed with hashKey, query-string lookup and
 * the page's base address.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;

public class Support
{
	// Use to authenticate requests
	public static string hashKey = "YOUR_HASH_KEY";
	
	// Message signatures
	static SHA256 crypter = new SHA256Managed();
	public static string GetHash( string data )
	{
		var builder = new StringBuilder();
		builder.Append( data );
		builder.Append( hashKey );
		// The output is 64 lowercase hex characters, two per hash byte.
		var buffer = crypter.ComputeHash(Encoding.Default.GetBytes(builder.ToString()));
		
		builder.Length = 0;
		for( int i = 0; i < buffer.Length; i++)
			builder.Append(buffer[i].ToString("x2"));

		return builder.ToString();
	}
	
	// Web application / pages related functions
	public static string GetParameter( string s )
	{
		return GetParameter(s, "");
	}
	public static string GetParameter( string s, string defaultValue)
	{
		string[] address = Application.absoluteURL.Split('?');
		if( address.Length < 2 )
			return defaultValue;
		
		string query = address[1];
		string[] p = query.Split('&');
		foreach( string attribute in p )
		{
			string[] pair = attribute.Split('=');
			// Only exact key=value pairs match, and the key is trimmed but the value is not, so
			// page.html?language=french returns french.
			if( pair.Length == 2 && pair[0].Trim() == s )
				return pair[1];
		}
		
		return defaultValue;
	}

	static string webRoot = "";
	public static string absoluteAddress{
		get{
			if( webRoot == null || webRoot == "" )
			{
				// remove the filename, leave the trailing slash
				var lastSlash = Application.absoluteURL.LastIndexOf('/');
				// a/b/index.html gives a/b/; with no slash the result is empty and is recomputed
				// on each access.
				webRoot = Application.absoluteURL.Substring(0, lastSlash + 1);
			}
			return webRoot;
		}
	}
}
