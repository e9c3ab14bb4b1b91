/*
 * Reads one texture slot of a material from its JSON, using keys built by putting the map name
 * into the ThreeTextureConstV3 templates. It can later load the image file's raw bytes from the
 * package folder.
 */
using System.Collections.Generic;
using System.IO;
using TinyJSON;

public class ThreeTextureImporterV3
{
    /**
     * 从json返回ThreeTexture, 没有该texture时返回null
     */
    public static ThreeTextureV3 fromJson(Variant jso, string mapName)
    {
        ThreeTextureV3 texture = new ThreeTextureV3();
        try
        {
            // Only a missing file-name key gives null. Offset, wrap and anisotropy are read
            // outside the try, so once the file name is present their keys must exist too.
            texture.fileName = jso[string.Format(ThreeTextureConstV3.THREE_MAP_NAME, mapName)].Make<string>();
        }
        catch (KeyNotFoundException)
        {
            return null;
        }
        texture.offset = jso[string.Format(ThreeTextureConstV3.THREE_MAP_OFFSET, mapName)].Make<float[]>();
        texture.wrap = jso[string.Format(ThreeTextureConstV3.THREE_MAP_WRAP, mapName)].Make<string[]>();
        texture.anisotropy = jso[string.Format(ThreeTextureConstV3.THREE_MAP_ANISOTROPY, mapName)].Make<int>();
        return texture;
    }

    /**
     * 从目录中读取texture文件
     */
    public static void readTexture(ThreeTextureV3 texture, string folder)
    {
        texture.texture = File.ReadAllBytes(Path.Combine(folder, texture.fileName));
    }
}
