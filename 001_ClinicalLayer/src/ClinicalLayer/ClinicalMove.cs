/*
 * Holds a recorded movement as an array of body orientation frames plus metadata, and converts it
 * to and from storage. On the JSON path the packed frame bytes are base64-encoded into
 * orientationFrameDataString and LitJson maps the public fields. Reading maps the fields first,
 * because ReadAnimFromBytes needs unLoadedLenghtInFrames and clipQuality to slice the bytes. A
 * separate binary format with a short header is read by the byte constructor and written by
 * ToBytes. CalculateMovedJoints measures how far each joint's direction strays from frame 0 over a
 * frame range.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System;
using System.Diagnostics;
using System.Linq;

namespace ClinicalLayer
{
    [Serializable]
    public class ClinicalMove
    {
		public int fileFormatVersionMajor;
		public int fileFormatVersionMinor;
		public static int GetGeneratorFileFormatVersionMajor()
		{
			return 1;
		}

		public static int GetGeneratorFileFormatVersionMinor()
		{
			return 1;
		}

		public static string GetgeneratorVersionVerbose()
		{
			return GetGeneratorFileFormatVersionMajor() + "." + GetGeneratorFileFormatVersionMinor();
		}

		public string GetFileFormatVersionVerbose()
		{
			return fileFormatVersionMajor + "." + fileFormatVersionMinor;
		}

        /// <summary>
        /// Packed into orientationFrameDataString by ToJSON and rebuilt by ReadAnimFromBytes.
        /// </summary>
        private BodyOrientationFrame[] orientationFrames;

		public string moveName;

		public string moveNotes = "";

		/// <summary>
		/// Frame count written at save time, used when loading to know how many fixed-size slices
		/// to read before the frame array exists.
		/// </summary>
		public int unLoadedLenghtInFrames;

		public float frameRate;

		public float angleComparingStrictness;

		/// <summary>
		/// When reading back, selects the per-frame byte size through
		/// BodyOrientationFrame.frameSizes.
		/// </summary>
		public BodyOrientationFrameQuality clipQuality;

		public string orientationFrameDataString;

		public void SetFrames(BodyOrientationFrame[] inFrames)
		{
			orientationFrames = inFrames;
		}

		public int lenghtInFrames
			{
				get{ return orientationFrames.Length;}
			}

		public float timeLenght
			{
				get
				{
					// Example: 90 frames at 30 fps give 3 seconds. Frames must already be set.
					return (float)lenghtInFrames/frameRate;
				}
			}

		public BodyOrientationFrame GetFrame(int index)
        {
            return orientationFrames[index];
		}

		public BodyOrientationFrame[] GetFrames()
		{
			return orientationFrames;
		}


		public static ClinicalMove CreateFromJson(string dataString)
		{
			UnityEngine.Debug.Log("New deserialization (from-JSON) used!");
			Stopwatch watch = new Stopwatch();
			watch.Start();

			// Fields are filled first so the frame count and quality are known when the base64
			// payload is split into frames.
			ClinicalMove newMove = JsonMapper.ToObject<ClinicalMove>(dataString);
			newMove.ReadAnimFromBytes (Convert.FromBase64String (newMove.orientationFrameDataString));

			// Values below 0.1, including a frame rate absent from the JSON and left at 0, fall
			// back to 30.
			if (newMove.frameRate < 0.1f)
			{
				newMove.frameRate = 30f;
			}

			if(newMove.angleComparingStrictness < 0.1f)
			{
				newMove.angleComparingStrictness = 30f;
			}

			UnityEngine.Debug.LogWarning ("Parsing ClinicalMove \"" + newMove.moveName + "\" competed in " + watch.ElapsedMilliseconds + "ms");
			watch.Stop ();

			return newMove;
		}


		public string ToJSON(BodyOrientationFrameQuality quality)
		{
			UnityEngine.Debug.Log("New serialization (to-JSON) used!");

			Stopwatch watch = new Stopwatch();
			watch.Start();

			byte[] allFrames = AnimDataToBytes(quality);
			orientationFrameDataString = Convert.ToBase64String (allFrames);
			// Header fields are refreshed before mapping, so the written count and version
			// describe the frames being written now.
			unLoadedLenghtInFrames = lenghtInFrames;
			fileFormatVersionMajor = GetGeneratorFileFormatVersionMajor();
			fileFormatVersionMinor = GetGeneratorFileFormatVersionMinor();

			StringWriter stringWriter = new StringWriter ();
			JsonWriter jsonWriter = new JsonWriter (stringWriter);
			jsonWriter.PrettyPrint = true;
			JsonMapper.ToJson (this, jsonWriter);

			UnityEngine.Debug.LogWarning ("Serializing ClinicalMove competed in " + watch.ElapsedMilliseconds + "ms");
			watch.Stop ();
			return stringWriter.ToString();
		}

		public string ToJSON()
		{
			return ToJSON(clipQuality);
		}

		public byte[] AnimDataToBytes(BodyOrientationFrameQuality quality)
		{
			UnityEngine.Debug.Log("Serializing animation frames to bytes");
			Stream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// Frames are written back to back with no separators or length prefixes; readers split
			// them by the fixed size for the quality.
			for (int i = 0; i < orientationFrames.Length; i++)
			{
				writer.Write(orientationFrames[i].ToBytes(quality));
			}

			writer.Flush();
			// The stream is read from position 0 because writing leaves its position at the end.
			byte[] bytes = new byte[stream.Length];
			stream.Position = 0;
			stream.Read(bytes, 0, (int)stream.Length);

			writer.Close();

			return bytes;
		}


		public void ReadAnimFromBytes(byte[] bytes)
		{
			UnityEngine.Debug.Log("Reading bytes to animation, lenght " + bytes.Length);

			Stopwatch watch = new Stopwatch();
			watch.Start();

			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			orientationFrames = new BodyOrientationFrame[unLoadedLenghtInFrames];

			// Each frame takes the next frameSize bytes; for example, 100 frames take 100
			// consecutive slices. If the data runs short, ReadBytes returns shorter slices at the
			// end.
			int frameSize = BodyOrientationFrame.frameSizes[clipQuality];
			for (int i = 0; i < unLoadedLenghtInFrames; i++)
			{
				orientationFrames[i] = new BodyOrientationFrame(reader.ReadBytes(frameSize));
			}

			reader.Close();

			watch.Stop ();
			UnityEngine.Debug.Log ("Reading bytes to animation done in " + watch.ElapsedMilliseconds + " ms");
		}

		//this is here for backwards-compatibility
		public ClinicalMove(byte[] bytes)
        {
			UnityEngine.Debug.LogWarning("Old deserialization (from-bytes) used!");
			SetDefaultValues();

			// Layout is a length-prefixed name string, an Int32 frame count, one quality byte,
			// then the frames, the same order ToBytes writes.
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			moveName = reader.ReadString();
			unLoadedLenghtInFrames = reader.ReadInt32();
			clipQuality = (BodyOrientationFrameQuality)reader.ReadByte();
			orientationFrames = new BodyOrientationFrame[unLoadedLenghtInFrames];

			int frameSize = BodyOrientationFrame.frameSizes[clipQuality];
			for (int i = 0; i < unLoadedLenghtInFrames; i++)
            {
				orientationFrames[i] = new BodyOrientationFrame(reader.ReadBytes(frameSize));
            }

            reader.Close();

			// The byte format stores no frame rate or strictness, so both are set to 30.
			frameRate = 30f;
			angleComparingStrictness = 30f;
		}

		public ClinicalMove()
		{
			SetDefaultValues();
		}

		/// <summary>
		/// The parameterless constructor also calls this, and LitJson creates objects through that
		/// constructor, so these values stay in place for fields the JSON lacks.
		/// </summary>
		private void SetDefaultValues()
		{
			fileFormatVersionMajor = GetGeneratorFileFormatVersionMajor();
			fileFormatVersionMinor = GetGeneratorFileFormatVersionMinor();
			moveName = "Unnamed move";
			angleComparingStrictness = 30f;
		}

        public byte[] ToBytes(BodyOrientationFrameQuality quality)
        {
			UnityEngine.Debug.LogWarning("Old serialization (to-bytes) used!");
			Stream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(moveName);
            writer.Write(orientationFrames.Length);
			writer.Write((byte)quality);

            for (int i = 0; i < orientationFrames.Length; i++)
            {
                writer.Write(orientationFrames[i].ToBytes(quality));
            }

            writer.Flush();
            byte[] bytes = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(bytes, 0, (int)stream.Length);

            writer.Close();

            return bytes;
        }

		/// <summary>
		/// Every frame is given the same array instance, so a later change to ignoredJoints shows up in all
		/// frames.
		/// </summary>
		public void SetIgnoredJointsForAllFrames(bool[] ignoredJoints)
		{
			for(int i = 0; i < lenghtInFrames; i++)
			{
				orientationFrames[i].ignoredJoints = ignoredJoints;
			}
		}

		/// <summary>
		/// Returns true for joints whose direction stays within threshold degrees of frame 0 across
		/// the trimmed range, and false for joints that move beyond it.
		/// </summary>
		public bool[] CalculateMovedJoints(float threshold)
		{
			// One peak deviation angle per joint, for the 25 Kinect joint types indexed
			// throughout.
			float[] maxAngles = new float[25];
			for (int j = 0; j < 25; j++)
			{
				maxAngles[j] = 0f;
			}

			float angle = 0;
			int startFrame = 0;
			int endFrame = orientationFrames.Length - 1;
			// With a cutting tool present, only its active range is scanned; otherwise every frame
			// is. Frame 0 stays the reference even when the range starts later.
			if (ClinicalMovePropertiesControl.instance.cuttingTool != null) 
			{
				startFrame = Mathf.RoundToInt (ClinicalMovePropertiesControl.instance.cuttingTool.activeStartFrame);
				endFrame = Mathf.RoundToInt (ClinicalMovePropertiesControl.instance.cuttingTool.activeEndFrame);	
			}

			for (int j = 0; j < 25; j++)
			{
				Vector3 testVec = Utils.GetJointDirectionVector(orientationFrames[0].jointFrames[j].jointRotLocal, (Windows.Kinect.JointType)j);
				for (int k = startFrame; k <= endFrame; k++)
				{
					Vector3 calcVect = Utils.GetJointDirectionVector(orientationFrames[k].jointFrames[j].jointRotLocal, (Windows.Kinect.JointType)j);
					// Vector3.Angle returns 0 to 180 degrees, so a threshold of 180 or more marks
					// every joint unmoved.
					angle = Vector3.Angle(testVec, calcVect);
					if (angle > maxAngles[j])
					{
						maxAngles[j] = angle;
					}
				}
			}

			// Example with a threshold of 10: a joint peaking at 12 degrees becomes false, and one
			// peaking at 8 stays true.
			bool[] unmovedJoints = Enumerable.Repeat(true,25).ToArray();
			for (int j = 0; j < 25; j++)
			{
				if (maxAngles[j] > threshold)
				{
					unmovedJoints[j] = false;
				}
			}

			return unmovedJoints;
		}

	}
}
