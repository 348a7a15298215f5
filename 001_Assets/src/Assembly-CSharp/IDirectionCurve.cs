/// <summary>
/// Read-only direction timeline with a rotation speed, a rotation type and a loop flag.
/// </summary>
public interface IDirectionCurve {
    DirectionCurve.TimeLineDirection[] directions { get; }
    float rotationSpeed { get; }
    DirectionCurve.RotationType rotationType { get; }
    bool loop { get; }
}
