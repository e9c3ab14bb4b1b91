/*
 * Builds a Unity GameObject with a MeshFilter, a MeshRenderer and a ResourcesManager from a
 * ThreeModelV3. toGameObject walks the faces once. For each face it copies every corner as a new
 * vertex, with its normal, first-layer UV and colour, and adds the face's triangles to the submesh
 * that face.material selects. The mesh and every material from ThreeMaterialImporterV3.toMaterial
 * go to the same ResourcesManager. The get helpers read the model's flat arrays by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThreeModelImporterV3
{
    /**
     * 从ThreeModel生成GameObject
     * 每个face的顶点单独生成, 四边形拆为两个三角形, 每个material一个submesh
     */
    public static GameObject toGameObject(ThreeModelV3 model)
    {
        GameObject gameObject = new GameObject("ThreeModel");
        ResourcesManager resMgr = gameObject.AddComponent<ResourcesManager>();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Color> colors = new List<Color>();
        bool hasNormals = false, hasUvs = false, hasColors = false;

        // At least one submesh, so a model without materials still gets a mesh; its faces must
        // then all carry material 0, because face.material indexes this array.
        int subMeshCount = System.Math.Max(1, model.materials.Count);
        List<int>[] triangles = new List<int>[subMeshCount];
        for (int i = 0; i < subMeshCount; i++)
        {
            triangles[i] = new List<int>();
        }

        foreach (ThreeFaceV3 face in model.faces)
        {
            // Corners are never shared between faces: a cube of six quads gives 24 vertices, and
            // this face's corners take indices first to first + n - 1.
            int first = vertices.Count;
            int n = face.vertices.Length;
            for (int i = 0; i < n; i++)
            {
                // readFace reverses the winding of the vertex indices only (2nd and last swapped);
                // the UV, normal and colour indices keep the file's order, so corner i takes corner j's.
                int j = i == 1 ? n - 1 : (i == n - 1 ? 1 : i);
                vertices.Add(getVector3(model.vertices, face.vertices[i]));
                normals.Add(face.normals != null ? getVector3(model.normals, face.normals[j]) : Vector3.zero);
                uvs.Add(face.uvs != null && face.uvs.Length > 0 ? getVector2(model.uvs[0], face.uvs[0][j]) : Vector2.zero);
                colors.Add(face.colors != null ? getColor(model.colors[face.colors[j]]) : new Color(1f, 1f, 1f));
            }
            // A flag is set if any face has that attribute. Faces without it add zero normals,
            // zero UVs or white, so every array stays as long as vertices, as Unity requires.
            hasNormals |= face.normals != null;
            hasUvs |= face.uvs != null && face.uvs.Length > 0;
            hasColors |= face.colors != null;

            List<int> subMesh = triangles[face.material];
            subMesh.Add(first);
            subMesh.Add(first + 1);
            subMesh.Add(first + 2);
            // A triangle gives (0,1,2); a quad also adds (0,2,3), splitting it along the diagonal
            // from corner 0 to corner 2.
            if (n == 4)
            {
                subMesh.Add(first);
                subMesh.Add(first + 2);
                subMesh.Add(first + 3);
            }
        }

        Mesh mesh = new Mesh();
        resMgr.addResrouce(mesh);
        mesh.vertices = vertices.ToArray();
        if (hasNormals)
        {
            mesh.normals = normals.ToArray();
        }
        if (hasUvs)
        {
            mesh.uv = uvs.ToArray();
        }
        if (hasColors)
        {
            mesh.colors = colors.ToArray();
        }
        // Vertices are assigned before any triangles, because triangle indices are checked against
        // them, and subMeshCount is set before SetTriangles, which rejects a submesh index at or
        // above it.
        mesh.subMeshCount = subMeshCount;
        for (int i = 0; i < subMeshCount; i++)
        {
            mesh.SetTriangles(triangles[i].ToArray(), i);
        }
        gameObject.AddComponent<MeshFilter>().mesh = mesh;

        Material[] materials = new Material[model.materials.Count];
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = ThreeMaterialImporterV3.toMaterial(model.materials[i], resMgr);
        }
        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        if (materials.Length > 0)
        {
            renderer.materials = materials;
        }

        return gameObject;
    }

    static Vector3 getVector3(float[] data, uint index)
    {
        // Positions and normals: x mirrored into Unity's left-handed space, the other half of readFace's reversed winding.
        return new Vector3(-data[index * 3], data[index * 3 + 1], data[index * 3 + 2]);
    }

    static Vector2 getVector2(float[] data, uint index)
    {
        // For example, index 2 reads data[4] and data[5]; v is not flipped.
        return new Vector2(data[index * 2], data[index * 2 + 1]);
    }

    /// <summary>
    /// Colours are stored as 0xRRGGBB.
    /// </summary>
    static Color getColor(uint hex)
    {
        // For example, 0xFF8000 gives (1, 0.502, 0); bits above the low 24 are ignored.
        return new Color(((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f);
    }
}
