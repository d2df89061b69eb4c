/// <summary>
/// 武将表(Config/HeroTable)的一行.
/// </summary>
public class HeroTable
{
	public int id;

	public string name;

	public int career;	//CareerType

	public int quality;	//HeroQuality

	public int rsid;	//ActorResource

	public int practice;	//潜力

	/// <summary>
	/// A float aptitude, while practice is a whole number.
	/// </summary>
	public float intelligence;	//资质
}
