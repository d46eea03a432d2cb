/*
 * Request for available add-ins; all it sends comes from the Request base.
 */
namespace UtilsLib.ApiWorks.Contracts
{
    public class AvailableAddinsRequest : Request
    {
    }
}
