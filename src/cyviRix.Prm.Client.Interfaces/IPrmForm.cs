/*
 * Declares an empty marker interface with no members.
 */
namespace cyviRix.Prm.Client.Interfaces
{
	public interface IPrmForm
	{
	}
}
