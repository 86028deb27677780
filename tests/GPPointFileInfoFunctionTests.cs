/*
 * Tests the point file information tool. It runs the tool's licensed work directly, checks the
 * licence selection separately with a fake licence service, and asserts on the footprint rows,
 * field values, messages and the spacing output. Each test gets a fresh temp folder and
 * environment manager, since xUnit builds a new instance of the class for each test. Runs that
 * share a test share the environment, so settings made between runs carry over to the following
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;
using GPException = MG4ArcGIS.GPException;
using GPPointFileInfoFunction = MG4ArcGIS.GPPointFileInfoFunction;
using LicensedProducts = MG4ArcGIS.LicensedProducts;

namespace MG4ArcGISTests
{
    public class GPPointFileInfoFunctionTests
    {
        private readonly string _folder = Host.NewFolder();
        private readonly GPEnvironmentManagerClass _environment = new GPEnvironmentManagerClass();

        /// <summary>Runs the work behind the licence check as the host calls the tool: parameters set as text, Validate, then the run.</summary>
        private GPMessagesClass Run(params string[] texts)
        {
            GPPointFileInfoFunction function = new GPPointFileInfoFunction();
            IArray values = Host.Values(function, texts);
            // ExecuteLicensed is called instead of Execute because, as
            // TheToolStopsAtItsLicenceCheckHere shows, Execute throws at the licence check in this
            // process.
            GPMessagesClass messages = Host.Run(function, values, _environment, (v, m) => function.ExecuteLicensed(v, null, _environment, m));
            // Parameter 5 is read back after the run as a double; the footprint test compares it
            // with the smallest per-file spacing.
            LastSpacing = ((IGPDouble)((IGPParameter)values.get_Element(5)).Value).Value;
            return messages;
        }

        private double LastSpacing { get; set; }

        private void SetEnvironment(string name, string text)
        {
            _environment.FindEnvironment(name).Value.SetAsText(text);
        }

        /// <summary>
        /// Fakes the licence service: only the codes passed in report as available, and Initialize
        /// always succeeds.
        /// </summary>
        private class Licences : IAoInitialize
        {
            private readonly esriLicenseProductCode[] _available;

            public Licences(params esriLicenseProductCode[] available) { _available = available; }

            public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
            {
                return _available.Contains(productCode) ? esriLicenseStatus.esriLicenseAvailable : esriLicenseStatus.esriLicenseNotLicensed;
            }

            public esriLicenseStatus Initialize(esriLicenseProductCode productCode) { return esriLicenseStatus.esriLicenseAvailable; }
            public void Shutdown() { }
        }

        [Fact]
        public void LicensedProductsPicksTheFirstAvailableProductInItsOrderAndThrowsWhenNoneIs()
        {
            esriLicenseProductCode[] order =
            {
                esriLicenseProductCode.esriLicenseProductCodeAdvanced, esriLicenseProductCode.esriLicenseProductCodeStandard,
                esriLicenseProductCode.esriLicenseProductCodeBasic, esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB,
                esriLicenseProductCode.esriLicenseProductCodeEngine,
            };
            // For each i the available codes are the tail of the order, reversed, so the list
            // order differs from the preference order. For example, i = 1 gives Engine,
            // EngineGeoDB, Basic and Standard, and Standard is expected. This shows the choice
            // follows LicensedProducts' own order.
            for (int i = 0; i < order.Length; i++)
                Assert.Equal(order[i], new LicensedProducts(new Licences(order.Skip(i).Reverse().ToArray())).LicensedProduct);

            // With no product available, the constructor itself throws.
            Assert.Throws<GPException>(() => new LicensedProducts(new Licences()));
        }

        [Fact]
        public void TheToolStopsAtItsLicenceCheckHere()
        {
            GPPointFileInfoFunction function = new GPPointFileInfoFunction();
            string file = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(0, 0, 3, 3, 1.0));
            IArray values = Host.Values(function, file, _folder + "/info");

            // The test expects the check to fail in this process, and Execute to throw rather than
            // report the failure as a message.
            Assert.Contains("Product License Not Found", Assert.Throws<GPException>(() => function.IsLicensed()).Message);
            Assert.Throws<GPException>(() => function.Execute(values, null, _environment, new GPMessagesClass()));
            Assert.False(new GPUtilitiesClass().Exists(Host.FeatureClassValue(_folder + "/info")));
        }

        [Fact]
        public void WritesAFootprintFeaturePerFileAndReportsTheSmallestSpacing()
        {
            // Worked spacings, taken as √(x range × y range ÷ count): grid A spans 1000..1038 by
            // 2000..2018 with 200 points, giving √(38·18/200) ≈ 1.85. Grid B spans 1100..1145 by
            // 2000..2045 with 100 points, giving √(45·45/100) = 4.5.
            List<double[]> pointsA = Host.Grid(1000, 2000, 20, 10, 2.0), pointsB = Host.Grid(1100, 2000, 10, 10, 5.0);
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", pointsA);
            string b = Host.WritePoints(_folder, "b.sid", "X Y Z", pointsB);

            GPMessagesClass messages = Run(a + ";" + b, _folder + "/info");

            Assert.Equal(new[] { "Processing: a.sid [1 / 2]", "Processing: b.sid [2 / 2]" }, Host.Texts(messages, esriGPMessageType.esriGPMessageTypeInformative));
            List<IFeature> rows = Host.Rows(_folder + "/info");
            Assert.Equal(2, rows.Count);
            List<double> spacings = new List<double>();
            foreach (var expected in new[] { new { Name = "a.sid", Points = pointsA }, new { Name = "b.sid", Points = pointsB } })
            {
                // Rows are matched by file name, not by position, so the order in which features
                // come back does not matter.
                IFeature row = rows.Single(r => (string)Host.Field(r, "FileName") == expected.Name);
                double[] x = expected.Points.Select(p => p[0]).ToArray(), y = expected.Points.Select(p => p[1]).ToArray(), z = expected.Points.Select(p => p[2]).ToArray();
                double spacing = Math.Sqrt((x.Max() - x.Min()) * (y.Max() - y.Min()) / expected.Points.Count);
                // Exact equality works because Host.WritePoints writes the doubles in round-trip
                // form, so the file holds exactly these values.
                Assert.Equal(new double[] { expected.Points.Count, spacing, x.Min(), x.Max(), y.Min(), y.Max(), z.Min(), z.Max() },
                    new[] { "Pt_Count", "Pt_Spacing", "X_Min", "X_Max", "Y_Min", "Y_Max", "Z_Min", "Z_Max" }.Select(f => (double)Host.Field(row, f)));
                Assert.Equal(esriGeometryType.esriGeometryPolygon, row.Shape.GeometryType);
                // The footprint polygon's envelope must equal the points' X/Y bounds.
                Assert.Equal(new[] { x.Min(), y.Min(), x.Max(), y.Max() }, new[] { row.Shape.Envelope.XMin, row.Shape.Envelope.YMin, row.Shape.Envelope.XMax, row.Shape.Envelope.YMax });
                spacings.Add(spacing);
            }
            // The output parameter holds the smaller of the two spacings, about 1.85 from grid A.
            Assert.Equal(spacings.Min(), LastSpacing);
        }

        [Fact]
        public void AMissingInputFileIsAnErrorAndWritesNoOutput()
        {
            GPMessagesClass messages = Run(_folder + "/missing.sid", _folder + "/info");

            Assert.Contains(Host.Texts(messages, esriGPMessageType.esriGPMessageTypeError), m => m.Contains("Input File Does Not Exist"));
            // Exists on the feature class value shows that no output was created at all, not just
            // that it was left empty.
            Assert.False(new GPUtilitiesClass().Exists(Host.FeatureClassValue(_folder + "/info")));
        }

        [Fact]
        public void AFileDisjointFromTheExtentEnvironmentWarnsAndTheOtherIsWritten()
        {
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(0, 0, 5, 5, 1.0));
            string b = Host.WritePoints(_folder, "b.sid", "X Y Z", Host.Grid(100, 100, 5, 5, 1.0));
            // Grid a spans 0..4 and lies inside this extent; grid b spans 100..104 and lies
            // outside it.
            SetEnvironment("extent", "-10 -10 10 10");

            GPMessagesClass messages = Run(a + ";" + b, _folder + "/info");

            Assert.Contains(Host.Texts(messages, esriGPMessageType.esriGPMessageTypeWarning), m => m.Contains("Envelope Does Not Intersect Extent"));
            Assert.Equal(new object[] { "a.sid" }, Host.Rows(_folder + "/info").Select(r => Host.Field(r, "FileName")));
        }

        [Fact]
        public void AnExistingOutputIsAnErrorUnlessOverwriteOutputIsOn()
        {
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(0, 0, 5, 5, 1.0));
            string b = Host.WritePoints(_folder, "b.sid", "X Y Z", Host.Grid(10, 0, 5, 5, 1.0));
            // The first run creates the output with two rows, so the next run meets an existing
            // feature class.
            Run(a + ";" + b, _folder + "/info");

            GPMessagesClass refused = Run(a, _folder + "/info");
            _environment.OverwriteOutput = true;
            // OverwriteOutput is set on the shared environment, so only this third run sees it.
            GPMessagesClass replaced = Run(a, _folder + "/info");

            Assert.Contains(Host.Texts(refused, esriGPMessageType.esriGPMessageTypeError), m => m.Contains("Output Feature Class Already Exists"));
            Assert.Empty(Host.Texts(replaced, esriGPMessageType.esriGPMessageTypeError));
            // A single row shows the replacing run rewrote the output from file a alone, not added
            // to the old two rows.
            Assert.Single(Host.Rows(_folder + "/info"));
        }

        [Fact]
        public void AnEnabledOutputZFlagConflictsWithTwoDimensionalOutput()
        {
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(0, 0, 5, 5, 1.0));
            SetEnvironment("outputZFlag", "Enabled");

            GPMessagesClass messages = Run(a, _folder + "/info");

            Assert.Contains(Host.Texts(messages, esriGPMessageType.esriGPMessageTypeError), m => m.Contains("Conflicting Input Settings"));
        }

        [Fact]
        public void TheFootprintOfAFileWithWktIsProjectedIntoTheOutputCoordinateSystem()
        {
            // The 5×5 grid at step 100 spans 500000..500400 east and 4100000..4100400 north. The
            // file's WKT line gives its coordinate system, whose central meridian of -123 puts
            // easting 500000 near longitude -123.
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(500000, 4100000, 5, 5, 100.0), Host.Utm10N);
            SetEnvironment("outputCoordinateSystem", Host.Wgs84);

            Run(a, _folder + "/info");

            IFeature row = Host.Rows(_folder + "/info").Single();
            // The X_Min attribute stays in the file's own units; only the shape is projected.
            Assert.Equal(500000.0, (double)Host.Field(row, "X_Min"));
            Assert.All(Host.Points(row), p =>
            {
                Assert.InRange(p.X, -123.01, -122.99);
                Assert.InRange(p.Y, 37.0, 37.1);
            });
        }

        [Fact]
        public void AFileWithoutWktLeavesTheInputUnknownAndTheFootprintUnprojected()
        {
            // This file has no WKT line, so with the same output setting the shape keeps the
            // file's own coordinates.
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(500000, 4100000, 5, 5, 100.0));
            SetEnvironment("outputCoordinateSystem", Host.Wgs84);

            Run(a, _folder + "/info");

            Assert.All(Host.Points(Host.Rows(_folder + "/info").Single()), p =>
            {
                Assert.InRange(p.X, 500000.0, 500400.0);
                Assert.InRange(p.Y, 4100000.0, 4100400.0);
            });
        }
    }
}
