// Stand-in for the search library's mail namespace (outside code that is not here); the skin
// imports the namespace, nothing registers this service.
namespace Yahoo.SearchAPI.YML.MailAPI
{
	public class MailSearchService : ISearchService
	{
	}
}
