/*
 * Plain holder for a scene's name, bounds, appearances, instances and binary flag.
 */
namespace GalviRen.Core.Download.Data
{
    public class SceneFile
    {
        public bool Binary;

        public string Name;

        public float[] BoundingBox;

        public ComponentMaterial[] Appearances;

        public ComponentInstance[] Instances;
	}
}
