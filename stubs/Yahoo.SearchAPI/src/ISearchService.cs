// Stand-in for the search library's service interface (outside code that is not here); MyApp
// only registers services, nothing searches.
namespace Yahoo.SearchAPI
{
	/// <summary>
	/// A search back end that SearchManager holds.
	/// </summary>
	public interface ISearchService
	{
	}
}
