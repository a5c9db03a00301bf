/*
 * Parses a JSON object holding language, subject and a dictionary into a string lookup, and
 * translates keys through it, falling back to the key itself when no entry exists. The public
 * constructors load immediately and throw on text that fails the shape check. The replace helpers
 * fill one-based <<n>> tokens in a translation, optionally translating each filler too.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class Translator
{
	protected Dictionary<string, string> dictionary;
	private string _language;
	private string _subject;


	private Translator () {
	}


	public Translator (TextAsset textFile) : this(textFile.text,textFile.name) {
	}


	Translator (string text) : this(text,"<unnamed>") {
	}
	

	public Translator (string text, string name) 
	{
		LoadDictionary(text,name);
	}


	public string language {
		get { return _language; }
	}


	public string subject {
		get { return _subject; }
	}


	protected static Hashtable Parse(string text)
	{
		object o = JSON.JsonDecode(text);
		// A null or failed decode is logged with the error position and snippet, then null is
		// returned.
		if (o == null || !JSON.LastDecodeSuccessful()) {
			Debug.LogError(JSON.GetLastErrorIndex() + ": " + JSON.GetLastErrorSnippet());
		}
		else if (o is Hashtable) {
			Hashtable ht = (Hashtable)o;
			// All three keys must exist and dictionary must be an object; otherwise null.
			if (ht.Contains("language") && ht.Contains("subject") && ht.Contains("dictionary") && ht["dictionary"] is Hashtable) {
				return ht;
			}
		}

		return null;
	}


	Dictionary<string,string> MakeDictionary (Hashtable ht)
	{
		Dictionary<string,string> d = new Dictionary<string, string>();
		foreach (DictionaryEntry e in ht) {
			// Casting throws for any non-string value, such as a number or nested object, aborting
			// the load.
			d.Add((string)e.Key, (string)e.Value);
		}

		return d;
	}

	public void LoadDictionary (string text, string name)
	{
		Hashtable ht = Parse (text);
		if (ht != null) {
			dictionary = MakeDictionary ((Hashtable)ht["dictionary"]);
			_language = (string)ht["language"];
			_subject = (string)ht["subject"];
		} else {
			Debug.Log ("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
			// On invalid text nothing is reassigned, so a reloaded instance keeps its previous
			// entries.
			throw new System.Exception ("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
		}
	}


	public string Translate (string word)
	{
		if (word == null)
			return "";

		if (dictionary == null || !dictionary.ContainsKey (word))
			return word;

		return dictionary [word];
	}


	public string TranslateReplace (string word, params string[] replacements)
	{
		StringBuilder translation = new StringBuilder (Translate (word));
		for (var i=0; i<replacements.Length; i++) {
			StringBuilder token = new StringBuilder ("<<");
			token.Append ((i + 1).ToString ());
			token.Append (">>");
			// Fillers apply in order, so a token inside an earlier filler is substituted too.
			translation.Replace (token.ToString (), replacements [i]);
		}
		return translation.ToString ();
	}


	public string MultiTranslateReplace (string word, params string[] replacements)
	{
		StringBuilder translation = new StringBuilder (Translate (word));
		for (var i=0; i<replacements.Length; i++) {
			StringBuilder token = new StringBuilder ("<<");
			token.Append ((i + 1).ToString ());
			token.Append (">>");
			translation.Replace (token.ToString (), Translate (replacements [i]));
		}
		return translation.ToString ();
	}
}
