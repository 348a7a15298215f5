/*
 * One quest row: Refresh redraws title, progress, claim button, enemy preview and reward card from
 * its item, and runs again whenever the item raises OnChanged. Claim grants the reward and raises
 * the rank, after which the engine's LateUpdate raises OnChanged so the row redraws. The spawner
 * sets item, ui and indice before enabling the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestsItem : MonoBehaviour {
        

    private RectTransform _rt;
    public AdvancedButton btn;
    public GameObject btnContainer;
    public Text txtTitle;
    public Text txtNumber;
    public ShopItem prefab;
    public RectTransform cardsRecompenseHolder;
    public RectTransform cardsQuestHolder;
    private ShopItem recompenseOBJ;
    private ShopItem questOBJ;
    public Text txtBtnClaim;
    public Image illustration;
    public Bullets b;
    public Image[] toSaturate;
    public Text[] textColors;
    public Color ColorDone;
    public Color DefaultColor;
    public GameObject completedObject;
    public Image bg_claim;
    public Image base_bg;
    public TranslatedString claim;
    // remet ici car c est une 'var' du mono
    public int indice { get; set; }
    public UI ui { get; set; }
    public Quests.ItemAddon item { get; set; }

    public RectTransform rt { get { if (_rt == null) _rt = GetComponent<RectTransform>(); return _rt; } }

    public void CheatCode()
    {
        item.CheatCode();
    }

    void OnEnable() {
        // item must already be set, since this first redraw reads it immediately.
        Refresh(item.countPastille);
        item.OnChanged += Refresh;
        btn.ui = ui;
    }

    void OnDisable() {
        // Without this, the item would keep calling Refresh on a disabled or destroyed row.
        item.OnChanged -= Refresh;
    }

    private ShopItem instantie(RectTransform holder)
    {
        var r = Instantiate(prefab, Vector3.zero, Quaternion.identity) as ShopItem;
        r.transform.SetParent(holder);
        r.transform.localScale = Vector3.one;
        r.transform.localPosition = Vector3.zero;
        var arf = r.GetComponent<AspectRatioFitter>();
        // The fitter is disabled so it does not override the stretch-to-holder anchors set below.
        arf.enabled = false;
        var rt = r.GetComponent<RectTransform>();
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.offsetMax = rt.offsetMin = Vector2.zero;
        return r;
    }
    public void Refresh(int countPastille)
    {
        // The reward card is built once and reused on every later refresh.
        if (!recompenseOBJ)
        {
            recompenseOBJ = instantie(cardsRecompenseHolder);
        }
        b.CleanBullets();
        if (item.i_ennemy != -1)
        {
            var le = new bool[GameLib.I.res_sprites_ennemy.Length];
            le[item.i_ennemy] = true;
            b.InitBullets(le);
            var i = b.AddBullet(item.i_ennemy, Vector2.one / 2, 0, 0, 0);
            b.bullets[i].size = 0.43805853f;
        }
        b.gameObject.SetActive(item.i_ennemy != -1);
        gameObject.name = "quest item "+indice+" - lvl "+item.rang+" / "+item.maxrang+"(countPastille="+countPastille+" : "+item.prefvalue+"/"+item.values[item.rang]+")";
        var displayedQuestTarget = item.values[item.rang];
        completedObject.SetActive(item.done );
        int displayedReality;
        if (item.done )
        {
            btnContainer.SetActive(false);
            // When done, both numbers show the last threshold: values [10,25,50] with maxrang 3
            // and rank 3 shows 50 / 50.
            displayedReality = item.values[item.rang-1];
            displayedQuestTarget = item.values[item.maxrang-1];
            bg_claim.enabled = false;
            base_bg.enabled = true;
        }
        else if (countPastille == 0 )
        {
            // Nothing to claim yet: raw progress is shown and the claim button is hidden.
            btnContainer.SetActive(false);
            displayedReality = item.prefvalue;
            bg_claim.enabled = false;
            base_bg.enabled = true;
        }
        else
        {
            bg_claim.enabled = true;
            base_bg.enabled = false;
            btnContainer.SetActive(true);
            displayedReality = displayedQuestTarget;
            // Claimable: progress shows as full and the label adds the pending count when above
            // one, e.g. 3 gives " [3]".
            txtBtnClaim.text = claim.str + (countPastille > 1 ? " ["+countPastille.ToString()+"]" : string.Empty);
        }
        // For reset-style quests the previous threshold is subtracted from both numbers: values
        // [10,25,50], rank 1, progress 18 shows 8 / 15.
        if (item.remiseAZero && item.rang != 0 && !item.done)
        {
            var old = item.values[item.rang - 1];
            displayedReality -= old;
            displayedQuestTarget -= old;
        }
        
        txtTitle.text = item.title(displayedQuestTarget);
        txtNumber.text = displayedReality +" / "+displayedQuestTarget;
        // The reward target's array source is read as a Recompense to learn the item type, and
        // indice1 serves as the item id.
        var recomp = item.recompense_target.pp_arrayInt.f as QuestsRecompenses.Recompense;
        var id = item.recompense_target.indice1;
        var type = recomp._ty;
        var rarity = Data.getRarity(type, id, 0);
        var amt = item.GetReward();
        recompenseOBJ.isPrevisu = true;
        recompenseOBJ.itemConfig.itemRarity = rarity;
        recompenseOBJ.itemConfig.itemType = type;
        recompenseOBJ.itemConfig.itemID = id;
        recompenseOBJ.itemConfig.itemAmount = amt;
        recompenseOBJ.card_BG.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        recompenseOBJ.UpdateState(recompenseOBJ.itemConfig );
        // The quest card is built and filled once, and only when the item supplies a config.
        var q = item.itemConfig;
        if (!questOBJ && q != null)
        {
            questOBJ = instantie(cardsQuestHolder);
            questOBJ.isPrevisu = true;
            questOBJ.card_BG.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            questOBJ.UpdateState(q);
        }
        illustration.sprite = item.illustration;
        illustration.enabled = (item.illustration != null);
        var col = item.done ? Color.black : Color.white;

        foreach (var i in toSaturate)
        {
            i.color = col;
        }
        if (b != null && b.count == 1)
        {
            b.bullets[0].color = col;
        }
        var tcol = item.done ? ColorDone : DefaultColor;
        foreach (var txt in textColors)
        {
            txt.color = tcol;
        }
    }

    public void Claim()
    {

        // Adding to the target assigns through SelectIntObservable; for a Recompense that computes
        // the difference, here the reward, and passes it to DisplayAndGive.
        item.recompense_target.value += item.GetReward();
        // The rank setter stores the rank and flags the item, so the engine calls OnChanged and
        // thus Refresh on its next LateUpdate.
        item.rang++;
        if (item.quests.daily)
        {
            // The index is padded to two digits, e.g. 3 gives "03"; the non-daily event also adds
            // the new rank padded to three.
            PluginScript.Instance.track("DailyQuests/Claim/Quest-" + indice.ToString("D2"));
            Data.I.pref_quests_count_daily_quests.val++;
        }
        else
            PluginScript.Instance.track("Quests/Claim/Quest-"+indice.ToString("D2")+"-"+item.rang.ToString("D3"));
    }
}
