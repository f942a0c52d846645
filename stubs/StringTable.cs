// Stand-in for the obfuscator's hidden string table. The original build kept the program's
// strings there; that table is not part of this source and is not rebuilt, decoded or guessed.
// Each call returns the number it is given as text, nothing more.
internal static class StringTable
{
    public static string arc(int id)
    {
        return id.ToString();
    }

    public static string Get(int id)
    {
        return arc(id);
    }
}
