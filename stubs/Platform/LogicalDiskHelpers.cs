// Stand-in for the platform's logical disk helpers (Torrimex.Obdatra.LogicalDiskHelpers): the machine's drives and
// their types, and notifications when a drive is connected or disconnected. The drives are those of the
// OpticalDrives, RemovableDrives and FixedDrives settings ("D:=folder;E:=folder"): a drive is connected while the
// folder that stands for it exists. DeviceVolumeMonitorForm polls the folders with a timer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.StandIns;

namespace Torrimex.Obdatra.LogicalDiskHelpers
{
    #region Drives

    /// <summary>
    /// The kind of a logical drive.
    /// </summary>
    public enum DriveType
    {
        Fixed,
        Removable,
        CDRom
    }

    /// <summary>
    /// One logical drive: its specifier ("D:") and kind.
    /// </summary>
    public class LogicalDriveInfo
    {
        private readonly string _logicalDrive;
        private readonly DriveType _driveType;

        internal LogicalDriveInfo(string logicalDrive, DriveType driveType)
        {
            _logicalDrive = logicalDrive;
            _driveType = driveType;
        }

        /// <summary>
        /// The drive specifier, letter and colon ("D:").
        /// </summary>
        public string LogicalDrive
        {
            get
            {
                return _logicalDrive;
            }
        }

        public DriveType DriveType
        {
            get
            {
                return _driveType;
            }
        }
    }

    /// <summary>
    /// Lists the machine's logical drives.
    /// </summary>
    public static class LogicalDriveHelper
    {
        internal const string OpticalDrivesKey = "OpticalDrives";
        internal const string RemovableDrivesKey = "RemovableDrives";
        internal const string FixedDrivesKey = "FixedDrives";

        /// <summary>
        /// The connected drives in letter order: fixed drives (setting FixedDrives), removable drives
        /// (RemovableDrives) and optical drives (OpticalDrives, DriveType.CDRom).
        /// </summary>
        public static LogicalDriveInfo[] GetLogicalDriveTypes()
        {
            List<LogicalDriveInfo> drives = new List<LogicalDriveInfo>();
            foreach (string letter in ConnectedDrives(FixedDrivesKey).Keys)
            {
                drives.Add(new LogicalDriveInfo(letter, DriveType.Fixed));
            }
            foreach (string letter in ConnectedDrives(RemovableDrivesKey).Keys)
            {
                drives.Add(new LogicalDriveInfo(letter, DriveType.Removable));
            }
            foreach (string letter in ConnectedDrives(OpticalDrivesKey).Keys)
            {
                drives.Add(new LogicalDriveInfo(letter, DriveType.CDRom));
            }
            drives.Sort(delegate(LogicalDriveInfo a, LogicalDriveInfo b)
            {
                return string.Compare(a.LogicalDrive, b.LogicalDrive, StringComparison.OrdinalIgnoreCase);
            });
            return drives.ToArray();
        }

        /// <summary>
        /// The drives of a drive list setting whose folders exist: upper-case drive specifier ("D:") to folder,
        /// in letter order.
        /// </summary>
        internal static SortedDictionary<string, string> ConnectedDrives(string key)
        {
            SortedDictionary<string, string> connected = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> drive in StandInSettings.GetDrives(key))
            {
                if (Directory.Exists(drive.Value))
                {
                    connected[drive.Key.ToUpperInvariant()] = drive.Value;
                }
            }
            return connected;
        }
    }

    /// <summary>
    /// The machine's drives by kind.
    /// </summary>
    public sealed class RemovableDriveHelper
    {
        private static readonly RemovableDriveHelper _instance = new RemovableDriveHelper();

        private RemovableDriveHelper()
        {
        }

        public static RemovableDriveHelper Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The roots of the connected fixed drives (setting FixedDrives), as strings without a trailing
        /// separator. Each root is the folder that stands for the drive, so paths built on it can be opened.
        /// </summary>
        public ArrayList FixedDrives
        {
            get
            {
                return new ArrayList(LogicalDriveHelper.ConnectedDrives(LogicalDriveHelper.FixedDrivesKey).Values);
            }
        }

        /// <summary>
        /// The roots of the connected removable (portable) drives (setting RemovableDrives), as strings without
        /// a trailing separator. Each root is the folder that stands for the drive.
        /// </summary>
        public ArrayList RemovableDrives
        {
            get
            {
                return new ArrayList(LogicalDriveHelper.ConnectedDrives(LogicalDriveHelper.RemovableDrivesKey).Values);
            }
        }

        /// <summary>
        /// The specifiers ("D:") of the connected optical drives (setting OpticalDrives), in letter order.
        /// </summary>
        public string[] OpticalDrivesAsArray
        {
            get
            {
                SortedDictionary<string, string> drives = LogicalDriveHelper.ConnectedDrives(LogicalDriveHelper.OpticalDrivesKey);
                string[] letters = new string[drives.Count];
                drives.Keys.CopyTo(letters, 0);
                return letters;
            }
        }
    }

    #endregion

    #region Device notifications

    /// <summary>
    /// Handles a drive being connected or disconnected. unitMask has bit n set for drive letter 'A' + n.
    /// </summary>
    public delegate void DeviceVolumeAction(int unitMask);

    /// <summary>
    /// Raises events when optical or removable drives are connected or disconnected. The platform's monitor is a
    /// hidden window that receives the system's device notifications; this one checks the drives' folders each
    /// second with a timer on the thread that first asks for the instance (the user interface thread).
    /// </summary>
    public sealed class DeviceVolumeMonitorForm
    {
        #region Fields

        private const int PollInterval = 1000;

        private static DeviceVolumeMonitorForm _instance;

        private readonly Timer _timer;
        private int _opticalMask;
        private int _removableMask;

        #endregion

        #region Events

        /// <summary>
        /// Optical drives were connected.
        /// </summary>
        public event DeviceVolumeAction OnOpticalInserted;

        /// <summary>
        /// Optical drives were disconnected.
        /// </summary>
        public event DeviceVolumeAction OnOpticalRemoved;

        /// <summary>
        /// Removable (portable) drives were connected.
        /// </summary>
        public event DeviceVolumeAction OnRemovableInserted;

        /// <summary>
        /// Removable (portable) drives were disconnected.
        /// </summary>
        public event DeviceVolumeAction OnRemovableRemoved;

        #endregion

        #region Construction

        private DeviceVolumeMonitorForm()
        {
            _opticalMask = UnitMask(LogicalDriveHelper.OpticalDrivesKey);
            _removableMask = UnitMask(LogicalDriveHelper.RemovableDrivesKey);
            _timer = new Timer();
            _timer.Interval = PollInterval;
            _timer.Tick += new EventHandler(Timer_Tick);
            _timer.Start();
        }

        #endregion

        #region Properties

        public static DeviceVolumeMonitorForm Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceVolumeMonitorForm();
                }
                return _instance;
            }
        }

        #endregion

        #region Private methods

        private void Timer_Tick(object sender, EventArgs e)
        {
            int opticalMask = UnitMask(LogicalDriveHelper.OpticalDrivesKey);
            int removableMask = UnitMask(LogicalDriveHelper.RemovableDrivesKey);
            int opticalInserted = opticalMask & ~_opticalMask;
            int opticalRemoved = _opticalMask & ~opticalMask;
            int removableInserted = removableMask & ~_removableMask;
            int removableRemoved = _removableMask & ~removableMask;
            _opticalMask = opticalMask;
            _removableMask = removableMask;

            Raise(OnOpticalInserted, opticalInserted);
            Raise(OnOpticalRemoved, opticalRemoved);
            Raise(OnRemovableInserted, removableInserted);
            Raise(OnRemovableRemoved, removableRemoved);
        }

        private static void Raise(DeviceVolumeAction handler, int unitMask)
        {
            if (unitMask != 0 && handler != null)
            {
                handler(unitMask);
            }
        }

        /// <summary>
        /// The unit mask of the connected drives of a drive list setting.
        /// </summary>
        private static int UnitMask(string key)
        {
            int mask = 0;
            foreach (string letter in LogicalDriveHelper.ConnectedDrives(key).Keys)
            {
                mask |= 1 << (letter[0] - 'A');
            }
            return mask;
        }

        #endregion
    }

    #endregion
}
