/// <summary>
/// Two static strings, each fetched once from StringTable when the class is first used.
/// </summary>
internal sealed class StringConstants
{
    public static string PrimaryValue = StringTable.arc(125148974);
    public static string SecondaryValue = StringTable.arc(125149019);
}
