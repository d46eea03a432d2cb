/*
 * Server answer that carries a list of AddinStatus entries for add-ins.
 */
using System.Collections.Generic;

namespace UtilsLib.ApiWorks.Contracts
{
    public class AddinStatusAnswer : Answer<AddinStatusAnswer>
    {
        public List<AddinStatus> Addins;
    }
}
