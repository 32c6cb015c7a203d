internal sealed class SoundPathTable
{
    public SoundPathTable()
    {
    }

    public static readonly string[] Paths = new string[] { ResourceLookup.GetString(-1626430642) };
}
