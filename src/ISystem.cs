/// <summary>
/// A game system. FrameWork creates one of every non-abstract implementation by reflection, calls
/// Start once all are created, and ShutDown when the game quits.
/// </summary>
public interface ISystem
{
    void Start();

    void ShutDown();
}
