// Stand-in for the search library's Flickr photo-set service (outside code that is not here).
namespace Yahoo.SearchAPI
{
	public class FlickrSearchServicePhotoSets : ISearchService
	{
	}
}
