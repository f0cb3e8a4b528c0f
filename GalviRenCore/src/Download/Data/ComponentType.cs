/*
 * Two component kinds, assembly and part, fixed at values 0 and 1.
 */
namespace GalviRen.Core.Download.Data
{
	public enum ComponentType
	{
		Assembly = 0,
		Part = 1,
	}
}
