/*
 * Turns material JSON into a ThreeMaterialV3 and then into a Unity Material. fromJson reads
 * diffuse, specular and emissive colors plus diffuse and normal texture entries. readTextures
 * passes each present texture to ThreeTextureImporterV3 with a folder. toMaterial builds a
 * Diffuse-shader Material from the diffuse color and texture and registers it with a
 * ResourcesManager.
 */
using UnityEngine;
using TinyJSON;
using System.Collections.Generic;

public class ThreeMaterialImporterV3
{

    static float[] colorFromJson(Variant jso, string key)
    {
        try
        {
            // A KeyNotFoundException from a missing key becomes null, which toMaterial treats as
            // no color.
            return jso[key].Make<float[]>();
        }
        catch (KeyNotFoundException)
        {
            return null;
        }
    }

    /**
     * 从json返回ThreeMaterial
     */
    public static ThreeMaterialV3 fromJson(Variant jso)
    {
        ThreeMaterialV3 material = new ThreeMaterialV3();
        material.colorDiffuse = colorFromJson(jso, ThreeMaterialConstV3.THREE_COLOR_DIFFUSE);
        material.colorSpecular = colorFromJson(jso, ThreeMaterialConstV3.THREE_COLOR_SPECULAR);
        material.colorEmissive = colorFromJson(jso, ThreeMaterialConstV3.THREE_COLOR_EMISSIVE);
        material.textureDiffuse = ThreeTextureImporterV3.fromJson(jso, ThreeMaterialConstV3.THREE_MAP_DIFFUSE_NAME);
        material.textureNormal = ThreeTextureImporterV3.fromJson(jso, ThreeMaterialConstV3.THREE_MAP_NORMAL_NAME);
        return material;
    }

    /**
     * 读取material中的texture
     */
    public static void readTextures(ThreeMaterialV3 material, string folder)
    {
        if (material.textureDiffuse != null)
        {
            ThreeTextureImporterV3.readTexture(material.textureDiffuse, folder);
        }
        if (material.textureNormal != null)
        {
            ThreeTextureImporterV3.readTexture(material.textureNormal, folder);
        }
    }

    public static Material toMaterial(ThreeMaterialV3 material, ResourcesManager resMgr)
    {
        Material mtl = new Material(Shader.Find("Diffuse"));
        // Registered immediately, like the texture below, so the ResourcesManager receives every
        // Unity object this method creates.
        resMgr.addResrouce(mtl);

        if (material.colorDiffuse != null)
        {
            mtl.color = getColor(material.colorDiffuse);
        }
        if (material.textureDiffuse != null)
        {
            ThreeTextureV3 texture = material.textureDiffuse;
            // The 2x2 size is only initial; LoadImage resizes the texture to match the decoded
            // image.
            Texture2D texture2d = new Texture2D(2, 2);
            texture2d.LoadImage(texture.texture);
            mtl.SetTexture(ThreeMaterialConstV3.TEXTURE_DIFFUSE, texture2d);
            resMgr.addResrouce(texture2d);

            float[] offset = texture.offset;
            mtl.SetTextureOffset(ThreeMaterialConstV3.TEXTURE_DIFFUSE, new Vector2(offset[0], offset[1]));
            mtl.mainTexture.name = texture.fileName;
            mtl.mainTexture.anisoLevel = texture.anisotropy;
            // Only the first wrap entry is checked. Any other value leaves wrapMode as it was.
            if (texture.wrap[0] == ThreeTextureConstV3.THREE_WRAP_MODE_REPEAT)
            {
                mtl.mainTexture.wrapMode = TextureWrapMode.Repeat;
            }
        }

        return mtl;
    }

    static Color getColor(float[] c)
    {
        // Uses the first three entries as red, green and blue; alpha is 1.
        return new Color(c[0], c[1], c[2]);
    }
}
