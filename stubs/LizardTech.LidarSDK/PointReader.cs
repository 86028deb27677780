// Stand-in for the LizardTech lidar SDK (namespace LizardTech.LidarSDK). The compressed MrSID
// point format can't be decoded here, so MG4PointReader reads a plain-text point file in its
// place: '#' comment lines, an optional "WKT <text>" line, a line naming the channels (X Y Z
// first), then one point a line with its values in that order, separated by blanks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LizardTech.LidarSDK
{
    /// <summary>A range on one axis.</summary>
    public class Range
    {
        public double min;
        public double max;

        public Range(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public double length()
        {
            return max - min;
        }

        internal bool Holds(double value)
        {
            // Min inclusive and max exclusive, so tiles sharing an edge hold each point once.
            return min <= value && value < max;
        }
    }

    /// <summary>A box on the X, Y and Z axes.</summary>
    public class Bounds
    {
        public Range x;
        public Range y;
        public Range z;

        /// <summary>An empty bounds that grow() fills.</summary>
        public Bounds()
            : this(double.MaxValue, -double.MaxValue, double.MaxValue, -double.MaxValue, double.MaxValue, -double.MaxValue)
        {
        }

        public Bounds(double xmin, double xmax, double ymin, double ymax, double zmin, double zmax)
        {
            x = new Range(xmin, xmax);
            y = new Range(ymin, ymax);
            z = new Range(zmin, zmax);
        }

        public static Bounds Huge
        {
            get { return new Bounds(-double.MaxValue, double.MaxValue, -double.MaxValue, double.MaxValue, -double.MaxValue, double.MaxValue); }
        }

        public void grow(Bounds other)
        {
            x.min = Math.Min(x.min, other.x.min); x.max = Math.Max(x.max, other.x.max);
            y.min = Math.Min(y.min, other.y.min); y.max = Math.Max(y.max, other.y.max);
            z.min = Math.Min(z.min, other.z.min); z.max = Math.Max(z.max, other.z.max);
        }

        public void grow(double px, double py, double pz)
        {
            x.min = Math.Min(x.min, px); x.max = Math.Max(x.max, px);
            y.min = Math.Min(y.min, py); y.max = Math.Max(y.max, py);
            z.min = Math.Min(z.min, pz); z.max = Math.Max(z.max, pz);
        }

        internal bool Holds(double px, double py, double pz)
        {
            return x.Holds(px) && y.Holds(py) && z.Holds(pz);
        }
    }

    /// <summary>Names one channel (field) of a point.</summary>
    public class ChannelInfo : IDisposable
    {
        internal string Name;

        public void init(ChannelInfo other)
        {
            Name = other.Name;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The values of one channel for the points in a PointData buffer.</summary>
    public class ChannelData : ChannelInfo
    {
        internal double[] Values;

        public double getValue(uint index)
        {
            return Values[index];
        }
    }

    /// <summary>The channels that a point holds.</summary>
    public class PointInfo
    {
        internal ChannelInfo[] Channels = new ChannelInfo[0];

        public void init(uint count)
        {
            Channels = new ChannelInfo[count];
            for (int i = 0; i < count; i++)
                Channels[i] = new ChannelInfo();
        }

        public ChannelInfo getChannel(uint index)
        {
            return Channels[index];
        }
    }

    /// <summary>A buffer of points, one ChannelData per channel of its PointInfo.</summary>
    public class PointData
    {
        internal ChannelData[] Channels = new ChannelData[0];
        internal uint Capacity;

        public void init(PointInfo pointInfo, uint capacity)
        {
            Capacity = capacity;
            Channels = new ChannelData[pointInfo.Channels.Length];
            for (int i = 0; i < Channels.Length; i++)
            {
                Channels[i] = new ChannelData();
                Channels[i].init(pointInfo.Channels[i]);
                Channels[i].Values = new double[capacity];
            }
        }

        public ChannelData getChannel(string name)
        {
            return Array.Find(Channels, c => c.Name == name);
        }
    }

    /// <summary>Walks the points of a source that lie inside a bounds, in file order.</summary>
    public class PointIterator
    {
        private readonly MG4PointReader _reader;
        private readonly Bounds _bounds;
        private int _next;

        internal PointIterator(MG4PointReader reader, Bounds bounds)
        {
            _reader = reader;
            _bounds = bounds;
        }

        /// <summary>Fills up to the buffer's capacity and returns how many points it holds; 0 at the end.</summary>
        public uint getNextPoints(PointData pointData)
        {
            int[] columns = Array.ConvertAll(pointData.Channels, c => _reader.ColumnOf(c.Name));
            uint count = 0;
            while (count < pointData.Capacity && _next < _reader.Points.Count)
            {
                double[] point = _reader.Points[_next++];
                if (!_bounds.Holds(point[0], point[1], point[2]))
                    continue;
                for (int c = 0; c < columns.Length; c++)
                    pointData.Channels[c].Values[count] = point[columns[c]];
                count++;
            }
            return count;
        }
    }

    /// <summary>A source of points.</summary>
    public abstract class PointSource
    {
        public abstract long getNumPoints();

        public abstract Bounds getBounds();

        public abstract PointIterator createIterator(Bounds bounds, double fraction, PointInfo pointInfo, object progressDelegate);
    }

    /// <summary>Reads a stand-in point file.</summary>
    public class MG4PointReader : PointSource, IDisposable
    {
        internal List<double[]> Points = new List<double[]>();
        private string[] _channels = new string[0];
        private string _wkt;
        private Bounds _bounds = new Bounds();

        /// <summary>Reads the whole file; a missing or malformed file throws.</summary>
        public void init(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (_channels.Length == 0 && line.StartsWith("WKT "))
                    _wkt = line.Substring(4).Trim();
                else if (_channels.Length == 0)
                    _channels = ReadChannels(line, path);
                else
                    Points.Add(ReadPoint(line, path));
            }
            if (_channels.Length == 0)
                throw new InvalidDataException("Point file has no channel line: " + path);
            foreach (double[] point in Points)
                _bounds.grow(point[0], point[1], point[2]);
        }

        private static string[] ReadChannels(string line, string path)
        {
            string[] channels = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (channels.Length < 3 || channels[0] != "X" || channels[1] != "Y" || channels[2] != "Z")
                throw new InvalidDataException("Point file channels must begin with X Y Z: " + path);
            return channels;
        }

        private double[] ReadPoint(string line, string path)
        {
            string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length != _channels.Length)
                throw new InvalidDataException("Point line does not match the channels in " + path + ": " + line);
            return Array.ConvertAll(fields, f => double.Parse(f, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        internal int ColumnOf(string name)
        {
            return Array.IndexOf(_channels, name);
        }

        public override long getNumPoints()
        {
            return Points.Count;
        }

        public override Bounds getBounds()
        {
            Bounds copy = new Bounds();
            copy.grow(_bounds);
            return copy;
        }

        /// <summary>Lets go of the points read.</summary>
        public void Dispose()
        {
            Points.Clear();
        }

        /// <summary>The WKT line's text, or null when the file has none.</summary>
        public string getWKT()
        {
            return _wkt;
        }

        /// <summary>The named channel, or null when the file has no such channel.</summary>
        public ChannelInfo getChannel(string name)
        {
            if (ColumnOf(name) < 0)
                return null;
            ChannelInfo channel = new ChannelInfo();
            channel.Name = name;
            return channel;
        }

        public override PointIterator createIterator(Bounds bounds, double fraction, PointInfo pointInfo, object progressDelegate)
        {
            return new PointIterator(this, bounds);
        }
    }
}
