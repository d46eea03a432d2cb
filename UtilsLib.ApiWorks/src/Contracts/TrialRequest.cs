
/*
 * Trial request; it carries only what the Request base defines.
 */
namespace UtilsLib.ApiWorks.Contracts
{
    public class TrialRequest : Request
    {
    }
}
