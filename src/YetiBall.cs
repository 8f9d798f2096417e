/// <summary>
/// Counts enabled YetiBall objects across all instances through enable and disable.
/// </summary>
public class YetiBall :  Block
{
    public static int TotalCount { get; private set; }

    void OnEnable()
    {
        TotalCount++;
    }

    void OnDisable()
    {
        TotalCount--;
    }
}
