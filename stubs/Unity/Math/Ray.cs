// Stand-in of UnityEngine.Ray (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>Half-line from an origin along a unit direction.</summary>
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin => _origin;

        public Vector3 direction => _direction;

        public Vector3 GetPoint(float distance) => _origin + _direction * distance;

        public override string ToString() => "Origin: " + _origin + ", Dir: " + _direction;
    }
}
