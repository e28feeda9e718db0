using UnityEngine;

namespace Match3
{
    /// <summary>
    /// A cubic Bezier curve from p0 to p1 with control points c1 and c2; t runs from 0 to 1.
    /// </summary>
    public class Bezier
    {
        private Vector3 _p0;
        private Vector3 _c1;
        private Vector3 _c2;
        private Vector3 _p1;

        public Bezier(Vector3 a_p0, Vector3 a_c1, Vector3 a_c2, Vector3 a_p1)
        {
            _p0 = a_p0;
            _c1 = a_c1;
            _c2 = a_c2;
            _p1 = a_p1;
        }

        public Vector3 GetPointAtTime(float a_t)
        {
            float u = 1 - a_t;
            return u * u * u * _p0 + 3 * u * u * a_t * _c1 + 3 * u * a_t * a_t * _c2 + a_t * a_t * a_t * _p1;
        }
    }
}
