namespace ClinicalLayer
{
    /// <summary>
    /// Which source ModelControllerFollow poses its model from.
    /// </summary>
    public enum FollowMode { Neutral, Live, LiveRemote, Recording, Override, ForceTPose }

    public enum PlayBackMode { Automatic, Manual, EditPreview }

    public enum BroadcastMode { Live, Rebroadcast }

    public enum RecordingSourceMode { FromLocal, FromNetwork }

    public enum TrackedJointState { Ignored, OutOfBounds, WithinBounds, WillBeTracked }
}
