/// <summary>
/// Names the package file, its data entry and per-part files, and sets the byte count per read when
/// unzipping. UVS_FILENAME has a {0} format slot.
/// </summary>
public class ThreePackageConstV3
{
    public static string MODEL_PACKAGE_NAME = "a.out";
    public static string MODEL_DATA_NAME = "data";

    public static string MODEL_FILENAME = "fnT";
    public static string VERTICES_FILENAME = "vXR";
    public static string NORMALS_FILENAME = "DSi";
    public static string COLORS_FILENAME = "3rS";
    public static string FACES_FILENAME = "0v9";
    public static string UVS_FILENAME = "yT1{0}";

    /** 每次读取字节数 */
    public static int IO_BUFFER_SIZE = 4 * 1024;
}
