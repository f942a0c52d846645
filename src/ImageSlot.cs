/// <summary>
/// Holds one picture together with its caption and its rectangle bounds.
/// </summary>
internal sealed class ImageSlot
{
	public System.Drawing.Rectangle Bounds;

	public string Caption;

	public System.Drawing.Image Picture;
}
