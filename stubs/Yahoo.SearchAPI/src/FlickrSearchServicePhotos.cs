// Stand-in for the search library's Flickr photo service (outside code that is not here).
namespace Yahoo.SearchAPI
{
	public class FlickrSearchServicePhotos : ISearchService
	{
	}
}
