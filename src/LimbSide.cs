/// <summary>
/// The side of the body a limb or a socket belongs to; a limb on a socket of the other side is
/// mirrored.
/// </summary>
public enum LimbSide
{
    Left = 0,
    Right = 1
}
