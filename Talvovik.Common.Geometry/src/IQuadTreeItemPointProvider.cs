/*
 * Supplies the 2D point at which an item of type T sits.
 */
namespace Talvovik.Common.Geometry
{
    public interface IQuadTreeItemPointProvider<T>
    {
        System.Drawing.PointF GetPoint(T item);
    }

}
