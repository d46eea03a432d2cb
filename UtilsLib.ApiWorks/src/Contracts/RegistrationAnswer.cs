/*
 * Registration answer; it adds no members to the Answer base type.
 */
using UtilsLib.Core;

namespace UtilsLib.ApiWorks.Contracts
{
    public class RegistrationAnswer : Answer<RegistrationAnswer>
    {
    }
}
