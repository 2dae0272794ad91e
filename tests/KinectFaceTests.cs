/*
 * Checks equality and hashing of the face Color and Point structs. A differing alpha makes two
 * colors unequal, and a Unity color is never equal to one. NaN coordinates still compare equal,
 * and null is unequal. Reversing the channel order, or swapping X and Y, leaves the hash
 * unchanged.
 */
using Microsoft.Kinect.Face;
using Xunit;

public class KinectFaceTests
{
    [Fact]
    public void ColorEqualityComparesAllChannelsAndHashIgnoresOrder()
    {
        var a = new Color { A = 1, R = 2, G = 3, B = 4 };
        Assert.True(a == new Color { A = 1, R = 2, G = 3, B = 4 });
        Assert.True(a != new Color { A = 9, R = 2, G = 3, B = 4 });
        Assert.False(a.Equals(UnityEngine.Color.red));
        Assert.Equal(new Color { A = 4, R = 3, G = 2, B = 1 }.GetHashCode(), a.GetHashCode());
    }

    [Fact]
    public void PointEqualityTreatsNaNAsEqualAndHashIsSymmetric()
    {
        Assert.True(new Point { X = float.NaN, Y = 1 } == new Point { X = float.NaN, Y = 1 });
        Assert.False(new Point { X = 1, Y = 2 }.Equals(null));
        Assert.Equal(new Point { X = 1, Y = 2 }.GetHashCode(), new Point { X = 2, Y = 1 }.GetHashCode());
    }
}
