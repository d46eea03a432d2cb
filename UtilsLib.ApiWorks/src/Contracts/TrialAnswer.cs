/*
 * Trial answer that adds an integer TimeToExpire to the Answer base.
 */
namespace UtilsLib.ApiWorks.Contracts
{
    public class TrialAnswer : Answer<TrialAnswer>
    {
        public int TimeToExpire;
    }
}
