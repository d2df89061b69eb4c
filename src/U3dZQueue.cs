/// <summary>
/// Constants equal to Unity's built-in render queue bases: Background, Geometry, Transparent,
/// Overlay.
/// </summary>
public static class U3dZQueue
{
	public const int  Background = 1000;
	public const int  Geometry = 2000;
	public const int  Transparent = 3000;
	public const int  Overlay = 4000;
}
