/// <summary>
/// Training tiers: None is zero and the default, then Silver 1 and Gold 2.
/// </summary>
public enum TrainingType
{
	None = 0,
	Silver=1,
	Gold=2,
}
