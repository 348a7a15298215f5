using UnityEngine;

// a string field whose spaces around are cut when edited
public class trim : PropertyAttribute {
}
