// The start: does the host's part for the toolbox through the stand-ins of stubs/, and no more.
// With no arguments it lists the toolbox's tools; with TOOL value0 value1 ... it runs one tool
// ("#" leaves a parameter as it is; the members of a multi-value are separated by ';').
using System;
using System.Globalization;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;

namespace MG4ArcGISExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The factory is the only entry to the toolbox: it either enumerates the tools by name
            // or creates one tool, and every later step runs through that tool's interface.
            IGPFunctionFactory factory = new MG4ArcGIS.GPFunctionFactory();
            if (args.Length == 0)
            {
                IEnumGPName names = factory.GetFunctionNames();
                // Next gives null after the last name, which ends the loop; each printed line is
                // the name, display name and category, separated by tabs.
                for (IGPName name = names.Next(); name != null; name = names.Next())
                    Console.WriteLine(name.Name + "\t" + name.DisplayName + "\t" + name.Category);
                return 0;
            }

            IGPFunction function = factory.GetFunction(args[0]);
            // A license check that throws is reported the same way as one that returns false, and
            // both end the run with exit code 1 before any parameter is touched.
            try
            {
                if (!function.IsLicensed())
                {
                    Console.WriteLine(args[0] + " is not licensed.");
                    return 1;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(args[0] + " is not licensed: " + e.Message.Trim());
                return 1;
            }

            IArray values = function.ParameterInfo;
            // Argument i fills parameter i - 1 because args[0] is the tool name; "#" keeps that
            // parameter's own value, so TOOL # 5 sets only the second parameter, from the text
            // "5".
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] != "#")
                    ((IGPParameter)values.get_Element(i - 1)).Value.SetAsText(args[i]);
            }

            IGPEnvironmentManager environment = new GPEnvironmentManagerClass();
            // Validation sees the values set from the command line, and its messages are printed
            // before anything runs; read as one IGPMessage they count as an error when any message
            // is, and then Execute is never called.
            IGPMessages validation = function.Validate(values, true, environment);
            Print(validation);
            if (((IGPMessage)validation).IsError())
                return 1;

            GPMessagesClass messages = new GPMessagesClass();
            // The tool gets no cancel tracker and writes into a fresh message list, and that
            // list's errors decide the exit code at the end, after the outputs have been printed.
            function.Execute(values, null, environment, messages);
            Print(messages);

            IGPUtilities utilities = new GPUtilitiesClass();
            for (int i = 0; i < values.Count; i++)
            {
                IGPParameter parameter = (IGPParameter)values.get_Element(i);
                // Only output parameters are reported; an output that names an existing data
                // element is opened as a feature class and its rows are printed below its text.
                if (parameter.Direction != esriGPParameterDirection.esriGPParameterDirectionOutput)
                    continue;
                Console.WriteLine(parameter.Name + " = " + parameter.Value.GetAsText());
                if (parameter.Value is IDataElement && utilities.Exists(parameter.Value))
                    PrintRows((IFeatureClass)utilities.OpenDataset(parameter.Value));
            }
            return messages.IsError() ? 1 : 0;
        }

        private static void Print(IGPMessages messages)
        {
            // Empty messages are skipped, and a kind prints without its enum prefix, so
            // esriGPMessageTypeWarning prints as Warning.
            for (int i = 0; i < messages.Count; i++)
            {
                IGPMessage message = messages.GetMessage(i);
                if (message.Type != esriGPMessageType.esriGPMessageTypeEmpty)
                    Console.WriteLine(message.Type.ToString().Replace("esriGPMessageType", "") + ": " + message.Description.Trim());
            }
        }

        private static void PrintRows(IFeatureClass featureClass)
        {
            // The header row holds the field names, and cells is then reused for each feature, so
            // every row has one cell per field in field order.
            IFields fields = featureClass.Fields;
            string[] cells = new string[fields.FieldCount];
            for (int i = 0; i < cells.Length; i++)
                cells[i] = fields.get_Field(i).Name;
            Console.WriteLine(string.Join("\t", cells));

            // A null filter asks for every row, and false asks for a cursor that gives a separate
            // feature object each time.
            IFeatureCursor cursor = featureClass.Search(null, false);
            for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
            {
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = Cell(feature.get_Value(i));
                Console.WriteLine(string.Join("\t", cells));
            }
        }

        /// <summary>A shape prints as its geometry type and point count.</summary>
        private static string Cell(object value)
        {
            // Values other than geometries print with the invariant culture, so 2.5 prints as 2.5
            // on any machine; a geometry that is not a point collection prints 0 points.
            IGeometry geometry = value as IGeometry;
            if (geometry == null)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            IPointCollection points = geometry as IPointCollection;
            return geometry.GeometryType.ToString().Replace("esriGeometry", "") + " (" + (points == null ? 0 : points.PointCount) + " points)";
        }
    }
}
