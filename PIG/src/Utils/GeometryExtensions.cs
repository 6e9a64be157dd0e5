using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace PIG.Utils
{
    /// <summary>
    /// Point helpers PIGCropView sizes a view's crop box with.
    /// </summary>
    public static class GeometryExtensions
    {
        /// <summary>
        /// The point moved along the plane's normal onto the plane.
        /// </summary>
        public static XYZ Project(this XYZ point, Plane plane)
        {
            XYZ normal = plane.Normal.Normalize();
            return point.Subtract(normal.Multiply(point.Subtract(plane.Origin).DotProduct(normal)));
        }

        public static XYZ GetCentroid(this IList<XYZ> points)
        {
            return new XYZ(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
        }

        /// <summary>
        /// The eight corners of the element's bounding box in the view, or null when it has none.
        /// </summary>
        public static IList<XYZ> GetBoundingPoints(this Element element, View view)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(view);
            if (box == null)
                return null;

            return new List<XYZ>()
            {
                new XYZ(box.Min.X, box.Min.Y, box.Min.Z), new XYZ(box.Max.X, box.Min.Y, box.Min.Z),
                new XYZ(box.Min.X, box.Max.Y, box.Min.Z), new XYZ(box.Max.X, box.Max.Y, box.Min.Z),
                new XYZ(box.Min.X, box.Min.Y, box.Max.Z), new XYZ(box.Max.X, box.Min.Y, box.Max.Z),
                new XYZ(box.Min.X, box.Max.Y, box.Max.Z), new XYZ(box.Max.X, box.Max.Y, box.Max.Z),
            };
        }
    }
}
