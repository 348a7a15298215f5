using UnityEngine;

// a GameObject field holding a panel that can be selected from the inspector
public class PreselectPan : PropertyAttribute {
}
