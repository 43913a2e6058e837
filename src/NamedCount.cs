/// <summary>
/// Simple pair of a text label and an integer material value.
/// </summary>
internal class NamedCount
{
	public string Label;

	public int Material;
}
