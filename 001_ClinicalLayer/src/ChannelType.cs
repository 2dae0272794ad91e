/// <summary>
/// BVH channel names, in the order BVHImporter maps them by index.
/// </summary>
public enum ChannelType { Xposition, Yposition, Zposition, Xrotation, Yrotation, Zrotation }
