/*
 * Keeps three lists of tracking patterns, const, local and cloud, and builds them into one
 * tracking configuration for the SDK. An id is meant to live in only one list: adding a const
 * pattern evicts the same id from local and cloud, while a local or cloud add is skipped when the
 * id is already held by one of the other lists. The local and cloud lists act as bounded queues
 * with the newest entry last, trimmed from the front. LoadAllDataSets turns all three lists into
 * XML, loads it, records what was loaded and reports each pattern's returned id through
 * LoadDataSetCompleteEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using metaio;

namespace DraveRix{

	/// <summary>
	/// Data set manager.
	/// </summary>
	public class DataSetManager : MonoBehaviour, IDataSetManagerInterface{
			
		/// <summary>
		/// On success PatternCosIdDic maps each loaded pattern to the id AddPattern returned for
		/// it; on failure IsSuccess is false and the map is null.
		/// </summary>
		public class LoadDataSetCompleteEventArgs : System.EventArgs{
			public bool IsSuccess;
			public Dictionary<MetaioPattern, int> PatternCosIdDic;
		}

		private static DataSetManager s_Instance;
		
		/// <summary>
		/// Size caps for the local and cloud lists; a single add call longer than the cap raises
		/// the limit to that call's length.
		/// </summary>
		public int MaxLocalPatternNumber = 20;
		public int MaxCloudPatternNumber = 10;
		
		/// <summary>
		/// Const patterns are never trimmed, and RemoveDataSets does not touch them.
		/// </summary>
		private List<MetaioPattern> constPatternList = new List<MetaioPattern>();
		private List<MetaioPattern> localPatternList = new List<MetaioPattern>();
		private List<MetaioPattern> cloudPatternList = new List<MetaioPattern>();
		
		/// <summary>
		/// Snapshot of the patterns in the last successful load; emptied when a load fails.
		/// </summary>
		private List<MetaioPattern> loadedPatternList = new List<MetaioPattern>();
		
		public event System.EventHandler LoadDataSetCompleteEvent;
		public event System.EventHandler UnloadDataSetCompleteEvent;
		
		#region public		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static DataSetManager Instance{
			get{
				if(s_Instance == null && Config.EnableDebugError()){
					Debug.LogError("Can't found DataSetManager");
				}
				
				return s_Instance;
			}
		}
		
		/// <summary>
		/// Adds const data sets.
		/// </summary>
		/// <param name="patterns">Patterns.</param>
		public void AddConstDataSets(MetaioPattern[] patterns){
			foreach(MetaioPattern pattern in patterns){
				// remove if it's exist in local and cloud list
				if(localPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0
					|| cloudPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0){
					// Const wins over local and cloud: the same id is taken out of both before the
					// const add.
					RemoveDataSets(new MetaioPattern[]{pattern});
					if(Config.EnableDebugLog()){
						Debug.Log("Add const dataset but already exist with id : " + pattern.Id);
					}
				}
				
				// An id already in the const list keeps its existing pattern object; the new one
				// is not swapped in.
				if(constPatternList.FindIndex(ptn => ptn.Id == pattern.Id) < 0){
					constPatternList.Add(pattern);
				}
				
				// Logged for every input pattern, including ones skipped because the id was
				// already const.
				if(Config.EnableDebugLog()){
					Debug.Log("Add const dataset with id : " + pattern.Id);
				}
			}
		}
		
		/// <summary>
		/// Adds the local data sets.
		/// </summary>
		/// <param name="patterns">Patterns.</param>
		public void AddLocalDataSets(MetaioPattern[] patterns){			
			foreach(MetaioPattern pattern in patterns){
				// ignore if it's exist in const and cloud list
				if(constPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0
					|| cloudPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0){
					if(Config.EnableDebugLog()){
						Debug.Log("Add local dataset but already exist with id : " + pattern.Id);
					}
					// A local add never displaces a const or cloud entry with the same id.
					continue;
				}
				
				// add pattern info
				int idxExist = localPatternList.FindIndex(ptn => ptn.Id == pattern.Id);
				if(idxExist < 0){
					localPatternList.Add(pattern);
				}
				else{
					// Re-adding an id moves it to the end, marking it as the newest entry.
					localPatternList.RemoveAt(idxExist);
					localPatternList.Add(pattern);
				}
				
				if(Config.EnableDebugLog()){
					Debug.Log("Add local dataset with id : " + pattern.Id);
				}
			}
			
			// The limit is the larger of the cap and this batch's size, so one batch is never
			// trimmed below its own length. Example: cap 20, a list of 18 plus 5 new ids gives 23,
			// and the 3 oldest at the front are dropped.
			int maxSize = patterns.Length > MaxLocalPatternNumber ? patterns.Length : MaxLocalPatternNumber;
			while(localPatternList.Count > maxSize){
				localPatternList.RemoveAt(0);
			}
		}
				
		/// <summary>
		/// Adds the cloud data sets.
		/// </summary>
		/// <param name="patterns">Patterns.</param>
		public void AddCloudDataSets(MetaioPattern[] patterns){
			foreach(MetaioPattern pattern in patterns){
				// ignore if it's exist in const and local list
				if(constPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0
				        || localPatternList.FindIndex(ptn => ptn.Id == pattern.Id) >= 0){
					if(Config.EnableDebugLog()){
						Debug.Log("Add cloud dataset but already exist with id : " + pattern.Id);
					}
					// Same rule as for local: an id held by const or local blocks the cloud add.
					continue;
				}
				
				int idxExist = cloudPatternList.FindIndex(ptn => ptn.Id == pattern.Id);
				if(idxExist < 0){
					cloudPatternList.Add(pattern);
				}
				else{
					// Same move-to-end refresh as in the local list.
					cloudPatternList.RemoveAt(idxExist);
					cloudPatternList.Add(pattern);
				}
				
				if(Config.EnableDebugLog()){
					Debug.Log("Add cloud dataset with id : " + pattern.Id);
				}
			}
			
			// Example: cap 10, 9 cloud patterns plus a batch of 4 new ids gives 13, so the 3
			// oldest are removed from the front.
			int maxSize = patterns.Length > MaxCloudPatternNumber ? patterns.Length : MaxCloudPatternNumber;
			while(cloudPatternList.Count > maxSize){
				cloudPatternList.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Removes the data sets.
		/// </summary>
		/// <param name="patterns">Patterns.</param>
		public void RemoveDataSets(MetaioPattern[] patterns){
			// Only the local and cloud lists are searched; const patterns stay, and unknown ids
			// change nothing apart from the log line.
			foreach(MetaioPattern pattern in patterns){
				// remove from local list
				int idxLocal = localPatternList.FindIndex(ptn => ptn.Id == pattern.Id);
				if(idxLocal >= 0){
					localPatternList.RemoveAt(idxLocal);
				}
				
				// remove from cloud list
				int idxCloud = cloudPatternList.FindIndex(ptn => ptn.Id == pattern.Id);
				if(idxCloud >= 0){
					cloudPatternList.RemoveAt(idxCloud);
				}

				if(Config.EnableDebugLog()){
					Debug.Log("Remove dataset with id : " + pattern.Id);
				}
			}
		}
		
		/// <summary>
		/// Load the tracking config of all data sets.
		/// </summary>
		public void LoadAllDataSets(){
			// Maps each pattern to the id the tracking config assigns when the pattern is added.
			Dictionary<MetaioPattern, int> patternIdDic = new Dictionary<MetaioPattern, int>(); // using to return the pattern id

			// build tracking config
			MetaioFeatureBasedTrackingConfig targetTrackingConfig = new MetaioFeatureBasedTrackingConfig();
			// Patterns are added const first, then local, then cloud, which fixes the order
			// AddPattern receives them in.
			foreach(MetaioPattern pattern in constPatternList){
				patternIdDic.Add(pattern, targetTrackingConfig.AddPattern(pattern));
			}
			foreach(MetaioPattern pattern in localPatternList){
				patternIdDic.Add(pattern, targetTrackingConfig.AddPattern(pattern));
			}
			foreach(MetaioPattern pattern in cloudPatternList){
				patternIdDic.Add(pattern, targetTrackingConfig.AddPattern(pattern));
			}			
			string targetTrackingConfigXml = targetTrackingConfig.ToXml();
			
			// load config
			int patternCount = metaio.MetaioSDKUnity.setTrackingConfiguration(targetTrackingConfigXml, 0);
			// setTrackingConfiguration reports how many patterns were loaded; zero or less counts
			// as a failure.
			if(patternCount > 0){
				if(Config.EnableDebugLog()){
					Debug.Log("Load metaio tracking configuration success: " + targetTrackingConfigXml);
				}
				
				// Rebuilt from the map's keys so the list matches exactly what was sent in this
				// load.
				loadedPatternList.Clear();
				foreach(var patternCosId in patternIdDic){
					loadedPatternList.Add(patternCosId.Key);
				}
				// The event is invoked directly, so a listener must be attached before this method
				// is called.
				LoadDataSetCompleteEvent(this, new LoadDataSetCompleteEventArgs(){IsSuccess = true, PatternCosIdDic = patternIdDic});
			}
			else{
				if(Config.EnableDebugError()){
					Debug.LogError("Load metaio tracking configuration fail");
				}
				
				loadedPatternList.Clear();
				// Listeners learn of the failure through the same event, with the args left at
				// their default field values.
				LoadDataSetCompleteEvent(this, new LoadDataSetCompleteEventArgs());
			}
		}
		
		/// <summary>
		/// Gets the loaded data sets.
		/// </summary>
		/// <returns>The loaded data sets.</returns>
		public MetaioPattern[] GetLoadedDataSets(){
			// Returns a new array, so callers cannot change the internal list through it.
			return loadedPatternList.ToArray();
		}
		
		/// <summary>
		/// Gets the all data sets.
		/// </summary>
		/// <returns>The all data sets.</returns>
		public MetaioPattern[] GetAllDataSets(){
			// Result order is const, then local, then cloud, with local and cloud each from oldest
			// to newest.
			ArrayList patternList = new ArrayList();
			patternList.AddRange(constPatternList);
			patternList.AddRange(localPatternList);
			patternList.AddRange(cloudPatternList);
			
			return patternList.ToArray(typeof(MetaioPattern)) as MetaioPattern[];
		}
		#endregion
		
		#region system
		private void Awake(){
			// The last DataSetManager to wake becomes Instance.
			s_Instance = this;
		}
		#endregion
	}
}
