namespace Microsoft.Kinect.Face
{
    /// <summary>
    /// Represents a point in 2D space
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Represents the x coordinate of the 2D point
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Represents the y coordinate of the 2D point
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>System.Int32.</returns>
        public override int GetHashCode()
        {
            // With XOR, swapped coordinates hash alike, and any point whose X equals Y hashes to
            // 0.
            return this.X.GetHashCode() ^ this.Y.GetHashCode();
        }

        /// <summary>
        /// Indicates if the object passed is equal
        /// </summary>
        /// <param name="obj">Object that needs to be checked for equality</param>
        /// <returns>Boolean representing if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            // null or any other type, boxed or not, gives false.
            if (!(obj is Point))
            {
                return false;
            }

            return this.Equals((Point)obj);
        }

        /// <summary>
        /// Indicates if the object passed is equal
        /// </summary>
        /// <param name="obj">Point B that needs to be compared</param>
        /// <returns>Boolean representing if the objects are equal</returns>
        public bool Equals(Point obj)
        {
            // float.Equals treats NaN as equal to NaN, unlike float ==, so Points with NaN
            // coordinates compare equal.
            return this.X.Equals(obj.X) && this.Y.Equals(obj.Y);
        }

        /// <summary>
        /// Compares if two objects are equal
        /// </summary>
        /// <param name="a">Point A</param>
        /// <param name="b">Point B</param> 
        /// <returns>Boolean if the objects are equal</returns>
        public static bool operator ==(Point a, Point b)
        {
            // Both operators go through Equals, so they follow the same NaN rule.
            return a.Equals(b);
        }

        /// <summary>
        /// Compares if two objects are not equal
        /// </summary>
        /// <param name="a">Point A</param>
        /// <param name="b">Point B</param> 
        /// <returns>Boolean if the objects are not equal</returns>
        public static bool operator !=(Point a, Point b)
        {
            return !a.Equals(b);
        }
    }
}
