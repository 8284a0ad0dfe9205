namespace Cinemachine.Utility
{
    /// <summary>
    /// Extension methods for <see cref="UnityEngine.Rect"/>, using
    /// C# extension method syntax.
    /// </summary>
    public static class UnityRectExtensions
    {
        /// <summary>
        /// Returns a rectangle of a different size, keeping the same center.
        /// </summary>
        /// <param name="r">Rectangle instance</param>
        /// <param name="delta">The amount by which to change the rectangle.  Effectively the
        /// left and right edges are displaced by +/- delta.x</param>
        /// <returns>Inflated rectangle</returns>
        public static UnityEngine.Rect Inflated(this UnityEngine.Rect r, UnityEngine.Vector2 delta)
        {
            // Each edge moves outward by delta, so the size grows by twice delta. For example,
            // xMin 0 and width 10 with delta.x 2 give xMin -2 and width 14. A negative delta
            // shrinks the rectangle.
            return new UnityEngine.Rect(r.xMin - delta.x, r.yMin - delta.y,
                r.width + delta.x * 2, r.height + delta.y * 2);
        }

    }
}
