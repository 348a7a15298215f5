using UnityEngine;

// a RefAudioClip field: the clips whose name contains this text are offered first
public class RefAudioClipPrefer_contains : PropertyAttribute {
	public string contains;
	public RefAudioClipPrefer_contains(string contains) { this.contains = contains; }
}
