/*
 * Holds one group of buffered samples: force vectors, 2D positions and arm ratios.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assessmnets.Reaching{

    public class BufferObject{
        public List<Vector3> force;
        public List<Vector2> position;
        public double[] armRatio;
    }

}
