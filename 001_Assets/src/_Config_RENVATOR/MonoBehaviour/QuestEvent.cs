using UnityEngine;

// a string field holding the name of a quest event
public class QuestEvent : PropertyAttribute {
}
