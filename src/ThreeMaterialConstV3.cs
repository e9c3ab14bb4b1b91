/// <summary>
/// Holds the JSON keys read for material colors and texture maps, and the Unity shader property
/// names used when setting textures.
/// </summary>
public class ThreeMaterialConstV3
{
    /** material 颜色 */
    public static string THREE_COLOR_DIFFUSE = "fP6";
    public static string THREE_COLOR_SPECULAR = "6bb";
    public static string THREE_COLOR_EMISSIVE = "PJ9";

    /** material texture */
    public static string THREE_MAP_DIFFUSE_NAME = "DsL";
    public static string THREE_MAP_NORMAL_NAME = "QUp";

    /** UIImage texture*/
    public static string TEXTURE_DIFFUSE = "_MainTex";
    public static string TEXTURE_NORMAL = "_BumpMap";

}
