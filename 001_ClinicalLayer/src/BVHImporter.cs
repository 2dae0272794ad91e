using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Windows.Kinect;
using System.Linq;
using ClinicalLayer;
using UnityEngine.UI;


/// <summary>
/// Class for importing BVH files (Biovision Hierarchy).
/// </summary>
public class BVHImporter : MonoBehaviour
{

    public static BVHImporter instance;

    public string importPath;
    public Dictionary<string, JointType> rigBonesToJointTypeMapping = new Dictionary<string, JointType>();
    public TextAsset mappingFile;

    [HideInInspector]
    private string importedData;
    private ClinicalMove importedMove;

    public float scaleModifier = 0.01f;

    public bool usePositionData;

    public ClinicalMove lastImported { get; private set; }

    private string loadedFilePath;

    private bool debugHeaderParsing = false;

    private bool debugDataParsing = false;

    void Awake()
    {
        //Singleton setup
        if (instance != null)
        {
            Debug.LogError("Multiple BVH importers! Singleton pattern in use, so destroying the extra one.");
            Destroy(this);
            return;
        }

        instance = this;
    }

    private void PrintParts(string[] parts)
    {
        var sb = new System.Text.StringBuilder("Parts of line:\n");
        for (int i = 0; i < parts.Length; i++)
        {
            sb.AppendLine(i.ToString() + "#" + parts[i]);
        }
        print(sb.ToString());
    }

    private string[] GetParts(string line)
    {
        // Only leading tabs and spaces are stripped; an empty line gives no parts.
        while (line.Length > 0 && (line[0] == '\t' || line[0] == ' '))
        {
            line = line.Substring(1);
        }

        // Only one trailing newline or carriage return is removed, which is enough because
        // LoadFile splits on '\n' and leaves at most a '\r'.
        if (line.Length > 0 && (line[line.Length - 1] == '\n' || line[line.Length - 1] == '\r'))
        {
            line = line.Substring(0, line.Length - 1);
        }

        return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private void LoadMapping()
    {
        print("Loading BVH joint name -> Kinect joint type mapping file");
        rigBonesToJointTypeMapping.Clear();

        // Splitting on both '\r' and '\n' leaves empty entries for CRLF files, and the length
        // check below skips them.
        var lines = mappingFile.text.Split(new[] { '\n', '\r' });

        print("Loading BVH->Kinect joint mappings file:");
        PrintParts(lines);

        foreach (var inLine in lines)
        {
            if (inLine.Length == 0)
                continue;

            if (inLine[0] == '#') //comment
                continue;

            var parts = inLine.Split(';');
            if (parts != null && parts.Length == 2)
            {
                // Each line is "JointTypeName;rigBoneName". An unknown JointType name throws and
                // stops the whole load.
                var jointType = (JointType)Enum.Parse(typeof(JointType), parts[0]);
                var rigName = parts[1];
                // Rig bone names are the dictionary keys, so one rig bone maps to at most one
                // JointType, while several bones may map to the same JointType.
                if (rigBonesToJointTypeMapping.ContainsKey(rigName))
                {
                    Debug.LogWarning(parts[1] + " is defined twice in: the mapping text file!");
                    continue;
                }
                rigBonesToJointTypeMapping.Add(rigName, jointType);
            }
        }


        //And then print all the mappings we loaded
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Loaded mapping file. Mappings:\n");

        var unusedJointTypes = Enum.GetValues(typeof(JointType)).Cast<JointType>().ToList();

        foreach (var mappingPair in rigBonesToJointTypeMapping)
        {
            sb.AppendLine(mappingPair.Value + ":" + mappingPair.Key);
            if (unusedJointTypes.Contains(mappingPair.Value)) unusedJointTypes.Remove(mappingPair.Value);
        }

        sb.AppendLine();
        sb.AppendLine("Kinect joint types not mapped to anything:");
        foreach (var unusedJointType in unusedJointTypes)
        {
            sb.AppendLine(unusedJointType.ToString());
        }

        print(sb.ToString());
    }

    private void LoadFile(string path)
    {
        print("BVH importer: loading:" + path);
        this.loadedFilePath = path;

        // ReadHeaders, ReadChannelData and ConstructSavedMove share lines, frames and
        // currLineIndex, so they have to run in this order.
        importedData = File.ReadAllText(path);
        lines = importedData.Split('\n');
        currLineIndex = 0;
        currentBVH = new BVHAnimation();


        var sw1 = new System.Diagnostics.Stopwatch();
        sw1.Start();
        this.ReadHeaders();
        long time1 = sw1.ElapsedMilliseconds;
        Debug.LogWarning("HEADERS " + time1 + "ms");

        sw1.Reset();
        sw1.Start();
        this.ReadChannelData();
        long time2 = sw1.ElapsedMilliseconds;
        Debug.LogWarning("CHANNELDATA " + time2 + "ms");

        sw1.Reset();
        sw1.Start();
        this.ConstructSavedMove();
        long time3 = sw1.ElapsedMilliseconds;
        Debug.LogWarning("SAVEDMOVE " + time3 + "ms");


        Debug.LogWarning("TOTAL time for importing BVH: " + (time1 + time2 + time3) + "ms");


        PrintDebugStats();
    }

    public BVHAnimation currentBVH;

    /// <summary>
    /// Reads all the "initial frame" data, 
    /// </summary>
    private void ReadHeaders()
    {
        //see the description of the Hierarchy at this page:
        //http://www.dcs.shef.ac.uk/intranet/research/resmes/CS0111.pdf
        currentBVH.importJoints.Clear();
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].StartsWith("HIERARCHY"))
            {
                currLineIndex = i + 1;
                print("Found hierarchy start at " + currLineIndex);
                break;
            }
        }



        // Reads the skeleton definition
        int nestingLevel = 0;
        // There is no end-of-file check. A file with no MOTION line runs past the last line and
        // throws.
        while (true)
        {
            string[] parts = GetParts(lines[currLineIndex]);

            // End Site blocks have only an OFFSET line and no CHANNELS line, so they are skipped
            // when channel data is read.
            string keyword = parts.FirstOrDefault();
            bool isEndSite = keyword == "End";

            if (keyword == "ROOT" || keyword == "JOINT" || isEndSite) // { is on a different line
            {
                var currBone = new ImportJoint();
                currBone.sourceName = isEndSite ? "ENDSITE" : parts[1];
                currBone.isEndSite = isEndSite;

                this.currLineIndex++;          // {
                // nestingLevel is raised only when the line after a joint holds "{". The closing
                // "}" lines lower it in the branch below.
                if (lines[currLineIndex].Contains("{")) nestingLevel++;

                this.currLineIndex++;          // OFFSET
                parts = this.GetParts(lines[currLineIndex]);
                // The first joint read is the root; its offset is forced to zero, so the root joint
                // sits at the origin.
                if (currentBVH.importJoints.Count != 0)
                    currBone.offset = new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), float.Parse(parts[3])) * this.scaleModifier;
                else
                    currBone.offset = Vector3.zero;
                currBone.hierarchyLevel = nestingLevel;

                if (!isEndSite)
                {
                    this.currLineIndex++;          // channels
                    parts = this.GetParts(lines[currLineIndex]);
                    currBone.channelTypes = new ChannelType[int.Parse(parts[1])];
                    for (int i = 0; i < currBone.channelTypes.Length; i++)
                    {
                        string curChannel = parts[i + 2];
                        var enumNames = Enum.GetNames(typeof(ChannelType));

                        bool success = false;
                        for (int j = 0; j < enumNames.Length; j++)
                        {
                            if (curChannel == enumNames[j])
                            {
                                currBone.channelTypes[i] = (ChannelType)j;
                                success = true;
                                break;
                            }
                            else
                            {
                                if (debugHeaderParsing)
                                    print(curChannel + " is not " + enumNames[j] + " lenghts:" + curChannel.Length + ", " + enumNames[j].Length);
                            }
                        }
                        if (!success)
                        {
                            Debug.LogError("Channel type unknown:\n" + curChannel + curChannel + " on " + currBone.sourceName);
                            // An unknown channel stops the import.
                            throw new Exception("Channel type unknown: " + curChannel + " on " + currBone.sourceName);
                        }
                    }
                }

                currentBVH.importJoints.Add(currBone);
            }

            else if (parts.LastOrDefault() == "}")
                nestingLevel--;          // leaving sub-level

            // Reads a motion specification
            else if (lines[currLineIndex].Contains("MOTION"))
            {
                currLineIndex++;
                currentBVH.frameCount = int.Parse(GetParts(lines[currLineIndex]).Last());

                currLineIndex++;
                currentBVH.frameTime = float.Parse(GetParts(lines[currLineIndex]).Last());

                this.currLineIndex++;
                return;
            }

            currLineIndex++;
        }

    }

    private void ReadChannelData()
    {
        //We're at the start of the channel data right now, of course.
        //Read it until there are no more lines left or if one of them doesn't have enough numbers

        int dataStartIndex = currLineIndex;
        print("Start parsing channel data");

        // Every line after the MOTION header counts as a frame except the last, which assumes the
        // file ends with a newline; a file without one loses its final frame.
        this.frames = new string[lines.Length - 1 - dataStartIndex];

        if (frames.Length != currentBVH.frameCount)
        {
            Debug.LogWarning("Number of frames stated in file(" + currentBVH.frameCount + ") different from actual(" + frames.Length + ").");
        }

        var sw = new System.Diagnostics.Stopwatch();
        sw.Start();
        Array.Copy(lines, dataStartIndex, frames, 0, frames.Length);


        //Now pre-initialize the channel data of every joint
        foreach (var joint in currentBVH.importJoints)
        {
            joint.channelsData = new Dictionary<ChannelType, float[]>();
        }

        for (int i = 0; i < frames.Length; i++)
        {
            var parts = GetParts(frames[i]);
            int errorCount = 0;
            int partIndex = 0;

            foreach (var joint in currentBVH.importJoints)
            {
                if (joint.isEndSite) continue;

                foreach (var chan in joint.channelTypes)
                {
                    try
                    {
                        if (debugDataParsing && i == 5) print("Parsing channel data from float index " + partIndex + ", Original joint name: " + joint.sourceName + ", channel: " + chan);

                        if (!joint.channelsData.ContainsKey(chan))
                        {
                            // This check runs before the new key is added, so up to seven distinct
                            // channel types can be stored per joint before this throws.
                            if (joint.channelsData.Keys.Count > 6)
                            {
                                Debug.LogError("Too many channel keys, did you export the BVH's with scale data (preserve scale or whatever checkbox)? Don't do that.");
                                throw new Exception("Too many channel keys, did you export the BVH's with scale data (preserve scale or whatever checkbox)? Don't do that.");
                            }

                            joint.channelsData.Add(chan, new float[frames.Length]);
                        }

                        // Channel floats are consumed strictly in header order: joints in file
                        // order, End Sites skipped, and within a joint the order of its CHANNELS
                        // line. Eg. a root with six channels owns floats 0 to 5 of each frame.
                        joint.channelsData[chan][i] = (float.Parse(parts[partIndex]));
                    }
                    catch (Exception ex)
                    {
                        if (partIndex > parts.Length - 1)
                        {
                            Debug.LogError("Error while parsing BVH floats, out of range! pos:" + partIndex + ", floats lenght:" + parts.Length);
                        }
                        else
                        {
                            Debug.LogError("Error while parsing BVH floats:" + parts[partIndex]);
                        }
                        print("extra details:" + ex);

                        errorCount++;
                    }

                    partIndex++;

                    // The error count resets on every frame, so this gives up only when a single
                    // frame has more than 60 bad floats; fewer errors per frame leave those
                    // channel values at zero.
                    if (errorCount > 60)
                    {
                        Debug.LogError("Too many errors while parsing BVH floats, giving up.");
                        throw new Exception("Too many errors while parsing BVH floats, giving up.");
                    }
                }

            }
        }
        Debug.LogWarning("Channel data parsing done.");
    }

    private void ConstructSavedMove()
    {
        print("Creating SavedMove from channel data");


        // The mapping is reloaded on every import, so edits to the mapping file apply to the next
        // import.
        LoadMapping();


        //The BVH channel data is in a long list. 
        //It's pretty important to be able to construct it in the right order, because the structure is not labelled.
        //We do know where the rotations of each frame end, and we can check the amount of channels per joint.
        //Eg. The Hips with "Xposition Yposition Zposition Zrotation Xrotation Yrotation" accounts for the first 6 the first float-chunk 
        //with 6 as a stride

        importedMove = new ClinicalMove();
        importedMove.moveName            = "Imported: " + new DirectoryInfo(loadedFilePath).Name;
        importedMove.moveNotes           = "Imported from BVH file " + new DirectoryInfo(loadedFilePath).Name + ".";
        importedMove.clipQuality         = BodyOrientationFrameQuality.High;
        // frameTime is the seconds per frame from the MOTION header. Eg. 0.0333 gives about 30
        // frames per second, and a zero frame time gives an infinite rate.
        importedMove.frameRate           = 1f / currentBVH.frameTime;

        var bodyFrames = new BodyOrientationFrame[frames.Length];

        //Init rotation quats for (non-leaf node) joint rotations of the skeleton rig
        for (int i = 0; i < frames.Length; i++)
        {
            BodyOrientationFrame bodyOrientationFrame = new BodyOrientationFrame();
            // 25 matches the number of Kinect JointType values, and the frame arrays are indexed
            // directly by (int)JointType.
            bodyOrientationFrame.ignoredJoints = new bool[25];
            bodyOrientationFrame.jointFrames = new JointFrame[25];

            int jointsRead = 0;

            //Hips no, can't be rotated. We do use the position data in some cases if requested.
            //Remember that jointRotLocal is actually local to the parent node!

            Vector3 rootPos = Vector3.zero;


            if (usePositionData)
            {
                // Root position is scaled here, and the joint's offsets were already scaled in
                // ReadHeaders, so positions and offsets use the same scale.
                rootPos = currentBVH.importJoints[0].GetPos(i) * scaleModifier;
            }

            bodyOrientationFrame.rootPosition = rootPos;


            for (int j = 0; j < bodyOrientationFrame.jointFrames.Length; j++)
            {
                bodyOrientationFrame.jointFrames[j] = new JointFrame();
                bodyOrientationFrame.jointFrames[j].jointRotLocal = Quaternion.identity;
            }

            foreach (var bvhJoint in currentBVH.importJoints)
            {
                //Set the rest quaternion as default
                Quaternion rot = Quaternion.identity;

                if (rigBonesToJointTypeMapping.ContainsKey(bvhJoint.sourceName))
                {
                    JointType jointType = this.rigBonesToJointTypeMapping[bvhJoint.sourceName];
                    rot = bvhJoint.GetRotQuat(i);
                    //The spine mid rotation is also applied to both hips
                    if (jointType == JointType.SpineMid)
                    {
                        bodyOrientationFrame.jointFrames[(int)JointType.HipLeft].jointRotLocal *= rot;
                        bodyOrientationFrame.jointFrames[(int)JointType.HipRight].jointRotLocal *= rot;
                    }
                    //Store the processed quat; the hips keep a spine mid rotation applied before them
                    if (jointType == JointType.HipLeft || jointType == JointType.HipRight)
                        bodyOrientationFrame.jointFrames[(int)jointType].jointRotLocal = rot * bodyOrientationFrame.jointFrames[(int)jointType].jointRotLocal;
                    else
                        bodyOrientationFrame.jointFrames[(int)jointType].jointRotLocal = rot;

                    jointsRead++;
                }
            }

            bodyFrames[i] = bodyOrientationFrame;


        }

        importedMove.SetFrames(bodyFrames);
        lastImported = importedMove;
    }

    private void PrintDebugStats()
    {
        //print debug stats
        var sums = new float[currentBVH.importJoints.Count];

        var sumsScaledByDeltaX = new float[currentBVH.importJoints.Count];
        var sumsScaledByDeltaY = new float[currentBVH.importJoints.Count];
        var sumsScaledByDeltaZ = new float[currentBVH.importJoints.Count];

        for (int j = 0; j < currentBVH.importJoints.Count; j++)
        {
            if (currentBVH.importJoints[j].isEndSite) continue;

            for (int i = 1; i < frames.Length; i++)
            {
                var current = currentBVH.importJoints[j].GetRotQuat(i - 1);
                var next = currentBVH.importJoints[j].GetRotQuat(i);
                var delta = Quaternion.Angle(current, next);
                // An angle of exactly 180 is counted as no movement, so a real half-turn between
                // two frames is left out of the sum as well.
                if (Mathf.Approximately(delta, 180)) delta = 0; //For some reason the .NET reports 180 as angle delta if somethng is a zero rotation. Disabling this now.
                sums[j] += delta;

                var nextEulers = next.eulerAngles;
                var prevEulers = current.eulerAngles;

                var deltaX = Mathf.Abs(nextEulers.x - prevEulers.x);
                var deltaY = Mathf.Abs(nextEulers.y - prevEulers.y);
                var deltaZ = Mathf.Abs(nextEulers.z - prevEulers.z);

                // A jump over 350 degrees is taken as a wrap across 0/360. Eg. 359 to 1 gives 358,
                // which is counted as 0, while a real change of 358 degrees is lost too.
                if (deltaX > 350) deltaX = 0; //workaround because sometimes there might be a sign through 360-0 (like 359)
                if (deltaY > 350) deltaY = 0;
                if (deltaZ > 350) deltaZ = 0;

                sumsScaledByDeltaX[j] += deltaX;
                sumsScaledByDeltaY[j] += deltaY;
                sumsScaledByDeltaZ[j] += deltaZ;

            }
        }

        var sb = new System.Text.StringBuilder();

        sb.AppendLine("Stats for joint movements during the move:");
        for (int j = 0; j < currentBVH.importJoints.Count; j++)
        {
            var used = "";
            if (rigBonesToJointTypeMapping.ContainsKey(currentBVH.importJoints[j].sourceName))
            {
                used += " (Used," + rigBonesToJointTypeMapping[currentBVH.importJoints[j].sourceName].ToString() + ")";
            }

            var deltasSum =
                " X:" + sumsScaledByDeltaX[j] +
                " Y:" + sumsScaledByDeltaY[j] +
                " Z:" + sumsScaledByDeltaZ[j];

            sb.AppendLine(currentBVH.importJoints[j].sourceName + ": " + sums[j] + used + deltasSum);
        }

        sb.Append("###END###");
        Debug.LogWarning(sb.ToString());
    }

    private void Reload()
    {
        LoadFile(this.loadedFilePath);
    }

    /// <summary>
    /// Return rotation representations that unity can read, derived from rotation angles in degrees about the x,y,z axes as 
    /// exported from Maya.
    /// </summary>
    /// <param name="inVec">Expects a 3D vector of degree values in the x,y,z axes to be used for individual rotations</param>
    /// <returns></returns>
    public static Quaternion MayaRotationToUnity(Vector3 inVec)
    {

        // The Y and Z angles are negated to switch handedness. The product Z*Y*X applies X first,
        // then Y, then Z.
        Vector3 outVec = new Vector3(inVec.x, -inVec.y, -inVec.z);

        Quaternion quatX = Quaternion.AngleAxis(outVec.x, Vector3.right);
        Quaternion quatY = Quaternion.AngleAxis(outVec.y, Vector3.up);
        Quaternion quatZ = Quaternion.AngleAxis(outVec.z, Vector3.forward);

        return quatZ * quatY * quatX;
    }


    string[] lines, frames;
    int currLineIndex = 0; //head in the beginning

    public static ClinicalMove ImportAndConvertToMove(string path)
    {
        var bvhi = FindObjectOfType<BVHImporter>();
        if (bvhi == null)
        {
            // When no importer is present a new GameObject is created, and its Awake sets the
            // singleton instance; its mapping file comes from Resources.
            bvhi = new GameObject("Temp (BVH importer)").AddComponent<BVHImporter>();
            bvhi.mappingFile = Resources.Load<TextAsset>("BVHJointMapping");
        }

        bvhi.LoadFile(path);
        return bvhi.importedMove;
    }
}
