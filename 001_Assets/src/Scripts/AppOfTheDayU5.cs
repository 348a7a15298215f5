/*
 * Shows one "app of the day" icon and opens its store link when clicked, through a single
 * component that survives scene loads. Start and OnEnable pass the sentinel "NOAPPOFDAY" to
 * AppOfTheDayReady, which schedules askAppOfDayAgain to request data from the Android plugin. A
 * real parameter string sets the icon url, id and click url, then starts loadAppOfTheDayIcon. The
 * icon is cached on disk under a hash of its url, kept in texture, passed to onloaded subscribers
 * and announced to target through SendMessage. getIconByFile instead picks an entry by weighted
 * draw from a local or bundled list; both retry paths share getTryCount.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class AppOfTheDayU5 : MonoBehaviour {
	
	private string url = string.Empty;
	private string url2click = string.Empty;
	private Texture texture;
    private string idAppOfDay = string.Empty;

    public GameObject target;
    public string callback;

    // Singleton
    private static AppOfTheDayU5 instance = null;
    /// <summary>
    /// Returns the shared component, creating a GameObject named "App Of Day Manager" when none
    /// exists, and marks it to survive scene loads on every read.
    /// </summary>
    public static AppOfTheDayU5 Instance{
        get{
            // Unity's overloaded == is also true for a destroyed object, so a destroyed instance
            // triggers a new search.
            if (instance == null) {
                
                // We try to give back an existing instance of this object.
                AppOfTheDayU5[] checks = UnityEngine.Object.FindObjectsOfType<AppOfTheDayU5>();
                
                // check if the object is really a root element
                foreach (AppOfTheDayU5 check in checks)
                    if (check.transform.parent == null)
                        instance = check;
            }
            // ReferenceEquals bypasses Unity's equality and is true only for an actual null
            // reference.
            if(object.ReferenceEquals(instance, null)){
                GameObject netWrapper = new GameObject();
                instance = netWrapper.AddComponent<AppOfTheDayU5>();
                netWrapper.name = "App Of Day Manager";
                //Sets this to not be destroyed when reloading scene
            }
            DontDestroyOnLoad(instance);
            return instance;
        }
    }

    /// <summary>
    /// The empty delegate keeps onloaded non-null, so Invoke works with no subscribers.
    /// </summary>
    public event System.Action<Texture> onloaded = delegate {
    };

    public void addOnLoaded(System.Action<Texture> on)
    {
        onloaded += on;
        // Late subscribers get an already loaded texture at once; the Unity bool conversion is
        // false for null or destroyed textures.
        if (texture)
            on.Invoke(texture);
    }

    void Start () {
        if (Instance != this)
        {
            // Removes only this duplicate component, not its GameObject.
            Destroy(this);
            return;
        }

        if (!gameObject)
        {
            return;
        }

        AppOfTheDayReady("NOAPPOFDAY");
	}

	public void AppOfTheDayReady(string AppOfDayParams) {
        if (AppOfDayParams == "NOAPPOFDAY")
        {
                StartCoroutine(askAppOfDayAgain());
                return;
        }
        // Example: "x§icon§42§click" gives url "icon", idAppOfDay "42" and url2click "click";
        // data[0] is ignored, and any other part count is silently dropped.
        string[] data = AppOfDayParams.Split("§".ToCharArray());
        if (data.Length == 4)
        {
            url = data[1];
            idAppOfDay = data[2];
			url2click = ""+data[3];
            StartCoroutine(loadAppOfTheDayIcon(url));
        }
    }

    void getIconByFile()
    {
        getTryCount++;
        // The counter is shared with askAppOfDayAgain; past two attempts nothing is loaded.
        if (getTryCount > 2)
            return;
        List<AppOfTheDayItem> items = new List<AppOfTheDayItem>();

        if (File.Exists(Application.persistentDataPath + "/" + "appofdayios"))
        {
            string t = File.ReadAllText(Application.persistentDataPath + "/" + "appofdayios");
            string[] lines = t.Split("\n".ToCharArray());
            // Fewer than three newline-separated pieces count as corrupt: the file is deleted and
            // the retry falls back to the bundled resource.
            if(lines.Length < 3) { File.Delete(Application.persistentDataPath + "/" + "appofdayios"); getIconByFile(); return; }
            for (int i = 0; i < lines.Length; i++)
            {
                if(lines[i]!=string.Empty){
                    string[] subLine = lines[i].Split(";".ToCharArray());
                    // Expected fields: package;name;storeId;icon;weight. int.Parse throws if the
                    // weight is not an integer.
                    if (subLine.Length == 5)
                    {
                        // Serialize Lines
                        items.Add(new AppOfTheDayItem(subLine[3], subLine[0], subLine[1], subLine[2], int.Parse(subLine[4])));
                    }
                }
            }
            if (items.Count == 0) { File.Delete(Application.persistentDataPath + "/" + "appofdayios"); getIconByFile(); return; }
        }
        else
        {
            // Load from file default here.
            TextAsset o =(TextAsset)UnityEngine.Resources.Load("appofdayios", typeof(TextAsset));
            string[] lines = o.text.Split("\n".ToCharArray());
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i] != string.Empty)
                {
                    string[] subLine = lines[i].Split(";".ToCharArray());
                    if (subLine.Length == 5)
                    {
                        // Serialize Lines
                        items.Add(new AppOfTheDayItem(subLine[3], subLine[0], subLine[1], subLine[2], int.Parse(subLine[4])));
                    }
                }
            }
        }

        string currentPackage = PluginScript.Instance.getPName();
        // Excludes the running app so it never advertises itself.
        items = items.FindAll(x => x.PackageName != currentPackage);

        int wCount = 0;
        // Gives each item the range [start, end]. Weights 3 and 1 give [0,3] and [3,4], with
        // wCount 4.
        for(int i=0;i<items.Count;i++)
        {
            items[i].WeightStart = wCount;
            wCount += items[i].Weight;
            items[i].WeightEnd = wCount;
        }
        
        AppOfTheDayItem aToShow = null;
        // Range with int arguments excludes the maximum, so the draw is 1..wCount. With weights 3
        // and 1, draws 1–3 pick the first item (3 matches it first because of the break) and 4
        // picks the second.
        int indAlea = UnityEngine.Random.Range(0, wCount)+1;
        for (int i = 0; i < items.Count; i++)
        {
            if(items[i].WeightStart <= indAlea && items[i].WeightEnd >= indAlea)
            {
                aToShow = items[i];
                break;
            }
        }
        // Reached when no range holds the draw, for example when every weight is zero; then the
        // pick is uniform.
        if(aToShow == null)
        {
            Debug.LogWarning("App Of The Day Empty with Weight Method !");
            aToShow = items[UnityEngine.Random.Range(0, items.Count)];
        }

        url2click = "http://itunes.apple.com/app/id" + aToShow.AppStoreID;
            
        StartCoroutine(loadAppOfTheDayIcon(aToShow.Icon));

        // Fetches a fresh list for the next run while the current icon loads.
        StartCoroutine(loadAppListFromWeb());
    }

    private class AppOfTheDayItem
    {
        public string Icon;
        public string PackageName;
        public string AppName;
        public string AppStoreID;
        public int Weight;

        public int WeightStart;
        public int WeightEnd;

        public AppOfTheDayItem(string icon, string packageName, string appName, string appStoreID, int weigth)
        {
            Icon = icon;
            PackageName = packageName;
            AppName = appName;
            AppStoreID = appStoreID;
            Weight = weigth;
        }
    }

    IEnumerator loadAppListFromWeb()
    {
        WWW mWWW = new WWW("http://api.appcatalog.example/ios/appofdayios.txt");
        yield return mWWW;
        if (mWWW.error == null)
        {
            string response = mWWW.text;
            // Overwrites the list only after a successful download, so a failed request keeps the
            // old file.
            File.WriteAllText(Application.persistentDataPath + "/" + "appofdayios", response);
            // Save it in file and use.
        }
    }

    private int getTryCount = 0;
    IEnumerator askAppOfDayAgain()
    {
        // Each run makes at most one plugin request; after more than 20 runs the counter resets to
        // 0 and no request is made.
        yield return new WaitForSeconds(1.0f);
        getTryCount++;
        if (getTryCount > 20)
            getTryCount = 0;
        else
            AndroidPlugin.Mmusia.sendAppOfTheDay();
    }

    void OnEnable() {
        getTryCount = 0;
        AppOfTheDayReady("NOAPPOFDAY");
    }

    public void Clicked() {
        // The literal "null" is rejected too, since the click url can arrive as that text.
        if (url2click != string.Empty && url2click != "null") {
            AndroidPlugin.Mmusia.logAppOfDayClick(idAppOfDay);
            Application.OpenURL(url2click);
        }
    }
	
    IEnumerator loadAppOfTheDayIcon(string url) {
        string path = Application.persistentDataPath + "/" + "imgcache/";
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        // The cache file name is the ToHash result of the url, so equal urls share one file.
        path += url.ToHash();
        if (File.Exists(path))
        {
            byte[] data = File.ReadAllBytes(path);
             // for non data texture format we use ARGB32
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.LoadImage(data);
            onloaded.Invoke(tex);
            texture = tex;
            if (target != null && !string.IsNullOrEmpty(callback))
            {
                target.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            WWW mWWW = new WWW(url);
            yield return mWWW;
            if (mWWW.error == null && mWWW.texture != null) {
                // Stores the raw downloaded bytes so the cached branch can decode them later with
                // LoadImage.
                File.WriteAllBytes(path, mWWW.bytes);
                onloaded.Invoke(mWWW.texture);
                texture = mWWW.texture;
                if (target != null && !string.IsNullOrEmpty(callback))
                {
                    target.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
