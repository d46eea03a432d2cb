/*
 * Request for add-in status; it adds no fields to the Request base.
 */
namespace UtilsLib.ApiWorks.Contracts
{
    public class AddinStatusRequest : Request
    {
    }
}
