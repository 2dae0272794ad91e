/*
 * Holds imported motion data. BVHAnimation lists joints along with a frame count and frame time,
 * and each ImportJoint keeps one float array per channel, indexed by frame. Rotation channels are
 * combined into a quaternion in the order given by channelTypes, and position channels can be read
 * or overwritten for each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class kine : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}




[Serializable]
public class ImportJoint
{
    public string sourceName;
    public ChannelType[] channelTypes;
    public Vector3 offset;
    public bool isEndSite;
    public int hierarchyLevel;
    /// <summary>
    /// Unity's serializer skips Dictionary fields, so this must be filled in code. Every channel
    /// read below must be present, or the lookup throws KeyNotFoundException.
    /// </summary>
    public Dictionary<ChannelType, float[]> channelsData;

    /// <summary>
    /// Starts from identity and, for each rotation channel in channelTypes order, premultiplies a
    /// turn by that channel's degrees about an axis that ClinicalLayer.Utils derives from the
    /// rotation so far. So for channels Zrotation then Xrotation, the X turn's axis comes from the
    /// rotation after the Z turn.
    /// </summary>
    public Quaternion GetRotQuat(int frameNum)
    {
        float curValue = 0;

        var prevRotation = Quaternion.identity;
        foreach (var channelName in channelTypes)
        {
            // Every listed channel is read, position channels included, so each one needs a value
            // at frameNum.
            curValue = channelsData[channelName][frameNum];

            if (channelName == ChannelType.Xrotation)
            {
                prevRotation = Quaternion.AngleAxis(curValue, ClinicalLayer.Utils.GetRightVector(prevRotation)) * prevRotation;
            }
            else if (channelName == ChannelType.Yrotation)
            {
                prevRotation = Quaternion.AngleAxis(curValue, ClinicalLayer.Utils.GetDownVector(prevRotation)) * prevRotation;
            }
            else if (channelName == ChannelType.Zrotation)
            {
                prevRotation = Quaternion.AngleAxis(curValue, ClinicalLayer.Utils.GetBackwardVector(prevRotation)) * prevRotation;
            }
        }

        return prevRotation;
    }

    public Vector3 GetRot(int frameNum)
    {
        // Unity reports eulerAngles in the 0–360 range, so these can differ from the raw channel
        // values GetVec returns.
        return GetRotQuat(frameNum).eulerAngles ;
    }

    public Vector3 GetVec(int frameNum)
    {
        // Returns the raw rotation channel values in x, y, z order, regardless of the order in
        // channelTypes, with no composition.
        Vector3 ret;
        ret.x = channelsData[ChannelType.Xrotation][frameNum];
        ret.y = channelsData[ChannelType.Yrotation][frameNum];
        ret.z = channelsData[ChannelType.Zrotation][frameNum];
        return ret;
    }

    public Vector3 GetPos(int frameNum)
    {
        Vector3 ret;
        ret.x = channelsData[ChannelType.Xposition][frameNum];
        ret.y = channelsData[ChannelType.Yposition][frameNum];
        ret.z = channelsData[ChannelType.Zposition][frameNum];
        return ret;
    }

    /// <summary>
    /// very wasteful in speed, not memory
    /// </summary>
    public void SetPos(int frameNum, Vector3 posToSet)
    {
        // Writes into the stored arrays, so later GetPos calls return the new values.
        channelsData[ChannelType.Xposition][frameNum] = posToSet.x;
        channelsData[ChannelType.Yposition][frameNum] = posToSet.y;
        channelsData[ChannelType.Zposition][frameNum] = posToSet.z;
    }
}

/// <summary>
/// Groups a clip's joints with its frame count and per-frame time; the joints' channel arrays are
/// indexed by the same frame numbers.
/// </summary>
[Serializable]
public class BVHAnimation
{
    public int frameCount;
    public float frameTime;
    public List<ImportJoint> importJoints = new List<ImportJoint>();
}
