/// <summary>
/// A side of the playfield.
/// </summary>
public enum Side
{
	Right,
	Left,
	Top,
	Bottom
}
