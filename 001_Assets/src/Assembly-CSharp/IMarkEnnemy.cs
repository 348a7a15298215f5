/// <summary>
/// Implementers mark the enemies they use by writing into a bool buffer that the caller supplies.
/// </summary>
public interface IMarkEnnemy {
    void MarkActiveEnnemies(bool[] buffer);
}
