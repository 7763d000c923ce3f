// Stand-in for stdole.IPicture, the OLE picture interface: only its type is used (an icon property that
// returns null, and a cast that nothing calls), so it declares no members.
namespace stdole
{
	public interface IPicture
	{
	}
}
