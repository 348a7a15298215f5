/*
 * Loads translation tables from text assets under Resources and answers lookups by key. For one
 * language, find picks the configured files in order of preference. init keeps one list for the
 * system language and one for English. Lookups fall back from the first list to English and then
 * to the key itself. Texts registered through Affect, and listeners of OnLanguageChanged, are
 * refreshed by LanguageChanged. The single instance is found through translate, and lookups call
 * init on first use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class TextManager : MonoBehaviour {
	static Dictionary<Text , Func<string>> dynamicTexts;
    public bool NixMode;
    [Serializable]
    public class ConfigTranslationFile {
        public string path;
        public SystemLanguage language;
        public bool filtred;
        public string extentionAndroid;
        public string extentionIOS;
        public bool default_;
        public bool isBase;
    }
	[NonSerialized]
	TextParser[] parser;
	[NonSerialized]
	TextParser[] defaultParser;
	[NonSerialized]
	bool initialized = false;

	public SystemLanguage testSystemLanguage;
	public string testCountryCode;
	public List<ConfigTranslationFile> files;

	static TextManager instance;

	public static event Action OnLanguageChanged = delegate {};
	public static void LanguageChanged() {
		translate.parser = translate.find(translate.systemLanguage);
		if(dynamicTexts == null) {
			dynamicTexts = new Dictionary<Text, Func<string>>();
		}
		OnLanguageChanged();
		// Unity's == reports destroyed Text components as null. They are removed first so the loop
		// below only writes to live labels.
		foreach(var dead in dynamicTexts.Keys.Where(k => k == null).ToList()) dynamicTexts.Remove(dead);
		foreach(var kp in dynamicTexts) {
			kp.Key.text = kp.Value();
		}
	}

	/// <summary>
	/// Sets the text now and stores the function so LanguageChanged can recompute it. Registering
	/// the same Text again replaces its function.
	/// </summary>
	public static void Affect(Text t, Func<string> str) {
		t.text = str();
		if(dynamicTexts == null) {
			dynamicTexts = new Dictionary<Text, Func<string>>();
		}
		if(dynamicTexts.ContainsKey(t)) {
			dynamicTexts[t] = str;
		} else {
			dynamicTexts.Add(t , str);
		}
	}

	public SystemLanguage systemLanguage { get { return Application.systemLanguage; } }
    public string countryCode
    {
        get { return PluginScript.Instance.getCountryCode(); }
    }
	public TextParser[] find(SystemLanguage l, bool chineseswitch = true) {
		string country = countryCode;
		// First choice: filtered files whose extension equals the device country code; the Windows
		// editor also matches on the Android extension.
		TextParser[] p = Utils.map(files.FindAll(x => x.language == l && x.filtred && (
            (Application.platform == RuntimePlatform.Android && x.extentionAndroid == country) ||
            (Application.platform == RuntimePlatform.WindowsEditor && x.extentionAndroid == country) ||
            (Application.platform == RuntimePlatform.IPhonePlayer && x.extentionIOS == country))), x => load(x.path,x.isBase)).ToArray();
		if(p.Length == 0) { 
            // Second choice is the unfiltered files of the language, and the third is filtered
            // files marked default_.
            TextParser[] p2 = Utils.map(files.FindAll(x => x.language == l && !x.filtred), x => load(x.path, x.isBase)).ToArray();
            if (p2.Length == 0)
            {
                TextParser[] p3 = Utils.map(files.FindAll(x => x.language == l && x.filtred && x.default_), x => load(x.path,x.isBase)).ToArray();
                {
                    // Simplified or Traditional Chinese with no file retries generic Chinese, and
                    // generic Chinese tries Traditional, then Simplified. Passing chineseswitch
                    // false stops any further switching.
                    if (p3.Length == 0 && chineseswitch && (l == SystemLanguage.ChineseSimplified || l == SystemLanguage.ChineseTraditional) && p.Length == 0)
                    {
                        return find(SystemLanguage.Chinese, false);
                    }
                    else if (p3.Length == 0 && chineseswitch && l == SystemLanguage.Chinese)
                    {
                        TextParser[] a = find(SystemLanguage.ChineseTraditional, false);
                        if (a.Length == 0)
                        {
                            return find(SystemLanguage.ChineseSimplified, false);
                        }
                        return find(SystemLanguage.ChineseTraditional, false);
                    }
                    return p3;
                }
            }
            return p2;
		}
		return p;
	}

	public void init() {
		defaultParser = find(SystemLanguage.English);
		parser = find(systemLanguage);
		initialized = true;
	}


    public static string removeExtention(string s)
    {
        // "lang/fr.txt" gives "lang/fr", the form Resources.Load expects. A path without a dot
        // makes LastIndexOf return -1, and Substring then throws.
        return s.Substring(0, s.LastIndexOf("."));
    }

    public static string loadString(string path)
    {
       return ((TextAsset) Resources.Load(removeExtention(path), typeof(TextAsset))).text;
    }

	public static TextParser load(string path, bool isBase)
	{
        string s = loadString(path);
        if (s == null) return null;
		return new TextParser( s , isBase);
	}

	public static TextManager translate {
		get {
			if (instance == null) {
				instance = FindObjectOfType<TextManager>();
			}
			return instance;
		}
	}

 
	void Awake() {
		if(this == translate) {
			if(!transform.parent) { 
			DontDestroyOnLoad(this);
			}
		} else {
			// Unlike SoundEventManager, only this component is destroyed, not its GameObject.
			Destroy(this);
		}
	}


	public string this [string index] {
		get {
			if(! initialized) {
				init();
			}
			foreach(TextParser p in parser) { 
				if(p != null && p.contains(index)) {
					return p[index];
				}
			}
            // Nothing matched in the current language, so English is tried; english returns the
            // key itself when that fails too.
            return english(index);
		}
	}

    public bool isDefaultLanguage {
        get {
            if (!initialized)
            {
                init();
            }
            // True when find resolved no file for the system language, so every lookup goes to
            // English.
            return parser.Length == 0;
        }
    }

    public string english(string index) {
        if (index == null) return null;
        if(!initialized) {
            init();
        }
        foreach (TextParser p in defaultParser)
        {
            if (p.contains(index))
            {
                return p[index];
            }
        }
        return index;
    }
	
	public bool hasKey(string index) {
		if(index == null) return false;
		if(! initialized) {
			init();
		}
		foreach(TextParser p in parser) { 
			if(p != null && p.contains(index)) {
				return true;
			}
		}
		foreach(TextParser p in defaultParser) { 
			if(p != null && p.contains(index)) {
				return true;
			}
		}
		return false;
	}

	public List<string> allkeys() {
		if(! initialized) {
			init();
		}
		List<string> l = new List<string>();
		foreach(TextParser p in parser) {
			if(p == null) { continue; }
			// Keys are listed current language first, followed by English keys not already
			// present.
			foreach(string s in p) {
				if(!l.Contains(s)) {
					l.Add(s);
				}
			}
		}
		foreach(TextParser p in defaultParser) {
			if(p == null) { continue; }
			foreach(string s in p) {
				if(!l.Contains(s)) {
					l.Add(s);
				}
			}
		}
		return l;
	}
}
