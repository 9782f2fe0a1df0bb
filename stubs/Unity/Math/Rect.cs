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

        public Rect(Vector2 position, Vector2 size)
        {
            _xMin = position.x;
            _yMin = position.y;
            _width = size.x;
            _height = size.y;
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float x
        {
            get => _xMin;
            set => _xMin = value;
        }

        public float y
        {
            get => _yMin;
            set => _yMin = value;
        }

        public float width
        {
            get => _width;
            set => _width = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        public Vector2 position
        {
            get => new Vector2(_xMin, _yMin);
            set
            {
                _xMin = value.x;
                _yMin = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center
        {
            get => new Vector2(_xMin + _width / 2f, _yMin + _height / 2f);
            set
            {
                _xMin = value.x - _width / 2f;
                _yMin = value.y - _height / 2f;
            }
        }

        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        // Setting a min or max edge keeps the opposite edge in place, as Unity.
        public float xMin
        {
            get => Math.Min(_xMin, _xMin + _width);
            set
            {
                float oldXMax = xMax;
                _xMin = value;
                _width = oldXMax - _xMin;
            }
        }

        public float yMin
        {
            get => Math.Min(_yMin, _yMin + _height);
            set
            {
                float oldYMax = yMax;
                _yMin = value;
                _height = oldYMax - _yMin;
            }
        }

        public float xMax
        {
            get => Math.Max(_xMin, _xMin + _width);
            set => _width = value - _xMin;
        }

        public float yMax
        {
            get => Math.Max(_yMin, _yMin + _height);
            set => _height = value - _yMin;
        }

        /// <summary>Min edges inclusive, max edges exclusive, as Unity.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
        public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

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
