/*
 * Switches between daily quests (slider position 0) and all other quests (any other position). It
 * shows the matching list and the daily-only elements, points the ScrollRect at the visible list,
 * resets the scrollbar to 1, and sets the viewport's top offset to -135 or -80. lastPos makes
 * repeated calls for the same position do nothing, and OnEnable syncs the view whenever it
 * appears.
 */
using UnityEngine;

public class SwitchQuests : MonoBehaviour {
    public SliderWithMask swm;
    public RectTransform dailyQuests_content;
    public RectTransform quests_content;
    public UnityEngine.UI.ScrollRect scrollRect;
    public UnityEngine.UI.Scrollbar scrollBar;

    public GameObject[] dailyElems;

    int lastPos = -1;

    private void OnEnable()
    {
        Switch();
    }

    public void Switch()
    {
        if (lastPos == swm.positionID)
            return;

        scrollBar.value = 1;

        bool daily = true;
        if (swm.positionID != 0)
            daily = false;

        for (int i = 0; i < dailyElems.Length; i++)
            dailyElems[i].SetActive(daily);

        quests_content.gameObject.SetActive(!daily);
        dailyQuests_content.gameObject.SetActive(daily);
        scrollRect.content = daily ? dailyQuests_content : quests_content;
        scrollRect.GetComponent<RectTransform>().offsetMax = new Vector2(0, daily ? -135 : -80);

        lastPos = swm.positionID;
    }
}
