/*
 * Parses gettext-style text. A line starting with msgid gives the key and one starting with msgstr
 * gives the value. The pair is stored when the next line that is neither arrives, such as a blank
 * line. Duplicate keys are logged and the first value is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TextParser {
	Dictionary<string,string> textTable;
	public bool isStringBase;
	public string unquote(string s) {
		// Trim also removes the \r left by splitting CRLF text on \n. The first and last
		// characters, the quotes, are then dropped, so ` "Hi"` gives Hi.
		s = s.Trim();
		return s.Substring(1,s.Length-2);
	}
	
	public TextParser(string content, bool isStringBase)
	{
		this.isStringBase = isStringBase;
		textTable = new Dictionary<string, string>();
		string[] lines = content.Split("\n".ToCharArray());
		string key = null;
		string value = null;
		foreach(string line in lines) {
			if(line.StartsWith("msgid")) {
				if(key != null) {
					Debug.Log ("ERREUR : "+line);
				}
				key = unquote(line.Substring("msgid".Length, line.Length-"msgid".Length));
			} else if(line.StartsWith("msgstr")) {
				if(value != null) {
					Debug.Log ("ERREUR : "+line);
				}
				value = unquote(line.Substring("msgstr".Length, line.Length-"msgstr".Length));
			} else { 
				if( key != null && value != null ) { 
					if(textTable.ContainsKey(key)) {
						Debug.LogError("Translation error : key dupplication : "+key+" value : "+value);
					} else {
						textTable.Add(key , value);
					}
					value = null;
					key = null;
    			}
			}
		}
	}

	public Dictionary<string, string> table { get { return textTable; }}


	/// <summary>
	/// Keys are stored with newlines written as backslash-n, so a key holding a real newline is
	/// converted before lookup; getResult does the reverse on values.
	/// </summary>
	public string getKey(string key) {
		return key.Replace("\n", "\\n");
	}
	public string getResult(string v) {
		if(v == null) return string.Empty;
		return v.Replace("\\n", "\n");
	}


	public string this[string index] {
		get {
			string key = getKey(index);
			if(textTable.ContainsKey(key)) {
				return getResult(textTable[key]);
			} else {
				return string.Empty;
			}
		} 
		set {
			textTable[getKey(index)] = getResult( value );
		}
	}

	public bool contains(string key) {
		if(key == null) return false;
		key = key.Replace("\n", "\\n");
		if(key != null && textTable != null && textTable.ContainsKey(key)) {
			return true;
		}
		return false;

	}

	public int Length {
		get { 
			return textTable == null ? 0 : textTable.Count;
		}
	}

	/// <summary>
	/// Lets foreach walk the keys, as TextManager.allkeys does.
	/// </summary>
	public System.Collections.Generic.IEnumerator<string> GetEnumerator () 
	{
		return textTable == null ?  null : ((System.Collections.Generic.IEnumerable<string>)textTable.Keys).GetEnumerator();
	}

}
