/*
 * Exposes WMCreateEditor from WMVCore.dll as a static P/Invoke call that hands back a metadata
 * editor COM interface through an out parameter.
 */
using System.Runtime.InteropServices;


namespace Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper
{
    // DLL Functions -------------------------------------------------------------------------------------------

    public class WMFSDKFunctions
    {
        /// <summary>
        /// ExactSpelling makes the runtime bind to the export name exactly as written, with no W
        /// suffix; the uint return carries the native status code.
        /// </summary>
        [DllImport("WMVCore.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern uint  WMCreateEditor([MarshalAs(UnmanagedType.Interface)]out IWMMetadataEditor  ppMetadataEditor);
    }
}
