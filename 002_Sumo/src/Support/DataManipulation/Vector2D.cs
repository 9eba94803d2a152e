/*
 * Mutable two-component float vector with length scaling, rotation, the signed angle between two
 * vectors, perpendiculars, arithmetic operators, and conversions to and from PointF and Point.
 * Being a struct, it is copied on assignment and when passed. Rotate, Scale and the Length setter
 * therefore change only the copy they are called on.
 */
using System;
using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    #region Vector2D Class

    internal struct Vector2D
    {
        public const float PI = 3.1415926535897932384626433832795f;

        public static readonly Vector2D Null = new Vector2D(0, 0);
        public static readonly Vector2D UnitX = new Vector2D(1, 0);
        public static readonly Vector2D UnitY = new Vector2D(0, 1);

        private float _x;
        public float X
        {
            get { return _x; }
            set { _x = value; }
        }

        private float _y;
        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
            set
            {
                // A zero vector has no direction and is left unchanged. Otherwise both parts are
                // scaled, so (3;4) set to length 10 becomes (6;8).
                float l = Length;
                if (l > 0)
                {
                    X *= value / l;
                    Y *= value / l;
                }
            }
        }
        public Vector2D(float x, float y)
        {
            _x = x;
            _y = y;
        }
        public void SetLength(float length)
        {
            Length = length;
        }
        public void Rotate(float radian)
        {
            // Rotates by -radian, so UnitX rotated by PI/2 becomes (0;-1). This matches the sign
            // that Angle returns.
            float cos = (float)Math.Cos(-radian);
            float sin = (float)Math.Sin(-radian);
            float nx, ny;
            nx = X * cos - Y * sin;
            ny = X * sin + Y * cos;
            X = nx;
            Y = ny;
        }
        // uhel, o kterej je potreba otocit tenhle vektor, abychom se dostali na to co je v argumentu
        // opacne uhel nezaporny => radian je od -pi do pi
        public float Angle(Vector2D other)
        {
            float res = 0f;
            // other is a copy, so scaling it to this vector's length leaves the caller's vector
            // intact. The two equations then give the sine and cosine of the turn. The vector this
            // is called on must be non-zero, or the results are not finite.
            other.Length = this.Length;
            float s, c;
            if (this.Y != 0)
            {
                s = (other.Y * this.X / this.Y - other.X) / (this.X * this.X / this.Y + this.Y);
                c = (other.Y + other.X * this.X / this.Y) / (this.Y + this.X * this.X / this.Y);
            }
            else
            {
                s = other.Y / this.X;
                c = other.X / this.X;
            }
            // Asin alone covers -PI/2 to PI/2, and a negative cosine moves the result into the
            // other half, so the final value lies in -PI to PI. For example, UnitX.Angle(UnitY)
            // gives s=1 and c=0, so the result is -PI/2, and Rotate(-PI/2) turns UnitX onto UnitY.
            res = (float)Math.Asin(s);
            if (c < 0)
            {
                res = PI - res;
                if (s < 0)
                    res -= 2*PI;
            }
            res = -res;
            return res;
        }
        public void Scale(float scale)
        {
            _x *= scale;
            _y *= scale;
        }
        public Vector2D Right()
        {
            // UnitX.Right() is (0;1) and UnitX.Left() is (0;-1).
            return new Vector2D(-_y, _x);
        }
        public Vector2D Left()
        {
            return new Vector2D(_y, -_x);
        }
        public static Vector2D operator +(Vector2D c1, Vector2D c2)
        {
            return new Vector2D(c1.X + c2.X, c1.Y + c2.Y);
        }
        public static Vector2D operator -(Vector2D c1, Vector2D c2)
        {
            return new Vector2D(c1.X - c2.X, c1.Y - c2.Y);
        }
        /// <summary>
        /// Both parts are compared as exact floats, with no tolerance.
        /// </summary>
        public static bool operator ==(Vector2D c1, Vector2D c2)
        {
            return (c1.X == c2.X && c1.Y == c2.Y);
        }
        public static bool operator !=(Vector2D c1, Vector2D c2)
        {
            return (c1.X != c2.X || c1.Y != c2.Y);
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Vector times vector is the dot product, which is a float, not a vector.
        /// </summary>
        public static float operator *(Vector2D c1, Vector2D c2)
        {
            return c1.X * c2.X + c1.Y * c2.Y;
        }
        public static Vector2D operator *(float c1, Vector2D c2)
        {
            return new Vector2D(c1 * c2.X, c1 * c2.Y);
        }
        public static Vector2D operator *(Vector2D c2, float c1)
        {
            return new Vector2D(c1 * c2.X, c1 * c2.Y);
        }
        public static implicit operator PointF(Vector2D d)
        {
            return new PointF(d.X, d.Y);
        }
        public static implicit operator Vector2D(PointF d)
        {
            return new Vector2D(d.X, d.Y);
        }
        public static explicit operator Point(Vector2D d)
        {
            // The cast truncates toward zero, so (2.7; -1.6) becomes (2; -1).
            return new Point((int)d.X, (int)d.Y);
        }
        public override string ToString()
        {
            return "(" + X.ToString() + "; " + Y.ToString() + ")";
        }
    }
    #endregion
}
