// Replacement for the lost event type of the crypto library's SBUsers unit: the handler that makes the
// user object a storage loads into.
namespace SBUsers
{
	public delegate TElCustomUser TSBOnCreateNewUserEvent();
}
