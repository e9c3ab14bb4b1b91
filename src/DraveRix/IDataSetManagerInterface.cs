/*
 * Interface for registering constant, local and cloud MetaioPattern data sets, removing them,
 * loading every registered set in one call and listing the loaded sets or all sets. Events report
 * when a load or an unload has finished.
 */
namespace DraveRix{

	public interface IDataSetManagerInterface{
		event System.EventHandler LoadDataSetCompleteEvent;
		event System.EventHandler UnloadDataSetCompleteEvent;

		void AddConstDataSets(MetaioPattern[] patterns);
		void AddLocalDataSets(MetaioPattern[] patterns);
		void AddCloudDataSets(MetaioPattern[] patterns);
		void RemoveDataSets(MetaioPattern[] patterns);
		void LoadAllDataSets();
		MetaioPattern[] GetLoadedDataSets();
		MetaioPattern[] GetAllDataSets();
	}
}
