using UnityEngine;
using static Bullets;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RagBar : MonoBehaviour {
	public UnityEngine.UI.Image ui_rageBarBG;
	public  Color[] ui_colorStates = new Color[2];
    public Degrade degrade;
    float percent;
    public float percent_target;
    public float ragTime = 5f;
    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
    public Color bottomColor;
    public Color bottomColorRag;
    public Color[] degColors;
    public Color[] decColorRag;
    public Text ragText;
    /// <summary>
    /// Each entry runs at rage start and returns the action that undoes it at rage end.
    /// </summary>
    public List<Func<Action>> OnRagOn = new List<Func<Action>>();
    List<Action> endRag;
	private static RagBar i;
	/// <summary>
	/// Returns to the idle state and colours; the stored end actions are not called here.
	/// </summary>
	public void Reset()
	{
		percent = 0f;
		percent_target = 0f;
		rag = false;
		ragStart = 0f;
		ui_rageBarBG.color = ui_colorStates[0];
	}

	void Awake()
	{
		i = this;
		setColors(bottomColor, degColors);
	}

    /// <summary>
    /// Writes cols into the gradient's middle points in order, so pointsMiddle needs at least
    /// cols.Length entries, and Update also uses three of them.
    /// </summary>
    private void setColors(UnityEngine.Color bot, UnityEngine.Color[] cols)
    {
		for (int i = 0; i < cols.Length; i++)
		{
			degrade.pointsMiddle[i].c = cols[i];
		}
        degrade.colorBottom = bot;
    }

    void Update()
    {
        float pixelPerPercent = 10;

        if (n == null) n = new TerrainLong.InfiniteNoise(3f);
        // The fill moves at most one unit per second. The target is clamped only here, so a Bonus
        // overshoot above 1 is kept until the rage end resets it to 0.
        percent = Vector2.MoveTowards(new Vector2(percent, 0), new Vector2(Mathf.Clamp01(percent_target), 0), Time.deltaTime).x;
        if(percent >= 1f && !rag)
        {
				Score.I.ShowTextEvent(Score.TextType.Rage,-1);
            rag = true;
            setColors(bottomColorRag, decColorRag);
            ragStart = PapierAMusique.I(mode).time;
            endRag = OnRagOn.ConvertAll<Action>(f => f());
			ui_rageBarBG.color = ui_colorStates[1];
        }
        // Rage length is measured on the music clock, while the noise below animates on Time.time.
        if (rag && PapierAMusique.I(mode).time - ragStart > ragTime)
        {
            rag = false;
            setColors(bottomColor, degColors);
            percent_target = 0f;
            endRag.ForEach(f => f());
			ui_rageBarBG.color = ui_colorStates[0];
		}
        degrade.pointsMiddle[0].y = (1f + n.perlin(1 + Time.time * 3f, percent)) / 2f * percent;
        degrade.pointsMiddle[1].y = percent;
        // Keeps point 2 between the fill and the top: with fill 0.5 it sits at (1 + 5) / 11 ≈
        // 0.545.
        degrade.pointsMiddle[2].y = (1f + degrade.pointsMiddle[1].y* pixelPerPercent) / (pixelPerPercent + 1f);
        degrade.SetVerticesDirty();
    }

    TerrainLong.InfiniteNoise n;
    [NonSerialized]
    public bool rag;
    float ragStart;
    public BulletMover[] bms;
    int[] tab;
    void checkNear()
    {
        float near = 0.1f;
        var pl = Player.Current;
        if (tab == null) tab = new int[1024 * 2];
        if (pl)
        {
			foreach (var bm in bms)
			{
				Vector2 plocal =
					bm.bullets.to01Position(pl.transform.localPosition);
				Rect searchWindow = new Rect(plocal - Vector2.one * near, Vector2.one * near * 2f);
				int count;
				bm.q.find(searchWindow, tab, out count);
				System.Array.Sort(tab, 0, count, RecComparer.instance);
				for (int i = 0; i < count; i++)
				{
					var bullet = bm.bullets.bullets[tab[i]];
					float fd = (bullet.center - plocal).magnitude;
					float fdup = Mathf.Clamp(fd, 0f, near) / near;
					float fdup01 = 1 - fdup;
					percent_target += fdup01 * fdup01 * PapierAMusique.I(mode).deltaTime * 0.05f;
				}
			}
           
        }
    }

    public void Killed(float f)
    {
    }
    public void Bonus(float f)
    {
        percent_target += f;
    }

	public static RagBar I
	{
		get
		{
			return i;
		}
	
	}
}
