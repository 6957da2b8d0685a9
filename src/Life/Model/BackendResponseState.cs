/*
 * Backend outcomes use HTTP-style numbers: 200 for OK, 400 for Error, and 0 for Unknown.
 */
namespace Life.Model
{
	public enum BackendResponseState
	{
		Unknown=0,
		OK = 200,
		Error = 400
	}
}
