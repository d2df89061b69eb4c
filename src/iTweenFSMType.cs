/// <summary>
/// Tween kind selectors numbered 0 to 7; all is zero and the default.
/// </summary>
public enum iTweenFSMType
{
	all = 0,
	move = 1,
	rotate = 2,
	scale = 3,
	shake = 4,
	position = 5,
	value = 6,
	look = 7,
}
