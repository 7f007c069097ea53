using System;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Raised by the hard disc music pane when its library grid changes size.
    /// </summary>
    public delegate void GridSizeChangedDelegate(object sender, EventArgs e);
}
