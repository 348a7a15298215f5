/// <summary>
/// Holds one global on/off flag, false by default, that any code can read or set.
/// </summary>
public static class GodMode {
    public static bool Enabled = false;
}
