namespace CyviTia.OAuthService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://FenvoTor.ServiceOperationContract", ConfigurationName = "OAuthService.IOAuthAuthorizer")]
    public interface IOAuthAuthorizer
    {

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetDelegateLink", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetDelegateLink" +
            "Response")]
        System.ValueTuple<UtilsLib.ApiWorks.Contracts.AuthStatus, string> GetDelegateLink(string windowsUserName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetDelegateLink", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetDelegateLink" +
            "Response")]
        System.Threading.Tasks.Task<System.ValueTuple<UtilsLib.ApiWorks.Contracts.AuthStatus, string>> GetDelegateLinkAsync(string windowsUserName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/WaitAutho" +
            "rization", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/WaitAutho" +
            "rizationResponse")]
        UtilsLib.ApiWorks.Contracts.AuthStatus WaitAuthorization(string windowsUserName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/WaitAutho" +
            "rization", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/WaitAutho" +
            "rizationResponse")]
        System.Threading.Tasks.Task<UtilsLib.ApiWorks.Contracts.AuthStatus> WaitAuthorizationAsync(string windowsUserName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetTempTokenKey", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetTempTokenKey" +
            "Response")]
        System.ValueTuple<UtilsLib.ApiWorks.Contracts.AuthStatus, string> GetTempTokenKey(string windowsUserName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetTempTokenKey", ReplyAction = "http://FenvoTor.ServiceOperationContract/IOAuthAuthorizer/GetTempTokenKey" +
            "Response")]
        System.Threading.Tasks.Task<System.ValueTuple<UtilsLib.ApiWorks.Contracts.AuthStatus, string>> GetTempTokenKeyAsync(string windowsUserName);
    }
}
