using System;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Raised by the DirectShowController when its clip has played to the end.
    /// </summary>
    public delegate void MediaFileFinishedDelegate(object sender, EventArgs e);

    /// <summary>
    /// Raised by the DirectShowController with its new state whenever the state changes.
    /// </summary>
    public delegate void PlayerStateChangedDelegate(object sender, PlayState newState);

    /// <summary>
    /// Raised by the DirectShowController with the size and place its video window should take.
    /// </summary>
    public delegate void ChangeVideoWindowSizeDelegate(object sender, VideoWindowChangedEventArgs e);
}
