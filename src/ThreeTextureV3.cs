/// <summary>
/// A material's texture map: its file name in the package, the file's bytes and its settings.
/// </summary>
public class ThreeTextureV3
{
    public string fileName;
    public byte[] texture;
    public float[] offset;
    public string[] wrap;
    public int anisotropy;
}
