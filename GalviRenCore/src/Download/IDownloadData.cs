/*
 * Reads one downloaded payload as text or as two byte-array forms.
 */
namespace GalviRen.Core.Download
{
	interface IDownloadData
	{
		string AsString();
		byte[] AsBlob();
		byte[] AsArrayBuffer();
	}
}
