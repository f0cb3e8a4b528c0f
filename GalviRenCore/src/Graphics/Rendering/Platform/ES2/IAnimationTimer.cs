/*
 * Raises RenderFrame with an int argument; Start takes a run-once flag.
 */
using System;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	public interface IAnimationTimer
	{
		event Action<int> RenderFrame;
		void Start(bool once);
		void Stop();
	}
}
