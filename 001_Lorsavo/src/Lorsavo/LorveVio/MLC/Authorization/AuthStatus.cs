/*
 * Result codes for a login attempt and for a user-files request.
 */
namespace Lorsavo.LorveVio.MLC.Authorization
{
	public enum AuthRequestStatus
	{
		LoginSuccessful = 0,
		InvalidUserOrPassword = 1,
		MissingRight = 2,
		ServerError = 3
	}

	public enum UserFilesRequestStatus
	{
		OK = 0,
		NOk = 1
	}
}
