/*
 * DateTime array preference that stores each entry as two int keys, key_(index) with ".i1" and
 * ".i2", converted through SerDateTime's i1, i2 and d members.
 */
using System;

[Serializable]
public class PlayerPreferenceArrayDateTime : PlayerPreferenceArrayRoot, IPlayerPreferenceArrayDateTime
{
	public SerDateTime defaultValue;
	public event Action<int,DateTime> onchange = (i, v) => {};
	public override void addOnChange(Action a) {
		onchange += (i, v) => a();
	}
	public DateTime this[int index]
	{
		get 
		{
			var val = new SerDateTime();
			// The presence of the .i1 key alone decides whether a value was stored; otherwise
			// defaultValue.d is returned.
			if (PlayerPreferenceRoot.HasKey(crypt, key_(index) + ".i1")) {
				val.i1 = PlayerPreferenceRoot.GetInt(crypt, key_(index) + ".i1", 0); 
				val.i2 = PlayerPreferenceRoot.GetInt(crypt, key_(index) + ".i2", 0); 
			} else {
				val.d = defaultValue.d;
			}
			return val.d;
		}
		set { 
			var val = new SerDateTime();
			val.d = value;
			PlayerPreferenceRoot.SetInt(crypt, key_(index) + ".i1", val.i1); 
			PlayerPreferenceRoot.SetInt(crypt, key_(index) + ".i2", val.i2); 
			PlayerPreferenceRoot.Save(crypt); 
			// Raises the value read back through SerDateTime rather than the argument itself.
			onchange(index, val.d);
		}
	}
}
