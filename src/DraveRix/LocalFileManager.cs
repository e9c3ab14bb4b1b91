/*
 * Gives one shared LocalFileManager, created the first time Instance is read; its CheckFileState
 * maps File.Exists onto FileState, so a null, empty or malformed path reads as NotExist.
 */
using System.IO;

namespace DraveRix{

	public enum FileState{
		NotExist,
		Exist
	}

	/// <summary>
	/// Tells whether a local file exists.
	/// </summary>
	public class LocalFileManager{
		private static LocalFileManager s_Instance;

		public static LocalFileManager Instance{
			get{
				if(s_Instance == null){
					s_Instance = new LocalFileManager();
				}

				return s_Instance;
			}
		}

		public FileState CheckFileState(string path){
			return File.Exists(path) ? FileState.Exist : FileState.NotExist;
		}
	}
}
