using UnityEngine;
using System;
using System.Collections.Generic;
using static AndroidPlugin.GameServices;

using PlayQuests = AndroidPlugin.GameServices.Quests;
public class Quest : MonoBehaviour {

	[System.Serializable]
	public abstract class incrementable
	{
		public int increment;
		public abstract void apply();
	}
	[System.Serializable]
	public class A : incrementable
	{
		public ScriptFieldPlayerPreference pref;
		
		public override void apply () {
			pref.f.val+=increment;
		}
	}
	[System.Serializable]
	public class B : incrementable
	{
		public ScriptFieldPlayerPreferenceTransaction pref;
		
		public override void apply () {
			pref.f.val+=increment;
		}
	}
	
	/// <summary>
	/// UNE FOIS EN PRODUCTION ! vous ne pourrez plus, rien enlever, modifier ou déplacer qui touche au Datas brutes, l'ordre est important sur les données
	/// si on modifie le type ou idfields on remplace un champ existant par un autre, on ne le sauvegarde pas même losqu'il est uploadé
	/// </summary>
	[Header("UNE FOIS EN PRODUCTION, ne rien enlever, modifier ou déplacer, l'ordre est important")]
	public List<A> recompenseA;
	public List<B> recompenseB;
	public event Action<PlayQuests.Quest, List<incrementable>> onReward = delegate {};
	/// <summary>
	/// Built fresh on each call. Its A-then-B order is the layout of the reward bytes.
	/// </summary>
	private List<incrementable> recompenses
	{
		get
		{
			List<incrementable> c = new List<incrementable>();
			foreach(A a in recompenseA)
				c.Add(a);
			foreach(B b in recompenseB)
				c.Add(b);
			return c;
		}
	}
	void Start()
	{
		// Amazon builds never receive quest completions.
		if(AndroidPlugin.Core.IsAmazon())
			return;
		CollectionEventManager.eventGameServices_onQuestCompleted += completed;
	}
	void completed(PlayQuests.Quest quest)
	{
		if(quest.state == PlayQuests.Quest.State.COMPLETED)
			if(quest.currentMilestone.state == PlayQuests.Milestone.State.COMPLETED_AND_NOT_CLAIMED)
			{
				PlayQuests.claim(quest.id, quest.currentMilestone.milestoneId);
				// Setting data applies every increment, so onReward gets rewards already granted.
				data = quest.currentMilestone.reward;
				onReward(quest, recompenses);
				
			}
	}
	public byte[] data
	{
		get
		{
			// One int (4 bytes, in BitConverter's machine byte order) per reward, A entries first
			// and then B, as recompenses lists them. For example, 2 A and 1 B give 12 bytes.
			byte[] data = new byte[(recompenseA.Count + recompenseB.Count) * sizeof(int)];
			int i = 0;
			foreach(incrementable _ in recompenses)
			{
				byte[] value = BitConverter.GetBytes(_.increment);
				foreach(byte b in value)
					data[i++] = b;
			}
			return data;
		}
		set
		{
			int i = 0;
			foreach(incrementable _ in recompenses)
			{
				// Reads ints at offsets 0, 4, 8… in the getter's order. If the array is shorter
				// than 4 bytes per reward, the read throws where the data runs out, after the
				// earlier rewards were already applied.
				_.increment = BitConverter.ToInt32(value, i);
				_.apply();
				i+=4;
			}
		}
	}
}
