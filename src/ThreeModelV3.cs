using System.Collections.Generic;

/// <summary>
/// A model read from a package: flat little-endian arrays (xyz per vertex and normal, uv per UV
/// layer entry, one colour per entry), the faces indexing them and the materials.
/// </summary>
public class ThreeModelV3
{
    public float[] vertices;
    public float[] normals;
    public uint[] colors;
    public float[][] uvs;
    public List<ThreeFaceV3> faces = new List<ThreeFaceV3>();
    public List<ThreeMaterialV3> materials = new List<ThreeMaterialV3>();
}
