/// <summary>
/// Specializes RadioPlayerPrefEnum for the PlayerMoverDigit.Mode enum and its preference types.
/// </summary>
public class RadioMoverDigitMode : RadioPlayerPrefEnum<PlayerMoverDigit.Mode, PlayerPreferenceEnumMoverDigitMode, ScriptFieldPlayerPreferenceEnumMoverDigitMode> 
{
}
