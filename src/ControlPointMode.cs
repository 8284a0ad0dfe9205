/// <summary>
/// How a spline anchor's two handles follow each other: not at all, on one line, or mirrored.
/// </summary>
public enum ControlPointMode
{
    Free,
    Aligned,
    Mirrored
}
