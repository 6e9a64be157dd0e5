// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ source)
        {
            return new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        }

        public XYZ Subtract(XYZ source)
        {
            return new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        }

        public XYZ Multiply(double value)
        {
            return new XYZ(X * value, Y * value, Z * value);
        }

        public double DotProduct(XYZ source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        public double GetLength()
        {
            return Math.Sqrt(DotProduct(this));
        }

        public XYZ Normalize()
        {
            double length = GetLength();
            return length < 1e-12 ? new XYZ(0, 0, 0) : Multiply(1.0 / length);
        }

        public double DistanceTo(XYZ source)
        {
            return Subtract(source).GetLength();
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return DistanceTo(source) < 1e-9;
        }

        internal XYZ Cross(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal;
            Origin = origin;
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            return new Plane(normal.Normalize(), origin);
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = new XYZ(0, 0, 0);
        public XYZ Max { get; set; } = new XYZ(0, 0, 0);
    }

    public abstract class Curve
    {
        private readonly XYZ[] endPoints;

        internal Curve(XYZ end0, XYZ end1)
        {
            endPoints = new[] { end0, end1 };
        }

        public XYZ GetEndPoint(int index)
        {
            return endPoints[index];
        }
    }

    public class Line : Curve
    {
        private Line(XYZ end0, XYZ end1)
            : base(end0, end1)
        {
        }

        /// <summary>
        /// Revit throws when the two points are closer than its short-curve tolerance; this stub
        /// builds a line from any two points, equal ones included.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            return new Line(endpoint1, endpoint2);
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        internal CurveLoop(IEnumerable<Curve> curves)
        {
            this.curves.AddRange(curves);
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
