/// <summary>
/// The axis a moving platform travels along.
/// </summary>
public enum Direction
{
    X,
    Y
}
