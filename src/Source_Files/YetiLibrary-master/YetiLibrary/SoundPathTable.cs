internal sealed class SoundPathTable
{
    public SoundPathTable()
    {
    }

    public static readonly string[] Paths = new string[] { ResourceLookup.ale(-1626430642) };
}
