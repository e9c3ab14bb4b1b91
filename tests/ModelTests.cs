/*
 * Tests that a zipped model package, built in a temporary folder from a JSON description, float
 * and uint buffers and a PNG, imports into one mesh with two submeshes and two materials, both at
 * once and over engine frames. The constructor resets the engine and creates a folder unique to
 * the test instance, and Dispose resets the engine again and deletes that folder with everything
 * in it. WritePackage builds the package, and CheckModel holds the assertions that every
 * successful import must pass. RunUntil pumps frames for imports that finish on another thread.
 * The manager tests add sharing of one model between callbacks and its destruction after the last
 * release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using DraveRix;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// Model packages through ThreeImporter and AssetModelManager.
public class ModelTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps each test's packages and unzipped output apart from every
    /// other test's.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "modeltests-" + Guid.NewGuid().ToString("N"));

    public ModelTests()
    {
        Engine.Reset();
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Packs each float as 4 bytes in BitConverter's byte order, one after another; Floats(1, 2)
    /// gives 8 bytes.
    /// </summary>
    static byte[] Floats(params float[] values)
    {
        byte[] bytes = new byte[values.Length * 4];
        for (int i = 0; i < values.Length; i++)
        {
            BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 4);
        }
        return bytes;
    }

    /// <summary>
    /// Same 4-byte layout as Floats, for the uint face stream.
    /// </summary>
    static byte[] UInts(params uint[] values)
    {
        byte[] bytes = new byte[values.Length * 4];
        for (int i = 0; i < values.Length; i++)
        {
            BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 4);
        }
        return bytes;
    }

    /// <summary>
    /// Entry names are taken exactly as given, which lets a test put a path such as ../evil.txt
    /// into the archive.
    /// </summary>
    static void Zip(string file, Dictionary<string, byte[]> entries)
    {
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
        {
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                zip.PutNextEntry(new ZipEntry(entry.Key));
                zip.Write(entry.Value, 0, entry.Value.Length);
                zip.CloseEntry();
            }
        }
    }

    // A quad (material 0, textured, per-corner UVs) and a triangle (material 1, green, normals +z).
    string WritePackage(string name)
    {
        // A blank 4x2 texture; CheckModel checks only its size after the import.
        Texture2D png = new Texture2D(4, 2);
        // The values 0.5, 0.25 and 4 reappear in CheckModel as the first material's texture offset
        // and aniso level, and [0,1,0] as the second material's colour; tex.png is the entry
        // written below.
        string json = "{\"wNE\":1,\"swl\":["
            + "{\"fP6\":[1,1,1],\"DEzDsL\":\"tex.png\",\"3cCDsL\":[0.5,0.25],\"kDTDsL\":[\"rTX\",\"rTX\"],\"RObDsL\":4},"
            + "{\"fP6\":[0,1,0]}]}";
        string file = Path.Combine(dir, name);
        // The buffers hold five points of three floats, (0,0,0), (1,0,0), (1,1,0), (0,1,0) and
        // (2,0,0), four UV pairs and one normal (0,0,1); the face stream uses points 0 to 3 with
        // material 0 and UVs 0 to 3, then points 1, 4 and 2 with material 1.
        Zip(file, new Dictionary<string, byte[]>
        {
            { "data/fnT", Encoding.UTF8.GetBytes(json) },
            { "data/vXR", Floats(0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 2, 0, 0) },
            { "data/yT10", Floats(0, 0, 1, 0, 1, 1, 0, 1) },
            { "data/DSi", Floats(0, 0, 1) },
            // type 11 = quad | material | vertex uv; type 114 = material | face normal | vertex normal | face colour
            { "data/0v9", UInts(11, 0, 1, 2, 3, 0, 0, 1, 2, 3, 114, 1, 4, 2, 1, 0, 0, 0, 0, 0) },
            { "data/tex.png", png.EncodeToPNG() },
        });
        return file;
    }

    /// <summary>
    /// Frames run 2 ms apart until the condition holds or 10 seconds pass, and the final assert
    /// makes a stuck import fail the test instead of hanging it.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < 10)
        {
            Engine.Frame();
            Thread.Sleep(2);
        }
        Assert.True(done());
    }

    static void CheckModel(GameObject model)
    {
        Assert.NotNull(model);
        Mesh mesh = model.GetComponent<MeshFilter>().mesh;
        // One submesh per material; 7 vertices because the quad's 4 and the triangle's 3 are not
        // shared, and 9 indices for the quad's two triangles plus the one triangle.
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(7, mesh.vertices.Length);
        int[] triangles = mesh.triangles;
        Assert.Equal(9, triangles.Length);
        // The quad's first triangle, wound as readFace turns it and mirrored in x: (0,0,0), (0,1,0), (-1,1,0).
        Assert.Equal(new Vector3(0, 1, 0), mesh.vertices[triangles[1]]);
        Assert.Equal(new Vector3(-1, 1, 0), mesh.vertices[triangles[2]]);
        // (0,1,0) mirrors back to the fourth point, which gets the fourth UV pair, (0,1).
        Assert.Equal(new Vector2(0, 1), mesh.uv[triangles[1]]);
        // The triangle's front side, cross(b-a, c-a), faces the way of its normal.
        Vector3 a = mesh.vertices[triangles[6]];
        Vector3 front = Vector3.Cross(mesh.vertices[triangles[7]] - a, mesh.vertices[triangles[8]] - a);
        Assert.True(Vector3.Dot(front, mesh.normals[triangles[6]]) > 0);

        // Material order follows the material index in the face stream, so index 0 is the textured
        // one.
        Material[] materials = model.GetComponent<MeshRenderer>().materials;
        Assert.Equal(2, materials.Length);
        Texture texture = materials[0].mainTexture;
        Assert.Equal(4, texture.width);
        Assert.Equal(2, texture.height);
        Assert.Equal("tex.png", texture.name);
        Assert.Equal(TextureWrapMode.Repeat, texture.wrapMode);
        Assert.Equal(4, texture.anisoLevel);
        Assert.Equal(new Vector2(0.5f, 0.25f), materials[0].mainTextureOffset);
        Assert.Equal(new Color(0, 1, 0), materials[1].color);
        Assert.Null(materials[1].mainTexture);
    }

    [Fact]
    public void ImportBuildsTheModelAtOnce()
    {
        // The synchronous call returns the finished root directly.
        CheckModel(ThreeImporter.import(WritePackage("a.out")));
    }

    [Fact]
    public void ImportAsyncCompletesOverFrames()
    {
        ThreeImporter.ThreeAsyncRequest request = ThreeImporter.importAsync(WritePackage("a.out"));
        // isDone is still false right after the call, so the work cannot all have been done inside
        // importAsync.
        Assert.False(request.isDone);
        RunUntil(() => request.isDone);
        CheckModel(request.threeGameObject);
    }

    [Fact]
    public void ImportAsyncOfANonZipCompletesWithoutModel()
    {
        string file = Path.Combine(dir, "bad.spm");
        // Text that is not a zip must still end the request, with no model.
        File.WriteAllText(file, "not a zip");
        ThreeImporter.ThreeAsyncRequest request = ThreeImporter.importAsync(file);
        RunUntil(() => request.isDone);
        Assert.Null(request.threeGameObject);
    }

    [Fact]
    public void UnzipSkipsEntriesOutsideTheFolder()
    {
        string zip = Path.Combine(dir, "p.zip");
        Zip(zip, new Dictionary<string, byte[]>
        {
            { "../evil.txt", new byte[] { 1 } },
            { "sub/ok.txt", new byte[] { 2 } },
        });
        string outDir = Path.Combine(dir, "out");
        // The ../ entry would land in dir itself, one level above outDir, so the first assert
        // looks there, while the normal entry keeps its sub folder.
        ThreeImporter.unzip(zip, outDir);
        Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
        Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(outDir, "sub", "ok.txt")));
    }

    [Fact]
    public void ModelManagerSharesOneModelAndReleasesItOnTheLastRelease()
    {
        AssetModelManager manager = new GameObject("Main").AddComponent<AssetModelManager>();
        string path = WritePackage("model.spm");
        GameObject first = null, second = null;
        AssetsManagerBase.AssetReadyCallback one = args => first = ((AssetModelManager.ModelReadyCallbackArgs)args).ModelRoot;
        AssetsManagerBase.AssetReadyCallback two = args => second = ((AssetModelManager.ModelReadyCallbackArgs)args).ModelRoot;
        // Two callbacks for the same path must both receive one and the same root object.
        manager.Request(path, one);
        manager.Request(path, two);
        RunUntil(() => first != null && second != null);
        Assert.Same(first, second);
        Mesh mesh = first.GetComponent<MeshFilter>().mesh;
        Texture texture = first.GetComponent<MeshRenderer>().materials[0].mainTexture;

        // Release is per callback: after the first release the model survives a frame, and after
        // the second the next frame destroys the root, its mesh and its texture, which Unity's ==
        // then reports as null.
        manager.Release(path, one);
        Engine.Frame();
        Assert.True(first != null);
        manager.Release(path, two);
        Engine.Frame();
        Assert.True(first == null);
        Assert.True(mesh == null);
        Assert.True(texture == null);

        // Released before its import ends: the root it brings is destroyed, not left behind.
        manager.Request(path, one);
        manager.Release(path, one);
        Thread.Sleep(500);                  // the import thread ends; the next frame builds its root
        Engine.Frame();
        // The earlier model is already gone, so any MeshFilter found here would belong to the late
        // root.
        Assert.Null(UnityEngine.Object.FindObjectOfType<MeshFilter>());
    }

    [Fact]
    public void ModelManagerAnswersAnotherExtensionAsFailed()
    {
        AssetModelManager manager = new GameObject("Main").AddComponent<AssetModelManager>();
        string path = Path.Combine(dir, "model.obj");
        // The file is a valid package, so the failure can only come from its .obj extension.
        File.Copy(WritePackage("x.spm"), path);
        AssetsManagerBase.AssetReadyCallbackArgs result = null, again = null;
        manager.Request(path, args => result = args);
        RunUntil(() => result != null);
        Assert.False(result.IsSuccessed);
        // Asked again while the first request still holds it: answered again.
        manager.Request(path, args => again = args);
        RunUntil(() => again != null);
        Assert.False(again.IsSuccessed);
    }
}
