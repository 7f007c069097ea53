using System.Runtime.InteropServices;

namespace Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper
{
    // Declarations of the Windows Media Format SDK (WMVCore.dll) types that MediaFileController uses.
    // Each interface declares its methods in vtable order up to the last one called.

    /// <summary>
    /// Data type of a header attribute's value.
    /// </summary>
    public enum WMT_ATTR_DATATYPE
    {
        WMT_TYPE_DWORD = 0,
        WMT_TYPE_STRING = 1,
        WMT_TYPE_BINARY = 2,
        WMT_TYPE_BOOL = 3,
        WMT_TYPE_QWORD = 4,
        WMT_TYPE_WORD = 5,
        WMT_TYPE_GUID = 6
    }

    /// <summary>
    /// The metadata editor object made by WMFSDKFunctions.WMCreateEditor. Its header is read
    /// through IWMHeaderInfo3, which the same object implements.
    /// </summary>
    [ComImport]
    [Guid("96406BD9-2B2B-11d3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMMetadataEditor
    {
        void Open([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);

        void Close();
    }

    /// <summary>
    /// Reads the attributes of a file's header. A call with null buffers returns only the name and
    /// value lengths; the name comes back with its terminating null character.
    /// </summary>
    [ComImport]
    [Guid("15CC68E3-27CC-4ecd-B222-3F5D02D80BD5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMHeaderInfo3
    {
        void GetAttributeCount([In] ushort wStreamNum, [Out] out ushort pcAttributes);

        void GetAttributeByIndex([In] ushort wIndex,
                                 [In, Out] ref ushort pwStreamNum,
                                 [Out, MarshalAs(UnmanagedType.LPWStr)] string pwszName,
                                 [In, Out] ref ushort pcchNameLen,
                                 [Out] out WMT_ATTR_DATATYPE pType,
                                 [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pValue,
                                 [In, Out] ref ushort pcbLength);
    }
}
