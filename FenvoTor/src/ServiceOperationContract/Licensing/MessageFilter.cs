/*
 * Removes from a server answer every message that the given user has muted, and replaces a null
 * message list with an empty one.
 */
using System.Linq;
using UtilsLib.ApiWorks.Contracts;
using TaldaTor.Toolbox;
using FenvoTor.UserStorage;

// ReSharper disable once CheckNamespace
namespace FenvoTor.ServiceOperationContract.Licensing
{
    public static class MessageFilter
    {
        public static TAnswer FilterMessagesFor<TAnswer>(this TAnswer serverAnswer, User user) where TAnswer : Answer<TAnswer>, new() =>
                serverAnswer.Apply(it => it.Messages = it.Messages?.Where(message => FilterMessage(message,user)).ToList() ?? new());
        
        private static bool FilterMessage(ServerMessage message, User user)
        {
            if (message == null || user == null) return false;
            // Null messages or users are always dropped, and a message without an Id is always
            // kept. A message with Id "a" is dropped when the user's muted index holds "a" or the
            // index is null.
            return string.IsNullOrWhiteSpace(message.Id) // always true for older versions
                   ||
                   !(user.MutedMessageIdIndex?.Contains(message.Id) ?? true); // known to be muted literal or value == null  
        }
    }
}
