/// <summary>
/// A material read from the model JSON; unset colours and textures stay null.
/// </summary>
public class ThreeMaterialV3
{
    public float[] colorDiffuse;
    public float[] colorSpecular;
    public float[] colorEmissive;
    public ThreeTextureV3 textureDiffuse;
    public ThreeTextureV3 textureNormal;
}
