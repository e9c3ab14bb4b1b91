/*
 * Reads a model package into a ThreeModelV3. The package is unzipped beside itself, then the model
 * JSON and the raw binary arrays in its data folder are loaded. The JSON supplies only the number
 * of UV layers and the material list. Vertices, normals, colours, UV layers and faces come from
 * separate binary files read by BinaryReader. The faces are decoded one after another from a
 * single stream of uints, and each material's textures are read from the same data folder.
 */
using System.Collections.Generic;
using System.IO;
using TinyJSON;

public class ThreePackageImporterV3
{
    /**
     * 解压package文件(a.out)至同目录下的文件夹, 读取data目录中的模型文件
     * 返回ThreeModelV3
     */
    public static ThreeModelV3 import(string packageFileName)
    {
        // For "model.pkg", the files go to "model.pkg_unzip", and the model data is in its
        // MODEL_DATA_NAME subfolder.
        string folder = packageFileName + "_unzip";
        ThreeImporter.unzip(packageFileName, folder);
        string dataFolder = Path.Combine(folder, ThreePackageConstV3.MODEL_DATA_NAME);

        Variant json = JSON.Load(File.ReadAllText(Path.Combine(dataFolder, ThreePackageConstV3.MODEL_FILENAME)));

        ThreeModelV3 model = new ThreeModelV3();
        model.vertices = readFloats(Path.Combine(dataFolder, ThreePackageConstV3.VERTICES_FILENAME));
        model.normals = readFloats(Path.Combine(dataFolder, ThreePackageConstV3.NORMALS_FILENAME));
        model.colors = readUInts(Path.Combine(dataFolder, ThreePackageConstV3.COLORS_FILENAME)).ToArray();

        int noUvs = json[ThreeModelConstV3.THREE_UVS].Make<int>();
        model.uvs = new float[noUvs][];
        for (int i = 0; i < noUvs; i++)
        {
            // UVS_FILENAME is a format string that takes the layer number, so with two layers the
            // files for 0 and 1 are read.
            model.uvs[i] = readFloats(Path.Combine(dataFolder, string.Format(ThreePackageConstV3.UVS_FILENAME, i)));
        }

        List<uint> faces = readUInts(Path.Combine(dataFolder, ThreePackageConstV3.FACES_FILENAME));
        int offset = 0;
        // readFace reads one face starting at offset and must move offset past it, or this loop
        // never ends.
        while (offset < faces.Count)
        {
            model.faces.Add(ThreeFaceImporterV3.readFace(faces, ref offset, noUvs));
        }

        Variant materials = json[ThreeModelConstV3.THREE_MATERIALS];
        for (int i = 0; i < materials.Count; i++)
        {
            ThreeMaterialV3 material = ThreeMaterialImporterV3.fromJson(materials[i]);
            ThreeMaterialImporterV3.readTextures(material, dataFolder);
            model.materials.Add(material);
        }

        return model;
    }

    /// <summary>
    /// A missing file reads as an empty array: a model may carry no normals, colours or UVs.
    /// </summary>
    static float[] readFloats(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return new float[0];
        }
        using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
        {
            // Four bytes per value, and trailing bytes are dropped: a 10-byte file gives two
            // floats.
            float[] values = new float[reader.BaseStream.Length / 4];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = reader.ReadSingle();
            }
            return values;
        }
    }

    static List<uint> readUInts(string fileName)
    {
        List<uint> values = new List<uint>();
        if (!File.Exists(fileName))
        {
            return values;
        }
        using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
        {
            long count = reader.BaseStream.Length / 4;
            for (long i = 0; i < count; i++)
            {
                values.Add(reader.ReadUInt32());
            }
        }
        return values;
    }
}
