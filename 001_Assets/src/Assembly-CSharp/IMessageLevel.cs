/// <summary>
/// Timed level step that shows a message, optionally plays a sound, and can flag a boss warning.
/// </summary>
public interface IMessageLevel : IEnnemyWaveRoot {
    bool isWarningBoss { get;  }
	string Message { get; }
	bool playSound { get; }
	RefAudioClip sound { get; }
}
