/*
 * Three mesh layouts; List, Indexed and Strip take values 0, 1, 2.
 */
namespace GalviRen.Core.Graphics.Scene
{
    public enum MeshFormat
    {
        List,
        Indexed,
        Strip
    }
}
