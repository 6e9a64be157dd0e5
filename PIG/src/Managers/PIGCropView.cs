using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using PIG.Utils;

namespace PIG.Managers
{
   public static class PIGCropView
    {
        /// <summary>
        /// cropExpandPercent is a percentage of the content size. Example: a size of 2 at 150 gives
        /// a half-width of 3.
        /// </summary>
        public static void Crop(View view, double cropExpandPercent)
        {
            view.CropBoxVisible = true;
            view.CropBoxActive = true;
            // Assumes a rectangular crop loop, so the first and third curve start points are
            // opposite corners.
            CurveLoop axisAlignedRectangle = view.GetCropRegionShapeManager().GetCropShape()[0];
            Plane plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);

            //Calculate crop size

            double size = PIGCropView.GetCropViewSize(view);

            size *= cropExpandPercent / 100;

            List<XYZ> pts = new List<XYZ>();
            foreach (Curve curve in axisAlignedRectangle)
            {
                pts.Add(curve.GetEndPoint(0));
            }

            XYZ halfv = pts[2].Subtract(pts[0]).Multiply(.5);
            XYZ cropCentre = pts[0].Add(halfv).Project(plane);

            // Centres the square crop on the current crop centre. The crop box is in view
            // coordinates (X right, Y up), so the offset from the view origin is taken along those
            // directions. The huge Z range keeps depth from clipping anything.
            XYZ viewOriginFix = view.Origin.Subtract(cropCentre);
            viewOriginFix = new XYZ(viewOriginFix.DotProduct(view.RightDirection), viewOriginFix.DotProduct(view.UpDirection), 0);

            // The view's own crop box keeps its transform.
            BoundingBoxXYZ boundingBoxXYZ = view.CropBox;
            boundingBoxXYZ.Min = new XYZ(-size, -size, -99999).Subtract(viewOriginFix);
            boundingBoxXYZ.Max = new XYZ(size, size, 99999).Subtract(viewOriginFix);

            view.CropBox = boundingBoxXYZ;
            view.CropBoxVisible = false;
        }

        /// <summary>
        /// Returns 1 when fewer than two points are found. Otherwise it returns the larger
        /// projected extent along the up and right directions.
        /// </summary>
        public static double GetCropViewSize(View view)
        {
            Document doc = view.Document;

            LogicalOrFilter filter = new LogicalOrFilter(
                new List<ElementFilter>()
            {
                new ElementClassFilter(typeof(FamilyInstance)),
                new ElementClassFilter(typeof(GenericForm)),
                new ElementClassFilter(typeof(CurveElement)),
                new ElementClassFilter(typeof(FilledRegion))
      });
            var fc = new FilteredElementCollector(doc, view.Id)
              .WhereElementIsNotElementType().WherePasses(filter);

            var elements = fc.ToElements();

            List<XYZ> bbpointList = new List<XYZ>();

            foreach (Element el in elements)
            {
                var bbcoords = el.GetBoundingPoints(view);
                if (bbcoords != null)
                    bbpointList.AddRange(bbcoords);
            }

            //Calculation of size

            if (bbpointList.Count <= 1)
                return 1;

            Plane plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);

            var centroid = bbpointList.GetCentroid().Project(plane);

            // The extents are measured along the view's own up and right directions, so they are
            // positive whichever way the view faces.
            double sizeUp = bbpointList.Max(p => p.DotProduct(view.UpDirection)) - bbpointList.Min(p => p.DotProduct(view.UpDirection));
            double sizeRight = bbpointList.Max(p => p.DotProduct(view.RightDirection)) - bbpointList.Min(p => p.DotProduct(view.RightDirection));

            double maxSize = sizeUp > sizeRight ? sizeUp : sizeRight;

            // Both edges are built with the same length maxSize, so A1 equals A2 and the result
            // is maxSize.
            XYZ p1 = centroid.Subtract(view.RightDirection.Multiply(maxSize / 2)).Subtract(view.UpDirection.Multiply(maxSize / 2));
            XYZ p2 = centroid.Add(view.RightDirection.Multiply(maxSize / 2)).Subtract(view.UpDirection.Multiply(maxSize / 2));
            XYZ p3 = centroid.Subtract(view.RightDirection.Multiply(maxSize / 2)).Add(view.UpDirection.Multiply(maxSize / 2));
            XYZ p4 = centroid.Add(view.RightDirection.Multiply(maxSize / 2)).Add(view.UpDirection.Multiply(maxSize / 2));

            double A1 = p1.DistanceTo(p2);
            double A2 = p3.DistanceTo(p4);

            if (A2 > A1)
                return A2;

            return A1;
        }

    }
}
