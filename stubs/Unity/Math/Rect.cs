// Stand-in of UnityEngine.Rect (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Axis-aligned 2D rectangle from (x, y) with width and height.</summary>
    public struct Rect : IEquatable<Rect>
    {
        private float _xMin;
        private float _yMin;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _xMin = x;
            _yMin = y;
            _width = width;
            _height = height;
        }

        public float x => _xMin;

        public float y => _yMin;

        public float width => _width;

        public float height => _height;

        public Vector2 size => new Vector2(_width, _height);

        /// <summary>
        /// With a negative width this gives x + width; Unity's xMin returns the stored x even then,
        /// and Unity's x, y, width and height also have setters, which this stub lacks.
        /// </summary>
        public float xMin => Math.Min(_xMin, _xMin + _width);

        public float yMin => Math.Min(_yMin, _yMin + _height);

        public float xMax => Math.Max(_xMin, _xMin + _width);

        public float yMax => Math.Max(_yMin, _yMin + _height);

        public bool Equals(Rect other)
        {
            return _xMin.Equals(other._xMin) && _yMin.Equals(other._yMin) && _width.Equals(other._width) && _height.Equals(other._height);
        }

        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => _xMin.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_yMin.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);

        public override string ToString()
        {
            IFormatProvider p = CultureInfo.InvariantCulture.NumberFormat;
            return "(x:" + _xMin.ToString("F2", p) + ", y:" + _yMin.ToString("F2", p) + ", width:" + _width.ToString("F2", p)
                + ", height:" + _height.ToString("F2", p) + ")";
        }
    }
}
