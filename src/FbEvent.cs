using System.Collections;

/// <summary>
/// A flag a coroutine can wait on: "yield return fbEvent" resumes once Set has been called.
/// Reset clears the flag again.
/// </summary>
public class FbEvent : IEnumerator
{
    private bool isSet = false;

    public bool IsSet
    {
        get { return isSet; }
    }

    public void Set()
    {
        isSet = true;
    }

    public void Reset()
    {
        isSet = false;
    }

    /// <summary>
    /// As an enumerator it keeps yielding null frames until the flag is set.
    /// </summary>
    public bool MoveNext()
    {
        return !isSet;
    }

    public object Current
    {
        get { return null; }
    }
}
