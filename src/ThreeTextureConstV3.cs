/// <summary>
/// Texture key strings: the repeat wrap-mode value, plus name, offset, wrap and anisotropy key
/// patterns with a {0} slot.
/// </summary>
public class ThreeTextureConstV3
{
    public static string THREE_WRAP_MODE_REPEAT = "rTX";
    public static string THREE_MAP_NAME = "DEz{0}";
    public static string THREE_MAP_OFFSET = "3cC{0}";
    public static string THREE_MAP_WRAP = "kDT{0}";
    public static string THREE_MAP_ANISOTROPY = "ROb{0}";
}
