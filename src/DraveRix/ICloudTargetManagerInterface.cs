/*
 * Interface for asking for a cloud visual search and stopping it; results come back through an
 * event.
 */
namespace DraveRix{

	public interface ICloudTargetManagerInterface{
		event System.EventHandler VisualSearchResultEvent;

		void RequestCloudSearch(bool immediately);
		void StopCloudSearch();
	}
}
