/*
 * Request asking the server to apply an ActivationAction to the item named by Id.
 */
using System;

namespace UtilsLib.ApiWorks.Contracts
{
    public class ChangeActivationRequest : Request
    {
        public string Id;
        public ActivationAction Action;
    }
}
