/// <summary>
/// Pairs a left and a right RngWpn in one plain class.
/// </summary>
public class HolsterCase
{
	public RngWpn left;
	public RngWpn right;
}
