/*
 * Server answer that lists the available add-ins, along with an integer balance and a testing
 * flag.
 */
using System.Collections.Generic;
using UtilsLib.ApiWorks.Contracts;

namespace UtilsLib.ApiWorks.Contracts
{
    public class AvailableAddinsAnswer : Answer<AvailableAddinsAnswer>
    {
        public List<AddinInfo> Addins;
        public int Balance;
        public bool Testing;
    }
}
