// Stand-in for Unity's texture filter modes, which UIWidgets' network images are given.
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
}
