/*
 * Pre-level panel for infinite mode. UpdateState resets the start stage to 0, toggles and greys
 * content by whether a checkpoint stage is saved, resizes the popup once after layout, and shows
 * the checkpoint text and price. PayCoins_CheckPoint charges that price and starts from the
 * checkpoint, while Click_GoInfiniteMode starts with whatever start stage is set, which
 * UpdateState leaves at 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PreLevelInfinite : MonoBehaviour {
    private static                                  int         nbStagesPerCheckpoint   = 5;
    /// <summary>
    /// Integer math multiplies first: checkpoint stage 10 costs 5000*10/5 = 10000, stage 3 costs
    /// 15000/5 = 3000, and no checkpoint costs 0.
    /// </summary>
    public  static                                  int         checkpointPrice
        { get { return 5000 * Data.I.pref_lastCheckpointStage.val / nbStagesPerCheckpoint; } }
    
    /// <summary>
    /// Despite the name, these are switched on when a checkpoint exists and off otherwise; the next
    /// array does the reverse.
    /// </summary>
    [SerializeField]    private     GameObject[]                toDisableIfNoCheckpoint     = null;
    [SerializeField]    private     GameObject[]                toDisableIfCheckpoint       = null;
    [SerializeField]    private     Graphic[]                   toColorIfNoCheckpoint       = null;
    [SerializeField]    private     Image                       bgCheckpoint                = null;
    [SerializeField]    private     RectTransform               stageElem                   = null;
    [SerializeField]    private     RectTransform               basePopup                   = null;
    [SerializeField]    private     RectTransform               popupToResize               = null;
    [SerializeField]    private     RectTransform               popupMaskToResize           = null;
    [SerializeField]    private     Text                        txt_checkpointDesc          = null;
    [SerializeField]    private     Text                        txt_stageTitle              = null;
    [SerializeField]    private     Text                        txt_coinsPrice              = null;
    [SerializeField]    private     GameObject                  pan_popup                   = null;
    
    
    public              void        ActionPopup                 (bool show)                             { pan_popup.SetActive(show); }
    private             void        Resize                      (bool _haveCheckpoint)                  { StartCoroutine(WaitVerticalLayout(_haveCheckpoint)); }
    private             void        SetActiveContent            (bool _haveCheckpoint) {
        if (_haveCheckpoint) {
            for (int i0=0; i0<toDisableIfNoCheckpoint.Length; ++i0) toDisableIfNoCheckpoint[i0].SetActive(true);
            for (int i1=0; i1<toDisableIfCheckpoint.Length; ++i1) toDisableIfCheckpoint[i1].SetActive(false);
        }
        else {            
            for (int i0=0; i0<toDisableIfNoCheckpoint.Length; ++i0) toDisableIfNoCheckpoint[i0].SetActive(false);
            for (int i1=0; i1<toDisableIfCheckpoint.Length; ++i1) toDisableIfCheckpoint[i1].SetActive(true);
            for (int i2=0; i2<toColorIfNoCheckpoint.Length; ++i2) toColorIfNoCheckpoint[i2].color = Color.grey;
            bgCheckpoint.color = new Color(bgCheckpoint.color.r, bgCheckpoint.color.g, bgCheckpoint.color.b, .25f);
        }
    }
    private             void        ResizeContent               (bool _haveCheckpoint) {
        // Height is measured against a fixed 700 and width against basePopup; e.g. width 600 of
        // 1200 and height 350 give ratios 0.5, so anchors span 0.25 to 0.75 on both axes.
        Vector2 fixedSize = new Vector2(popupToResize.rect.size.x, 700);
        Vector2 sizeRatio = new Vector2(popupToResize.rect.size.x/basePopup.rect.size.x,
                                        popupToResize.rect.size.y/fixedSize.y);
        
        popupToResize.anchorMin = new Vector2(.5f - sizeRatio.x/2, .5f - sizeRatio.y/2);
        popupToResize.anchorMax = new Vector2(.5f + sizeRatio.x/2, .5f + sizeRatio.y/2);
        // Zeroing offsets makes the rect exactly the anchored span, so its size now follows its
        // parent.
        popupToResize.offsetMax = popupToResize.offsetMin = Vector2.zero;
    }
    private     IEnumerator     WaitVerticalLayout          (bool _haveCheckpoint) {
        // Resizing happens only while both anchors still sit at the centre; once ResizeContent
        // spreads them, later calls only toggle content.
        bool initSize = popupToResize.anchorMin == Vector2.one*.5f && popupToResize.anchorMax == Vector2.one*.5f;
        SetActiveContent(_haveCheckpoint);
        // Waiting to frame end lets the layout settle after the content toggles before rect sizes
        // are read.
        yield return new WaitForEndOfFrame();
        if (initSize) ResizeContent(_haveCheckpoint);
    }
    
    public              void        UpdateState                 () {
        // Clearing the start stage means a normal start begins at stage 0; only the paid
        // checkpoint path sets it otherwise.
        Data.I.pref_lastStage.val = 0;
        bool _haveCheckpoint = Data.I.pref_lastCheckpointStage.val > 0;
        Resize(_haveCheckpoint);

        // Example: checkpoint stage 9 puts "10" into stage_title, and that title into
        // checkpoint_desc.
        if (_haveCheckpoint)
            txt_checkpointDesc.text = TextManager.translate["checkpoint_desc"].Replace("%1s", TextManager.translate["stage_title"].Replace("%1s", (Data.I.pref_lastCheckpointStage.val + 1).ToString()));
        txt_coinsPrice.text = checkpointPrice.ToString();
    }
    public              void        PayCoins_CheckPoint         () {
        // Coins are deducted and the start stage set before entering the game; otherwise a help
        // message reports missing coins, with the coins word lowercased.
        if (Data.I.pref_coins.val >= checkpointPrice) {
            Data.I.pref_coins.val -= checkpointPrice;
            Data.I.pref_lastStage.val = Data.I.pref_lastCheckpointStage.val;
            PreLevel.I.GoToInGameInfinite();
        }
        else MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_coins"].ToLower()));
    }
    public              void        Click_GoInfiniteMode        () { PreLevel.I.GoToInGameInfinite(); }
}
