/*
 * Awaits a task inside an async void method so callers need not await it; any exception goes to
 * the handler, or is dropped when none is given.
 */
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;

namespace LicenseManagerUI.Commands
{
    public static class TaskUtilities
    {
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (System.Exception ex)
            {
                handler?.HandleError(ex);
            }
        }
    }
}
