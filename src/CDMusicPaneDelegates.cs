using System;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Raised by the CD pane when a disc is inserted, removed or found present.
    /// </summary>
    public delegate void CDMediaChangedDelegate(object sender, CDMediaChangedEventArgs e);

    /// <summary>
    /// Raised by the CD pane when a rip ends, finished or aborted.
    /// </summary>
    public delegate void CDRecordingFinishedDelegate(object sender, EventArgs e);

    /// <summary>
    /// Raised by the CD pane when it switches to the rip screen.
    /// </summary>
    public delegate void CDRecordStartedDelegate(object sender, EventArgs e);

    /// <summary>
    /// Raised by the CD pane for each track the ripper has written; e.Track describes it.
    /// </summary>
    public delegate void CDRecordTrackFinishedDelegate(object sender, CDRipper.RipperProgressChangedEventArgs e);
}
