/*
 * Shows the daily quests as a vertical stack of QuestsItem rows and sells a manual reset. Reset
 * destroys the old rows and builds one per slot of available_quests; it runs at Start, after every
 * DailyQuests reset and after a cloud sync. The reset button is interactable only while money
 * covers price, kept current through money's onchange event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestsGraphicalSpawn : MonoBehaviour
{
    public QuestsItem prefab;
    public RectTransform parent;
    public DailyQuests q;
    public UI ui;

    public List<QuestsItem> lst;

    public AdvancedButton buttonReset;
    public Text txt_resetPrice;
    public int price;

    public ScriptFieldPlayerPreferenceTransaction money;
    // Use this for initialization
    void Start()
    {
        // Makes sure DailyQuests has run its own reset check before the rows read
        // available_quests.
        q.Awake();
        Reset();
        q.HasBeenReset += Reset;
        buttonReset.OnClick.AddListener(ForceReset);
    }
    private void OnEnable()
    {
        money.f.onchange += checkPrice;
        checkPrice(money.f.val);
        Cloud.I.OnSynchronized += Reset;
    }

    private void OnDisable()
    {
        money.f.onchange -= checkPrice;
        // Unity's bool check is false once the Cloud instance is destroyed, so unsubscribing is
        // skipped then.
        if (Cloud.I)
        {
            Cloud.I.OnSynchronized -= Reset;
        }
    }

    void checkPrice(int v)
    {
        buttonReset.interactable = v >= price;
    }
    public void ForceReset()
    {
        if (money.f.val >= price)
        {
            // q.ForceReset raises HasBeenReset, which rebuilds the rows through Reset.
            money.f.val -= price;
            
            q.ForceReset();
        }
    }

    void Reset()
    {
        if (lst != null)
            foreach (var i in lst)
            {
                Destroy(i.gameObject);
            }
        lst = new List<QuestsItem>();
        txt_resetPrice.text = price.ToString();
        // A float avoids integer division in the anchors: with 5 quests, row 0 spans 0.8 to 1 and
        // row 4 spans 0 to 0.2.
        float n = q.NumberAvailable;
        for (int i = 0; i < q.NumberAvailable; i++)
        {
            int j = q.available_quests.f[i];

            var qi = Instantiate(prefab);
            lst.Add(qi);
            qi.rt.SetParent(parent);
            qi.rt.offsetMax = qi.rt.offsetMin = Vector2.zero;
            qi.rt.anchorMin = new Vector2(0, 1 - (i + 1) / n);
            qi.rt.anchorMax = new Vector2(1, 1 - (i) / n);
            qi.rt.localScale = Vector3.one;
            qi.gameObject.layer = parent.gameObject.layer;
            qi.item = q.items[j];
            qi.indice = j;
            qi.ui = ui;
            qi.enabled = true;
        }
        parent.anchorMin = Vector2.zero;
        parent.anchorMax = Vector2.one;
        parent.offsetMin = parent.offsetMax = Vector2.zero;
    }
}
