/*
 * Declares storage of User records keyed by Windows user name, with add, find, delete, clear and
 * save-to-disk operations.
 */
namespace FenvoTor.UserStorage
{
    internal interface ILocalUserStorage
    {
        int AddUser(User user);
        User FindUser(string windowsUserName);
        int DeleteUser(string windowsUserName);
        int ClearStorage();
        int SaveToDisk();
    }
}
