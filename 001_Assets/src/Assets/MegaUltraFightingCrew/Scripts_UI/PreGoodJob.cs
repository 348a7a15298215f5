/*
 * Plays the transition between the end of a level and the results screen. It swaps the game panel
 * for a pre-results panel in its classic or SOS variant, plays a jingle, then slides the player
 * vertically with a colored trail before calling Menu.I.GoodJob. The alreadyPlayedAnim flag lets
 * only the first call start it.
 */
using System.Collections;
using UnityEngine;

public class PreGoodJob : MonoBehaviour
{
	[Header("Anim Player Pre Good Job")]
	public GameObject pan;

	public bool alreadyPlayedAnim;

	private IEnumerator animPreGJ;

	public TrailRenderer playerTrail;

	public GameObject pan_trail;

	public GameObject classic;

	public GameObject sos;

	public AnimationCurve curvePlayerAnim1 = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	private float timePlayerAnim1 = 1.3f;

	private Vector2 targetPlayerPos1 = new Vector3(0.5f, 1.2f);

	public void Start_PreGoodJob(Transform player)
	{
		if (!alreadyPlayedAnim)
		{
			StartCoroutine(animPreGJ = AnimPreGJ(player));
			alreadyPlayedAnim = true;
		}
	}

	private IEnumerator AnimPreGJ(Transform player)
	{
		classic.SetActive(!Menu.I.ennemySP.isSos);
		sos.SetActive(Menu.I.ennemySP.isSos);
		pan.SetActive(value: true);
		Menu.I.pan_game.SetActive(value: false);
		yield return new WaitForSeconds(0.5f);
		SoundLibrary.instance.PlayGoodJobJingle();
		yield return new WaitForSeconds(1.5f);
		Vector2 from = player.localPosition;
		// Only the y coordinate moves, and the target height comes from converting
		// targetPlayerPos1 through the player's bullets01 helper.
		Vector2 to = new Vector2(from.x, Player.Current.bullets01.toLocalPosition(targetPlayerPos1).y);
		float lerp = 0f;
		playerTrail.transform.SetParent(player);
		playerTrail.transform.localScale = Vector3.one;
		playerTrail.transform.localPosition = Vector3.zero;
		Color value = new Color(Player.Current.hitBox.r, Player.Current.hitBox.g, Player.Current.hitBox.b, 0.5f);
		playerTrail.material.SetColor("_BaseColor", value);
		playerTrail.material.SetColor("_TintColor", value);
		pan_trail.SetActive(value: true);
		while (lerp < 1f)
		{
			// lerp advances by deltaTime / 1.3, so the slide takes about 1.3 seconds; after 0.65
			// seconds lerp is about 0.5.
			lerp += 1f / timePlayerAnim1 * Time.deltaTime;
			player.localPosition = from + (to - from) * curvePlayerAnim1.Evaluate(lerp);
			yield return null;
		}
		Menu.I.GoodJob();
		ConfigIngame.levelEnded = false;
		animPreGJ = null;
	}
}
