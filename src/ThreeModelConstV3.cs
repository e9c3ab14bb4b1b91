/// <summary>
/// Key strings naming a model's faces, vertices, normals, colors, UVs and materials sections.
/// </summary>
public class ThreeModelConstV3
{
    public static string THREE_FACES = "iXt";
    public static string THREE_VERTICES = "xIb";
    public static string THREE_NORMALS = "jyY";
    public static string THREE_COLORS = "PAx";
    public static string THREE_UVS = "wNE";
    public static string THREE_MATERIALS = "swl";
}
