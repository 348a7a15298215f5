using UnityEngine;

// a string field holding the id of an achievement
public class achievment : PropertyAttribute {
}
