// Stand-in for the GIS host's object model, namespace ESRI.ArcGIS.Geometry: points, envelopes,
// polygons, multipoints and spatial references. Coordinates are projected with ProjNET. Not the
// host; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryPoint,
        esriGeometryMultipoint,
        esriGeometryPolygon,
        esriGeometryEnvelope,
        esriGeometryMultiPatch,
    }

    #region Spatial references
    public interface ISpatialReference
    {
        string Name { get; }
    }

    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
        void SetDefaultXYResolution();
        void SetDefaultZResolution();
    }

    public interface ISpatialReferenceTolerance
    {
        void SetDefaultXYTolerance();
        void SetDefaultZTolerance();
    }

    public interface IUnknownCoordinateSystem : ISpatialReference
    {
    }

    public interface ISpatialReferenceFactory
    {
        void CreateESRISpatialReference(string wkt, out ISpatialReference spatialReference, out int bytesRead);
    }

    /// <summary>A spatial reference; resolution and tolerance are not modelled, so their setters do nothing.</summary>
    public abstract class SpatialReferenceBase : ISpatialReference, ISpatialReferenceResolution, ISpatialReferenceTolerance
    {
        public abstract string Name { get; }

        public void ConstructFromHorizon() { }
        public void SetDefaultXYResolution() { }
        public void SetDefaultZResolution() { }
        public void SetDefaultXYTolerance() { }
        public void SetDefaultZTolerance() { }
    }

    public class UnknownCoordinateSystemClass : SpatialReferenceBase, IUnknownCoordinateSystem
    {
        public override string Name
        {
            get { return "Unknown"; }
        }
    }

    /// <summary>A coordinate system parsed from its WKT by ProjNET, named after it.</summary>
    internal class WktSpatialReference : SpatialReferenceBase
    {
        internal readonly string Wkt;
        internal readonly CoordinateSystem CoordinateSystem;

        internal WktSpatialReference(string wkt)
        {
            Wkt = wkt;
            CoordinateSystem = (CoordinateSystem)CoordinateSystemWktReader.Parse(wkt);
        }

        public override string Name
        {
            get { return CoordinateSystem.Name; }
        }
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        public void CreateESRISpatialReference(string wkt, out ISpatialReference spatialReference, out int bytesRead)
        {
            spatialReference = new WktSpatialReference(wkt);
            bytesRead = wkt.Length;
        }
    }
    #endregion

    #region Geometries
    public interface IGeometry
    {
        ISpatialReference SpatialReference { get; set; }
        bool IsEmpty { get; }
        esriGeometryType GeometryType { get; }
        IEnvelope Envelope { get; }
        void Project(ISpatialReference spatialReference);
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        void PutCoords(double xMin, double yMin, double xMax, double yMax);
        double XMin { get; }
        double XMax { get; }
        double YMin { get; }
        double YMax { get; }
        double ZMin { get; set; }
        double ZMax { get; set; }
        IPoint UpperRight { get; }
        IPoint LowerRight { get; }
        IPoint LowerLeft { get; }
        IPoint UpperLeft { get; }
    }

    public interface IArea
    {
        double Area { get; }
    }

    public interface IRelationalOperator
    {
        bool Disjoint(IGeometry other);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int index);
        void AddPoint(IPoint point, ref object before, ref object after);
    }

    public interface IPointCollection4 : IPointCollection
    {
    }

    public interface IPolygon : IGeometry
    {
        void Close();
    }

    public struct WKSPointZ
    {
        public double X;
        public double Y;
        public double Z;
    }

    public interface IGeometryBridge2
    {
        void AddWKSPointZs(IPointCollection4 pointCollection, ref WKSPointZ[] points);
    }

    public interface IExtrude
    {
        IGeometry ExtrudeFromTo(double fromZ, double toZ, IGeometry geometry);
    }

    /// <summary>
    /// Project transforms the coordinates with ProjNET from the geometry's own spatial reference to
    /// the one given; where either is not a parsed coordinate system, they stay as they are.
    /// </summary>
    public abstract class GeometryBase : IGeometry
    {
        public ISpatialReference SpatialReference { get; set; }
        public abstract bool IsEmpty { get; }
        public abstract esriGeometryType GeometryType { get; }
        public abstract IEnvelope Envelope { get; }

        public void Project(ISpatialReference spatialReference)
        {
            WktSpatialReference from = SpatialReference as WktSpatialReference;
            WktSpatialReference to = spatialReference as WktSpatialReference;
            if (from != null && to != null)
            {
                Transform(new CoordinateTransformationFactory().CreateFromCoordinateSystems(from.CoordinateSystem, to.CoordinateSystem).MathTransform);
            }
            SpatialReference = spatialReference;
        }

        internal abstract void Transform(MathTransform transform);
    }

    public class PointClass : GeometryBase, IPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// A point is never empty in this stub, and its coordinates start at zero; in ArcObjects a
        /// new point is empty, with NaN coordinates, until X and Y are set.
        /// </summary>
        public override bool IsEmpty
        {
            get { return false; }
        }

        public override esriGeometryType GeometryType
        {
            get { return esriGeometryType.esriGeometryPoint; }
        }

        public override IEnvelope Envelope
        {
            get { return EnvelopeClass.Around(new IPoint[] { this }, SpatialReference); }
        }

        internal override void Transform(MathTransform transform)
        {
            double x = X, y = Y;
            transform.Transform(ref x, ref y);
            X = x;
            Y = y;
        }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope, IArea, IRelationalOperator
    {
        private bool _isEmpty = true;

        public double XMin { get; private set; }
        public double XMax { get; private set; }
        public double YMin { get; private set; }
        public double YMax { get; private set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }

        public void PutCoords(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = Math.Min(xMin, xMax);
            XMax = Math.Max(xMin, xMax);
            YMin = Math.Min(yMin, yMax);
            YMax = Math.Max(yMin, yMax);
            _isEmpty = false;
        }

        internal static IEnvelope Around(IEnumerable<IPoint> points, ISpatialReference spatialReference)
        {
            EnvelopeClass envelope = new EnvelopeClass();
            envelope.SpatialReference = spatialReference;
            if (points.Any())
            {
                envelope.PutCoords(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
                envelope.ZMin = points.Min(p => p.Z);
                envelope.ZMax = points.Max(p => p.Z);
            }
            return envelope;
        }

        public IPoint UpperRight { get { return Corner(XMax, YMax); } }
        public IPoint LowerRight { get { return Corner(XMax, YMin); } }
        public IPoint LowerLeft { get { return Corner(XMin, YMin); } }
        public IPoint UpperLeft { get { return Corner(XMin, YMax); } }

        private IPoint Corner(double x, double y)
        {
            PointClass point = new PointClass();
            point.X = x;
            point.Y = y;
            point.SpatialReference = SpatialReference;
            return point;
        }

        public double Area
        {
            get { return _isEmpty ? 0.0 : (XMax - XMin) * (YMax - YMin); }
        }

        public bool Disjoint(IGeometry other)
        {
            IEnvelope e = other.Envelope;
            return IsEmpty || e.IsEmpty || e.XMin > XMax || e.XMax < XMin || e.YMin > YMax || e.YMax < YMin;
        }

        public override bool IsEmpty
        {
            get { return _isEmpty; }
        }

        public override esriGeometryType GeometryType
        {
            get { return esriGeometryType.esriGeometryEnvelope; }
        }

        /// <summary>
        /// Gives this envelope itself, so a caller that changes the result changes the envelope;
        /// ArcObjects gives a copy.
        /// </summary>
        public override IEnvelope Envelope
        {
            get { return this; }
        }

        internal override void Transform(MathTransform transform)
        {
            PointClass lowerLeft = (PointClass)LowerLeft, upperRight = (PointClass)UpperRight;
            lowerLeft.Transform(transform);
            upperRight.Transform(transform);
            PutCoords(lowerLeft.X, lowerLeft.Y, upperRight.X, upperRight.Y);
        }
    }

    /// <summary>A geometry made of a list of points.</summary>
    public abstract class PointCollectionBase : GeometryBase, IPointCollection4
    {
        protected readonly List<IPoint> Points = new List<IPoint>();

        public int PointCount
        {
            get { return Points.Count; }
        }

        public IPoint get_Point(int index)
        {
            return Points[index];
        }

        /// <summary>
        /// The point always goes at the end because before and after are ignored; ArcObjects
        /// inserts it ahead of or behind whichever index is given.
        /// </summary>
        public void AddPoint(IPoint point, ref object before, ref object after)
        {
            Points.Add(point);
        }

        public override bool IsEmpty
        {
            get { return Points.Count == 0; }
        }

        public override IEnvelope Envelope
        {
            get { return EnvelopeClass.Around(Points, SpatialReference); }
        }

        internal override void Transform(MathTransform transform)
        {
            foreach (IPoint point in Points)
                ((GeometryBase)point).Transform(transform);
        }
    }

    public class PolygonClass : PointCollectionBase, IPolygon
    {
        /// <summary>Repeats the first point at the end, so that the ring is closed.</summary>
        public void Close()
        {
            if (Points.Count > 0 && (Points[0].X != Points[Points.Count - 1].X || Points[0].Y != Points[Points.Count - 1].Y))
            {
                PointClass first = new PointClass();
                first.X = Points[0].X;
                first.Y = Points[0].Y;
                first.Z = Points[0].Z;
                Points.Add(first);
            }
        }

        public override esriGeometryType GeometryType
        {
            get { return esriGeometryType.esriGeometryPolygon; }
        }
    }

    public class MultipointClass : PointCollectionBase
    {
        public bool ZAware { get; set; }
        public bool MAware { get; set; }

        public override esriGeometryType GeometryType
        {
            get { return esriGeometryType.esriGeometryMultipoint; }
        }
    }

    /// <summary>Adds point structures to collections; extrusion is not in the stand-in.</summary>
    public class GeometryEnvironmentClass : IGeometryBridge2, IExtrude
    {
        public void AddWKSPointZs(IPointCollection4 pointCollection, ref WKSPointZ[] points)
        {
            object missing = Type.Missing;
            foreach (WKSPointZ p in points)
            {
                PointClass point = new PointClass();
                point.X = p.X;
                point.Y = p.Y;
                point.Z = p.Z;
                pointCollection.AddPoint(point, ref missing, ref missing);
            }
        }

        /// <summary>
        /// Every call throws; ArcObjects returns the geometry extruded between the two heights, as
        /// a multipatch for a polygon.
        /// </summary>
        public IGeometry ExtrudeFromTo(double fromZ, double toZ, IGeometry geometry)
        {
            throw new COMException("The stand-in geometry environment lacks IExtrude.");
        }
    }
    #endregion
}
