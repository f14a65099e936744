// Stand-in for the search library's desktop (Windows Search index) service (outside code that is
// not here): it takes the query format MyApp gives it; nothing searches.
namespace Yahoo.SearchAPI
{
	public class DesktopSearchService : ISearchService
	{
		/// <param name="queryFormat">the index query; {0} is the file-name text, {1} the row limit</param>
		public DesktopSearchService(string queryFormat)
		{
		}
	}
}
