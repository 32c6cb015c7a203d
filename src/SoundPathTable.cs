/// <summary>
/// Holds a single path string, resolved once through ResourceLookup.
/// </summary>
internal sealed class SoundPathTable
{
    public SoundPathTable()
    {
    }

    public static readonly string[] Paths = new string[] { ResourceLookup.Get(-1626430642) };
}
