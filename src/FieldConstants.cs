/*
 * Shared pitch sizes used by Team: goal x distance 20, side z 10.
 */
#region Using Directives

#endregion

internal sealed class FieldConstants
{
    #region Field
    public static int goalDepth = 20;
    public static int sideWidth = 10;
    #endregion
}
