/*
 * Places a ring of RectTransforms on an ellipse filling this rect and rotates it so the selected
 * one sits at the bottom, largest. Select changes the index and raises OnUnselect at once; Update
 * turns currentAngle toward the new target each frame and raises OnSelect once it arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class Caroussel : MonoBehaviour
{
    public List<RectTransform> rt;

    int selected;
    float currentAngle;
    public float speed = 5;

    RectTransform rect;

    public float maxMove;

    public event System.Action<int> OnUnselect = s => {};
    public event System.Action<int> OnSelect = s => {};

    bool toselect;
    
    public int index => selected;
    void OnEnable()
    {
        rect = GetComponent<RectTransform>();
        maxMove = 0;
    }

    void OnDisable()
    {
    }
    float targetAngle(int i)
    {
        // Slot angle: with 4 items, i = 1 gives -π/4 + π/2 = π/4.
        return (-Mathf.PI / 4 + Mathf.PI * 2 * i / rt.Count);
    }
    /// <summary>
    /// Returns whichever of target, target - 2π and target + 2π is closest to current, so the ring
    /// turns the short way.
    /// </summary>
    float ajusttargetAngle(float target, float current)
    {
        float neg = target - Mathf.PI * 2;
        float pos = target + Mathf.PI * 2;
        float nearneg = Mathf.Abs(neg - current);
        float normalnear = Mathf.Abs(target - current);
        float nearpos = Mathf.Abs(pos - current);
        if (nearneg < normalnear)
        {
            return nearneg < nearpos ? neg : pos;
        }
        else
        {
            return normalnear < nearpos ? target : pos;
        }
    }

        void Update()
    {
        // Grows from zero after OnEnable, so items glide toward their slots slowly at first.
        maxMove += Time.deltaTime;
        // Using -selected cancels the selected item's slot: its angle becomes -π/4 + (-π/4) =
        // -π/2, the bottom of the ellipse.
        float tg = targetAngle(-selected);

        tg = ajusttargetAngle(tg, currentAngle);

        currentAngle = Vector2.MoveTowards(new Vector2(currentAngle, 0), new Vector2(tg, 0), Time.deltaTime * speed).x;
        if (currentAngle == tg)
        {
            if(toselect)
            {
                toselect = false;
                OnSelect(selected);
            }
        }
        var c = rect.rect.size;
        for (int i = 0; i < rt.Count; i++)
        {
            float a = targetAngle(i) + currentAngle;
            var pt = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) / 2;

            // Scale is 1/distance to a point below the ring: the bottom item (0, -0.5) is 1 away
            // and keeps full size, the top item (0, 0.5) is 2 away and gets half size.
            var dist = (pt - new Vector2(0, -1.5f)).magnitude;
            rt[i].transform.localScale = Vector3.one / dist;

            Vector3 target = rect.transform.TransformPoint(Vector2.Scale(pt, c));
            rt[i].transform.position = Vector3.MoveTowards(rt[i].transform.position, target, maxMove);

        }
    }


    public void Select(int i)
    {
        // Reselecting the current index raises neither event.
        if (i != selected)
        {
            OnUnselect(selected);
            selected = i;
            toselect = true;
        }
    }

}
