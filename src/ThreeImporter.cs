/*
 * Imports a packaged three-format model into a Unity GameObject, either synchronously or through a
 * background thread. The async path parses the package on a worker thread, then hands off through
 * a UnityInvoker to a callback that builds the GameObject and marks the returned request done.
 * ProcessState carries the file name, invoker, parsed model and request across both steps. Its
 * Done releases the invoker and flags the request even when parsing or building failed, leaving
 * threeGameObject null in that case. A separate helper extracts a zip archive, skipping entries
 * whose paths resolve outside the destination folder.
 */
using System;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using UnityEngine;

public class ThreeImporter
{
    public class ThreeAsyncRequest
    {
        /// <summary>
        /// Callers poll this flag. It turns true once startCreateGameObject finishes, whether or
        /// not threeGameObject was set.
        /// </summary>
        public bool isDone
        {
            get;
            private set;
        }

        public GameObject threeGameObject;

        public void Done()
        {
            isDone = true;
        }
    }

    class ProcessState
    {
        public string packageFileName;
        public UnityInvoker invoker;
        public ThreeModelV3 threeModel;
        public ThreeAsyncRequest request;

        /// <summary>
        /// Null checks and cleared fields make a second call do nothing.
        /// </summary>
        public void Done()
        {
            if (invoker != null)
            {
                invoker.destroy();
                invoker = null;
            }
            if (request != null)
            {
                request.Done();
                request = null;
            }
        }
    }

    /// <summary>
    /// Returns at once. The request's isDone becomes true later, after both the worker thread and
    /// the invoker callback have run.
    /// </summary>
    public static ThreeAsyncRequest importAsync(string packageFileName)
    {
        ProcessState state = new ProcessState();
        state.packageFileName = packageFileName;
        state.invoker = UnityInvoker.getInvoker();
        state.request = new ThreeAsyncRequest();
        startAsyncImport(state);
        return state.request;
    }

    static void startAsyncImport(ProcessState state)
    {
        Thread thread = new Thread(importPackageRunner);
        thread.Start(state);
    }

    static void importPackageRunner(object args)
    {
        ProcessState state = args as ProcessState;
        try
        {
            state.threeModel = ThreePackageImporterV3.import(state.packageFileName);
        }
        catch (Exception ex)
        {
            Debug.LogError("import package error: " + ex.ToString());
        }
        finally
        {
            // Runs even when import threw, so the next step still executes, logs the null model
            // and completes the request.
            state.invoker.invoke(startCreateGameObject, state);
        }
    }

    static void startCreateGameObject(object args)
    {
        ProcessState state = args as ProcessState;
        try
        {
            if (state.threeModel == null)
            {
                throw new Exception("can't import three model");
            }
            state.request.threeGameObject = ThreeModelImporterV3.toGameObject(state.threeModel);
        }
        catch (Exception ex)
        {
            Debug.LogError("create three model GameObject error: " + ex.ToString());
        }
        finally
        {
            state.Done();
        }
    }

    /**
    * 从package文件(a.out)中导入Three模型
    * 返回GameObject类型的3d model
    **/
    public static GameObject import(string packageFileName)
    {
        // 转换为ThreeModelV3
        ThreeModelV3 threeModel = ThreePackageImporterV3.import(packageFileName);

        // 生成ThreeModel GameObject
        return ThreeModelImporterV3.toGameObject(threeModel);
    }

    /**
     * 解压zip文件至某一目录
     * @param srcFile .zip文件路径
     * @param dstPath 输出目录路径
     */
    public static void unzip(string srcFile, string dstPath)
    {
        // Entries are checked against this absolute form of the destination. An empty destination
        // stands for the current directory.
        string baseDir = Path.GetFullPath(string.IsNullOrEmpty(dstPath) ? "." : dstPath);

        using (ZipInputStream zipInput = new ZipInputStream(File.OpenRead(srcFile)))
        {
            ZipEntry entry;

            while ((entry = zipInput.GetNextEntry()) != null)
            {
                // GetDirectoryName of a bare file name is empty, so such entries land directly in
                // dstPath.
                string dir = Path.Combine(dstPath, Path.GetDirectoryName(entry.Name) ?? String.Empty);
                string filename = Path.GetFileName(entry.Name);

                // An entry whose directory or full file path resolves outside baseDir, e.g.
                // "../x.txt", is skipped and nothing is written.
                if (!isInsideFolder(dir, baseDir))
                {
                    continue;
                }
                if (filename != String.Empty && !isInsideFolder(Path.Combine(dir, filename), baseDir))
                {
                    continue;
                }

                // Directory entries have an empty file name and only create their folder.
                if (dir.Length > 0)
                {
                    Directory.CreateDirectory(dir);
                }

                if (filename != String.Empty)
                {
                    using (FileStream streamWriter = File.Create(Path.Combine(dir, filename)))
                    {
                        byte[] mapData = new byte[ThreePackageConstV3.IO_BUFFER_SIZE];

                        int size;
                        // Copies the entry in IO_BUFFER_SIZE chunks. The final Read returns 0, and
                        // the matching Write of 0 bytes writes nothing.
                        do
                        {
                            size = zipInput.Read(mapData, 0, mapData.Length);
                            streamWriter.Write(mapData, 0, size);
                        } while (size > 0);
                    }
                }
            }
        }
    }

    private static bool isInsideFolder(string path, string baseFull)
    {
        // An empty path counts as the current directory.
        string full = Path.GetFullPath(path.Length > 0 ? path : ".");
        // Appending the separator stops a sibling such as "/out2" from matching base "/out".
        string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
        return full == baseFull || full.StartsWith(prefix, StringComparison.Ordinal);
    }
}
