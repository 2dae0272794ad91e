namespace ClinicalLayer
{
    /// <summary>
    /// How far one repeat was from the move: per move frame and on average, in degrees.
    /// </summary>
    public class RepeatScore
    {
        public float[] frameSpecificDeviationAngles;
        public float avgDeviationAngle;
    }

    /// <summary>
    /// One candidate frame of the move, weighed against the live pose.
    /// </summary>
    public struct CandidateComparisonFrame
    {
        public int comparedToFrameNum;
        public float distance;
        public float rawAngleError;
        public float distancePenaltyMultiplier;
        public float distancePenalty;
        public float finalCalculatedError;
    }
}
