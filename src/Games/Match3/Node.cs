/*
 * Data types for a Match3 grid. `Node` is one cell with a value, its grid index and an optional
 * piece. `FlippedPieces` pairs two swapped pieces. `Point` is a mutable integer coordinate: its
 * instance methods change it in place, while its static methods return new instances.
 */
using System;
using UnityEngine;

namespace Games.Match3
{
    [Serializable]
    public class Node
    {

        public int value;
        public Point index;

        NodePiece _piece;

        public Node(int v, Point i)
        {
            value = v;
            index = i;
        }


        public void SetPiece(NodePiece p)
        {
            _piece = p;
            // The cell's value mirrors its piece's value, or 0 when the cell is empty.
            value = _piece == null ? 0 : _piece.value;
            if (_piece == null) return;
            // The piece is given this cell's index, so a piece and its node agree on position
            // after assignment.
            _piece.SetIndex(index);
        }

        public NodePiece GetPiece()
        {
            return _piece;
        }
    }


    [Serializable]
    public class FlippedPieces
    {
        public NodePiece one;
        public NodePiece two;

        public FlippedPieces(NodePiece o, NodePiece t)
        {
            one = o;
            two = t;
        }

        public NodePiece GetOtherPiece(NodePiece p)
        {
            if (p == one) return two;
            // Returns null when `p` is neither member of the pair.
            return p == two ? one : null;
        }
    }

    [Serializable]
    public class Point
    {
        public int x;
        public int y;

        public Point(int nx, int ny)
        {
            x = nx;
            y = ny;
        }

        public void Multiplication(int m)
        {
            x *= m;
            y *= m;
        }

        public void Addition(Point p)
        {
            x += p.x;
            y += p.y;
        }

        public Vector2 ToVector()
        {
            return new Vector2(x, y);
        }

        /// <summary>
        /// This is an overload, not an override of `object.Equals`, and `==` on `Point` still
        /// compares references.
        /// </summary>
        public bool Equals(Point p)
        {
            return (x == p.x) && (y == p.y);
        }

        public static Point FromVector(Vector2 v)
        {
            // The cast truncates toward zero, so (2.7, -1.5) becomes (2, -1).
            return new Point((int)v.x, (int)v.y);
        }

        public static Point FromVector(Vector3 v)
        {
            return new Point((int)v.x, (int)v.y);
        }

        public static Point Multiplication(Point p, int m)
        {
            return new Point(p.x * m, p.y * m);
        }

        public static Point Addition(Point p, Point o)
        {
            return new Point(p.x + o.x, p.y + o.y);
        }

        public static Point Clone(Point p)
        {
            return new Point(p.x, p.y);
        }

        /// <summary>
        /// Each access builds a fresh `Point`, so calling `Multiplication` or `Addition` on the
        /// result never changes later reads.
        /// </summary>
        public static Point zero { get { return new Point(0, 0); } }
        public static Point one { get { return new Point(1, 1); } }
        public static Point up { get { return new Point(0, 1); } }
        public static Point down { get { return new Point(0, -1); } }
        public static Point left { get { return new Point(1, 0); } }
        public static Point right { get { return new Point(-1, 0); } }
    }
}
