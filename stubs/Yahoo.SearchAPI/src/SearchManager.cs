// Stand-in for the search library's SearchManager (outside code that is not here): it holds the
// services MyApp registers.
using System.Collections.ObjectModel;

namespace Yahoo.SearchAPI
{
	public class SearchManager
	{
		private readonly Collection<ISearchService> _services = new Collection<ISearchService>();

		public Collection<ISearchService> Services
		{
			get { return _services; }
		}
	}
}
