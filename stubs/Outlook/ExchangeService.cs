// Stand-in for the Exchange Web Services API, which no registry serves: Util.GetRecipient only
// creates the service, so it holds nothing.
namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService { }
}
