/*
 * Answer to an activation change; it adds no members to the Answer base.
 */
using UtilsLib.Core;

namespace UtilsLib.ApiWorks.Contracts
{
    public class ChangeActivationAnswer : Answer<ChangeActivationAnswer>
    {

    }
}
