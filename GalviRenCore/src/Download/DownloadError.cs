/*
 * Five download outcomes: success, error, unknown, timeout, and not found.
 */
namespace GalviRen.Core.Download
{
	enum DownloadError
	{
		Succeeded,
		Error,
		Unknown,
		Timeout,
		NotFound
	}
}
