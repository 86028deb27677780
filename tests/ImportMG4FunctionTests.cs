/*
 * Tests the MrSID import tool through the host's order of calls: parameters set as text, Validate,
 * then Execute. Point files are written with extra channels where needed, and the tests check the
 * multipoint rows that result. The cases cover tiling, class and return filtering, a per-tile
 * point limit, a file lacking a needed channel, validation errors and cancellation. One test
 * drives LidarMultiPointBuilder directly and caps its loop so that a builder that never ends still
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;
using ImportMG4Function = MG4ArcGIS.ImportMG4Function;
using LidarMultiPointBuilder = MG4ArcGIS.LidarMultiPointBuilder;

namespace MG4ArcGISTests
{
    public class ImportMG4FunctionTests
    {
        private readonly string _folder = Host.NewFolder();

        /// <summary>Runs the tool as the host does: parameters set as text, Validate, then Execute.</summary>
        private GPMessagesClass Import(ITrackCancel trackCancel, params string[] texts)
        {
            ImportMG4Function function = new ImportMG4Function();
            IGPEnvironmentManager environment = new GPEnvironmentManagerClass();
            // A null trackCancel is passed for ordinary runs; only ACancelledRunImportsNoFile
            // supplies one.
            return Host.Run(function, Host.Values(function, texts), environment, (values, messages) => function.Execute(values, trackCancel, environment, messages));
        }

        [Fact]
        public void ImportsTwoFilesIntoOneMultipointFeatureClassOneTileAFeature()
        {
            // Both files start at the same corner, so one grid of tiles covers both.
            string a = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(1000, 5000, 20, 20, 3.0));
            string b = Host.WritePoints(_folder, "b.sid", "X Y Z", Host.Grid(1000, 5000, 15, 20, 3.0));
            string output = _folder + "/multipoints";

            // The third text is the spacing parameter, here 0.1.
            GPMessagesClass messages = Import(null, a + ";" + b, output, "0.1");

            Assert.Empty(Host.Texts(messages, esriGPMessageType.esriGPMessageTypeError));
            Assert.Equal(new[] { "Imported: a.sid [400 points read, 400 points written]", "Imported: b.sid [300 points read, 300 points written]" },
                Host.Texts(messages, esriGPMessageType.esriGPMessageTypeInformative));
            List<IFeature> rows = Host.Rows(output);
            Assert.Equal(700, rows.Sum(r => (int)Host.Field(r, "PointCount")));
            // The tile side is spacing × √50000, here about 22.36, so grid a's 57 units at step 3
            // span three columns and three rows of tiles from the corner at (1000, 5000).
            double tileSide = 0.1 * Math.Sqrt(50000);
            Assert.All(rows, row =>
            {
                Assert.Equal(esriGeometryType.esriGeometryMultipoint, row.Shape.GeometryType);
                List<IPoint> points = Host.Points(row);
                Assert.NotEmpty(points);
                Assert.Equal(points.Count, (int)Host.Field(row, "PointCount"));
                // All points in a row must fall in one grid cell measured from the shared corner,
                // which confirms there is one tile per feature.
                Assert.Single(points.Select(p => Math.Floor((p.X - 1000) / tileSide) + "," + Math.Floor((p.Y - 5000) / tileSide)).Distinct());
            });
        }

        [Theory]
        [InlineData("2;5", "ANY_RETURNS")]
        [InlineData("#", "1;3")]
        [InlineData("#", "LAST_RETURNS")]
        [InlineData("#", "LAST_RETURNS;1")]
        [InlineData("1", "2;LAST_RETURNS")]
        public void KeepsOnlyThePointsOfTheClassesAndReturnsAskedFor(string classCodes, string returns)
        {
            // Each point's Z tells its ClassId, ReturnNum and NumReturns, so the points written tell which were kept.
            List<double[]> points = Enumerable.Range(0, 81).Select(i =>
            {
                // Worked case: i = 13 gives ClassId [1,2,5][1] = 2, NumReturns 1 + 4 % 3 = 2 and
                // ReturnNum 1 + 1 % 2 = 2, so Z is 222 at X 3, Y 1.
                double classId = new[] { 1, 2, 5 }[i % 3], numReturns = 1 + i / 3 % 3, returnNum = 1 + i / 9 % numReturns;
                return new[] { i % 10, i / 10, classId * 100 + returnNum * 10 + numReturns, classId, returnNum, numReturns };
            }).ToList();
            string file = Host.WritePoints(_folder, "classes.sid", "X Y Z ClassId ReturnNum NumReturns", points);

            // "#" leaves the class codes parameter as it is, so those cases filter only on
            // returns.
            Import(null, file, _folder + "/filtered", "1", classCodes, returns);

            // The expected set is recomputed from the points. "#" keeps every class; ANY_RETURNS
            // keeps any return; LAST_RETURNS keeps points whose ReturnNum equals NumReturns; a
            // number keeps that exact return. A point is kept if any entry matches.
            string[] codes = classCodes.Split(';'), wanted = returns.Split(';');
            IEnumerable<double> kept = points
                .Where(p => classCodes == "#" || codes.Contains(p[3].ToString(CultureInfo.InvariantCulture)))
                .Where(p => wanted.Any(r => r == "ANY_RETURNS" || (r == "LAST_RETURNS" ? p[4] == p[5] : r == p[4].ToString(CultureInfo.InvariantCulture))))
                .Select(p => p[2]);
            // Both sides are sorted lists of Z values, so the comparison ignores feature order and
            // still counts repeated Z values.
            Assert.Equal(kept.OrderBy(z => z), Host.Rows(_folder + "/filtered").SelectMany(Host.Points).Select(p => p.Z).OrderBy(z => z));
        }

        [Fact]
        public void ClassCodesOnAFileWithoutClassIdAreAnErrorAndTheNextFileIsImported()
        {
            string noClass = Host.WritePoints(_folder, "noclass.sid", "X Y Z", Host.Grid(0, 0, 5, 5, 1.0));
            // Every point in this file gets ClassId 2, which matches the requested code "2", so
            // all 16 points should be written.
            string withClass = Host.WritePoints(_folder, "class.sid", "X Y Z ClassId", Host.Grid(0, 0, 4, 4, 1.0).Select(p => p.Concat(new[] { 2.0 }).ToArray()));

            GPMessagesClass messages = Import(null, noClass + ";" + withClass, _folder + "/classes", "1", "2");

            Assert.Contains(Host.Texts(messages, esriGPMessageType.esriGPMessageTypeError), m => m.Contains("this MrSID file has no Classification field"));
            // The error on the first file does not stop the run: the second file's 16 points are
            // still written.
            Assert.Equal(16, Host.Rows(_folder + "/classes").Sum(r => (int)Host.Field(r, "PointCount")));
        }

        [Theory]
        [InlineData(200, false)]
        [InlineData(317, true)]
        public void ATileTakesItsNominalPointsAndMoreThanTwiceThatIsAnError(int side, bool tooMany)
        {
            // At spacing 1 a tile's side is about 223.6, so each grid lies in one tile: 40000 or 100489 points.
            string dense = Host.WritePoints(_folder, "dense.sid", "X Y Z", Host.Grid(0, 0, side, side, 0.5));

            // By the test's name, a tile's nominal count at spacing 1 is (√50000)² = 50000 points,
            // so the limit is 100000. This lets 40000 through and rejects 100489.
            GPMessagesClass messages = Import(null, dense, _folder + "/dense", "1");

            Assert.Equal(tooMany, Host.Texts(messages, esriGPMessageType.esriGPMessageTypeError).Any(m => m.Contains("has too many points and can not be added")));
            // The too-dense file writes nothing, not a partial tile.
            Assert.Equal(tooMany ? 0 : side * side, Host.Rows(_folder + "/dense").Sum(r => (int)Host.Field(r, "PointCount")));
        }

        [Theory]
        [InlineData(0.0, 1.0)]
        [InlineData(1.0, 0.0)]
        public void PointsOnOneLineMakeOneRowOrColumnOfTilesAndEnd(double dx, double dy)
        {
            string line = Host.WritePoints(_folder, "line.sid", "X Y Z", Enumerable.Range(0, 1000).Select(i => new[] { 10 + dx * i, 20 + dy * i, 1.0 }));
            // The builder is driven directly, with spacing 1 and the flag arguments as given, so
            // the tiles it hands out can be counted.
            LidarMultiPointBuilder builder = new LidarMultiPointBuilder(line, null, 1, null, null, true);

            // 999 units at a tile side of about 223.6 make five tiles; the cap stops a builder that never ends.
            List<int> counts = new List<int>();
            for (IPointCollection tile; counts.Count < 100 && (tile = builder.GetNextMultipointClass()) != null; )
                counts.Add(tile.PointCount);

            Assert.Equal(5, counts.Count);
            // The five tiles' counts must add up to all 1000 points, which shows none are lost or
            // counted twice at tile edges.
            Assert.Equal(1000, counts.Sum());
        }

        [Fact]
        public void ValidateGivesAnErrorForAZeroSpacingAndForNoInputFile()
        {
            ImportMG4Function function = new ImportMG4Function();
            IGPEnvironmentManager environment = new GPEnvironmentManagerClass();

            IGPMessages zeroSpacing = function.Validate(Host.Values(function, "a.sid", _folder + "/out", "0"), true, environment);
            IGPMessages noInput = function.Validate(Host.Values(function, "#", _folder + "/out", "1"), true, environment);

            // Validate returns one message per parameter: input, output and spacing. Here only the
            // spacing, at position 2, is in error.
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => zeroSpacing.GetMessage(i).IsError()));
            Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => noInput.GetMessage(i).IsError()));
        }

        private class Cancelled : ITrackCancel
        {
            /// <summary>
            /// Continue returns false, which asks the tool to stop at its first check.
            /// </summary>
            public bool Continue() { return false; }
            public void Cancel() { }
        }

        [Fact]
        public void ACancelledRunImportsNoFile()
        {
            string file = Host.WritePoints(_folder, "a.sid", "X Y Z", Host.Grid(0, 0, 5, 5, 1.0));

            Import(new Cancelled(), file, _folder + "/cancelled", "1");

            // Rows opens the output, so the test expects the feature class to exist but hold no
            // rows.
            Assert.Empty(Host.Rows(_folder + "/cancelled"));
        }
    }
}
