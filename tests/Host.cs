/*
 * Supplies the host-side helpers the tool tests share. It writes point files in the plain-text
 * layout that MG4PointReader parses, builds tool parameter arrays from text, validates and runs a
 * tool, and reads messages, rows, shape points and field values back. Tests usually call them in
 * this order: WritePoints, Values, Run, then Texts, Rows, Points and Field on the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;

namespace MG4ArcGISTests
{
    /// <summary>Does the host's part for the tests: point files, parameter values, runs and their output.</summary>
    internal static class Host
    {
        public const string Utm10N = "PROJCS[\"NAD_1983_UTM_Zone_10N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-123.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        public const string Wgs84 = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";

        public static string NewFolder()
        {
            // A GUID in the name gives each call its own folder, so outputs from different tests
            // never collide.
            string folder = Path.Combine(Path.GetTempPath(), "mg4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Points on a grid, X Y Z, with Z rising along both axes.</summary>
        public static List<double[]> Grid(double x0, double y0, int columns, int rows, double step)
        {
            // Point i sits at column i % columns and row i / columns. For example, with 3 columns,
            // i = 4 is column 1, row 1, so the point is (x0 + step, y0 + step, 10.11).
            return Enumerable.Range(0, columns * rows)
                .Select(i => new[] { x0 + step * (i % columns), y0 + step * (i / columns), 10 + 0.1 * (i % columns) + 0.01 * (i / columns) })
                .ToList();
        }

        /// <summary>Writes a stand-in point file: the channels line, then each point's values in that order.</summary>
        public static string WritePoints(string folder, string name, string channels, IEnumerable<double[]> points, string wkt = null)
        {
            // The leading "#" line is skipped by the reader. The WKT line has to come before the
            // channels line, because the reader looks for WKT only until it has read its channels.
            List<string> lines = new List<string> { "# test points" };
            if (wkt != null)
                lines.Add("WKT " + wkt);
            lines.Add(channels);
            // The "R" format with the invariant culture writes each double so it parses back to
            // the same value, which lets tests compare bounds exactly.
            lines.AddRange(points.Select(p => string.Join(" ", p.Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>The function's ParameterInfo as the value array, each text set as the host does; "#" leaves a value as it is.</summary>
        public static IArray Values(IGPFunction function, params string[] texts)
        {
            // Texts are applied by position, so text i sets parameter i; the same array is handed
            // back and given to Validate and Execute.
            IArray values = function.ParameterInfo;
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] != "#")
                    ((IGPParameter)values.get_Element(i)).Value.SetAsText(texts[i]);
            }
            return values;
        }

        /// <summary>Validates the values, as the host does before a run, and hands back the run's messages.</summary>
        public static GPMessagesClass Run(IGPFunction function, IArray values, IGPEnvironmentManager environment, Action<IArray, GPMessagesClass> execute)
        {
            // Validate's messages are cast to a single message to test for an error, so any
            // validation failure stops the test before the run.
            Assert.False(((IGPMessage)function.Validate(values, true, environment)).IsError());
            GPMessagesClass messages = new GPMessagesClass();
            execute(values, messages);
            return messages;
        }

        public static List<string> Texts(IGPMessages messages, esriGPMessageType type)
        {
            // Messages keep their original order after filtering by type, so tests can compare
            // whole sequences.
            return Enumerable.Range(0, messages.Count).Select(messages.GetMessage).Where(m => m.Type == type).Select(m => m.Description).ToList();
        }

        public static IGPValue FeatureClassValue(string catalogPath)
        {
            return new DEFeatureClassTypeClass().CreateValue(catalogPath);
        }

        public static List<IFeature> Rows(string catalogPath)
        {
            // A null filter returns every row. Recycling is off so that each feature is its own
            // object and stays valid once stored in the list.
            IFeatureCursor cursor = ((IFeatureClass)new GPUtilitiesClass().OpenDataset(FeatureClassValue(catalogPath))).Search(null, false);
            List<IFeature> rows = new List<IFeature>();
            for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                rows.Add(feature);
            return rows;
        }

        /// <summary>The points of a row's shape.</summary>
        public static List<IPoint> Points(IFeature row)
        {
            // The cast serves both polygon footprints and multipoint tiles.
            IPointCollection points = (IPointCollection)row.Shape;
            return Enumerable.Range(0, points.PointCount).Select(points.get_Point).ToList();
        }

        public static object Field(IFeature feature, string name)
        {
            return feature.get_Value(feature.Fields.FindField(name));
        }
    }
}
