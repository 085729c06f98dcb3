/// <summary>
/// Names one of the three axes: x, y or z.
/// </summary>
public enum RotateXYZ
{
    x,
    y,
    z
}
