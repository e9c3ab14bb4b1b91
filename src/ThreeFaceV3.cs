/// <summary>
/// One face read from the face stream: indices into the model's vertex, UV, normal and colour
/// arrays; the optional arrays stay null when the face type carries none.
/// </summary>
public class ThreeFaceV3
{
    public ThreeFaceTypeV3 type;
    public uint[] vertices;
    public uint material;
    public uint[][] uvs;
    public uint[] normals;
    public uint[] colors;
}
