namespace Microsoft.Kinect.Face
{
    /// <summary>
    /// Represents a color with alpha, red, green and blue channels
    /// </summary>
    public struct Color
    {
        /// <summary>
        /// Represents the Alpha channel of the color.
        /// </summary>
        public byte A { get; set; }

        /// <summary>
        /// Represents the Red channel of the color.
        /// </summary>
        public byte R { get; set; }

        /// <summary>
        /// Represents the Green channel of the color.
        /// </summary>
        public byte G { get; set; }

        /// <summary>
        /// Represents the Blue channel of the color.
        /// </summary>
        public byte B { get; set; }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>System.Int32.</returns>
        public override int GetHashCode()
        {
            // A byte's hash is its value, so this XOR lies in 0..255 and ignores channel order:
            // A=1, R=2, G=3, B=0 hashes to 0.
            return this.A.GetHashCode() ^ this.R.GetHashCode() ^ this.G.GetHashCode() ^ this.B.GetHashCode();
        }

        /// <summary>
        /// Indicates if the object passed is equal
        /// </summary>
        /// <param name="obj">Object that needs to be checked for equality</param>
        /// <returns>Boolean representing if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            // null, or a color of any other type such as UnityEngine.Color, is never equal.
            if (!(obj is Color))
            {
                return false;
            }

            return this.Equals((Color)obj);
        }

        /// <summary>
        /// Indicates if the object passed is equal
        /// </summary>
        /// <param name="obj">Color B that needs to be compared</param>
        /// <returns>Boolean representing if the objects are equal</returns>
        public bool Equals(Color obj)
        {
            // All four channels must match exactly, alpha included.
            return this.A.Equals(obj.A) && this.R.Equals(obj.R) && this.G.Equals(obj.G) && this.B.Equals(obj.B);
        }

        /// <summary>
        /// Compares if two objects are equal
        /// </summary>
        /// <param name="a">Color A</param>
        /// <param name="b">Color B</param> 
        /// <returns>Boolean if the objects are equal</returns>
        public static bool operator ==(Color a, Color b)
        {
            // Both operators go through Equals, so they compare all four channels too.
            return a.Equals(b);
        }

        /// <summary>
        /// Compares if two objects are not equal
        /// </summary>
        /// <param name="a">Color A</param>
        /// <param name="b">Color B</param> 
        /// <returns>Boolean if the objects are not equal</returns>
        public static bool operator !=(Color a, Color b)
        {
            return !a.Equals(b);
        }
    }
}
