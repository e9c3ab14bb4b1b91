/*
 * Decodes one face from a flat list of unsigned integers. The list holds a type bitmask word, then
 * vertex indices, then optional material, UV, normal and color indices in a fixed order that the
 * bitmask selects. The caller passes offset by reference, so after each call it points at the next
 * face's type word.
 */
using System.Collections.Generic;
using TinyJSON;

public class ThreeFaceImporterV3
{
    /**
    * 构建ThreeFace
    */
    public static ThreeFaceV3 readFace(List<uint> data, ref int offset, int noUvs)
    {
        ThreeFaceV3 face = new ThreeFaceV3();
        // The first word is the bitmask. Offset advances past every word consumed, and reading
        // past the end of the list throws ArgumentOutOfRangeException.
        face.type = new ThreeFaceTypeV3(data[offset++]);

        int faceVertices = face.type.isQuad() ? 4 : 3;
        face.vertices = new uint[faceVertices];
        for (int i = 0; i < faceVertices; i++)
        {
            face.vertices[i] = data[offset++];
        }
        // Swapping indices reverses the winding order: quad [a,b,c,d] becomes [a,d,c,b], and
        // triangle [a,b,c] becomes [a,c,b].
        if (faceVertices == 4)
        {
            uint value = face.vertices[1];
            face.vertices[1] = face.vertices[3];
            face.vertices[3] = value;
        }
        else
        {
            uint value = face.vertices[1];
            face.vertices[1] = face.vertices[2];
            face.vertices[2] = value;
        }

        if (face.type.hasMaterial())
        {
            face.material = data[offset++];
        }

        if (face.type.hasFaceVertexUv())
        {
            // Holds one index set per UV layer, each the length of the vertex count. A noUvs of
            // zero gives an empty array and reads no words.
            face.uvs = new uint[noUvs][];
            for (int i = 0; i < noUvs; i++)
            {
                face.uvs[i] = new uint[faceVertices];
                for (int j = 0; j < faceVertices; j++)
                {
                    face.uvs[i][j] = data[offset++];
                }
            }
        }

        // A face normal or face color index is skipped; only the per-vertex ones are kept.
        if (face.type.hasFaceNormal())
        {
            offset++;
        }
        if (face.type.hasFaceVertexNormal())
        {
            face.normals = new uint[faceVertices];
            for (int j = 0; j < faceVertices; j++)
            {
                face.normals[j] = data[offset++];
            }
        }

        if (face.type.hasFaceColor())
        {
            offset++;
        }
        if (face.type.hasFaceVertexColor())
        {
            face.colors = new uint[faceVertices];
            for (int j = 0; j < faceVertices; j++)
            {
                face.colors[j] = data[offset++];
            }
        }

        return face;
    }
}
