/*
 * Three shared static ID integers, each starting at 1, read by WebApiClient.
 */
#region Using Directives

#endregion

internal sealed class ClientIdParts
{
    #region Field
    public static int idPartOne = 1;
    public static int idPartTwo = 1;
    public static int idPartThree = 1;
    #endregion
}
