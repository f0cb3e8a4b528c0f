/*
 * Reports viewport width and height as integers, plus a float ratio.
 */
namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	public interface IViewportManager
	{
		int ViewportWidth { get; }
		int ViewportHeight { get; }
		float ViewportRatio { get; }
	}
}
