namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// Where a rip has got to: a track is written and the next one starts, every track is
    /// written, or the rip was stopped or failed.
    /// </summary>
    public enum RippingStage
    {
        NextTrack,
        RecordingFinished,
        Aborted
    }
}
