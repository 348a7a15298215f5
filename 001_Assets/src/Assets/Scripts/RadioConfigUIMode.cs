/// <summary>
/// Specializes RadioPlayerPrefEnum for the Data.ConfigUIMode enum and its preference types.
/// </summary>
public class RadioConfigUIMode : RadioPlayerPrefEnum<Data.ConfigUIMode, PlayerPreferenceEnumConfigUIMode, ScriptFieldPlayerPreferenceEnumConfigUIMode> 
{
}
