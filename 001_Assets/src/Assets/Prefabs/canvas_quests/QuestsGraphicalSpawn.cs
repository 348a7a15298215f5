/*
 * Builds one QuestsItem row per quest at start, stacking them as equal vertical slices of parent,
 * and each late frame sizes parent so five rows fill the view.
 */
using UnityEngine;

public class QuestsGraphicalSpawn : MonoBehaviour
{
    public QuestsItem prefab;
    public RectTransform parent;
    public Quests q;
    public UI ui;
    void Start() {
        // Awake only runs once, so calling it here ensures items are registered before rows bind
        // to them.
        q.Awake();
        int nb = q.items.Count;
        float fNb = nb;

        for (int i = 0; i < nb; i++) {
            QuestsItem item = Instantiate(prefab);
            item.rt.SetParent(parent);
            item.rt.offsetMax = item.rt.offsetMin = Vector2.zero;
            // With 4 quests, row 0 spans y 0.75 to 1 and row 3 spans 0 to 0.25.
            item.rt.anchorMin = new Vector2(0, 1f - (i + 1) / fNb); // !!! transformation du repère.
            item.rt.anchorMax = new Vector2(1, 1f - (i + 0) / fNb);
            item.rt.localScale = Vector3.one;
            item.gameObject.layer = parent.gameObject.layer;
            item.item = q.items[i];
            item.indice = i;
            item.ui = ui;
            item.enabled = true;
        }
    }
    void LateUpdate() {
        int nb = q.items.Count;
        parent.sizeDelta = new Vector2(0, (parent.parent as RectTransform).rect.size.y * nb / 5f);
    }
}
