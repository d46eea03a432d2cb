namespace CyviTia.FenvoTorV2 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://FenvoTor.ServiceOperationContract", ConfigurationName="FenvoTorV2.ILicenseManagerV2")]
    public interface ILicenseManagerV2 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetLicens" +
            "e", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetLicenseResp" +
            "onse")]
        ServiceAnswerOfstring GetLicense(string manifestCode, string version, string pathToAddin, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetLicens" +
            "e", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetLicenseResp" +
            "onse")]
        System.Threading.Tasks.Task<ServiceAnswerOfstring> GetLicenseAsync(string manifestCode, string version, string pathToAddin, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReleaseHa" +
            "rdware", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReleaseHard" +
            "wareResponse")]
        ServiceAnswerOfboolean ReleaseHardware(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReleaseHa" +
            "rdware", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReleaseHard" +
            "wareResponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfboolean> ReleaseHardwareAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/RequestTri" +
            "al", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/RequestTrialRe" +
            "sponse")]
        ServiceAnswerOfint RequestTrial(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/RequestTri" +
            "al", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/RequestTrialRe" +
            "sponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfint> RequestTrialAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetUserInf" +
            "o", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetUserInfoRespo" +
            "nse")]
        ServiceAnswerOfUserInfojzSlQ4XM GetUserInfo(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetUserInf" +
            "o", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetUserInfoRespo" +
            "nse")]
        System.Threading.Tasks.Task<ServiceAnswerOfUserInfojzSlQ4XM> GetUserInfoAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetExecuti" +
            "ngPath", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetExecutin" +
            "gPathResponse")]
        string GetExecutingPath();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetExecuti" +
            "ngPath", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetExecutin" +
            "gPathResponse")]
        System.Threading.Tasks.Task<string> GetExecutingPathAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/BuyAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/BuyAddinResponse")]
        ServiceAnswerOfboolean BuyAddin(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/BuyAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/BuyAddinResponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfboolean> BuyAddinAsync(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReturnAddi" +
            "n", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReturnAddinResp" +
            "onse")]
        ServiceAnswerOfboolean ReturnAddin(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReturnAddi" +
            "n", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/ReturnAddinResp" +
            "onse")]
        System.Threading.Tasks.Task<ServiceAnswerOfboolean> ReturnAddinAsync(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/StartDemoPe" +
            "riod", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/StartDemoPeri" +
            "odResponse")]
        ServiceAnswerOfboolean StartDemoPeriod(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/StartDemoPe" +
            "riod", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/StartDemoPeri" +
            "odResponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfboolean> StartDemoPeriodAsync(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckUpda" +
            "tes", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckUpdatesR" +
            "esponse")]
        ServiceAnswerOfstring CheckUpdates();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckUpda" +
            "tes", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckUpdatesR" +
            "esponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfstring> CheckUpdatesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckAuth" +
            "orized", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckAutho" +
            "rizedResponse")]
        bool CheckAuthorized(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckAuth" +
            "orized", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/CheckAutho" +
            "rizedResponse")]
        System.Threading.Tasks.Task<bool> CheckAuthorizedAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/MuteNotif" +
            "ication", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/MuteNotif" +
            "icationResponse")]
        bool MuteNotification(string windowsUserName, string notificationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/MuteNotif" +
            "ication", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/MuteNotif" +
            "icationResponse")]
        System.Threading.Tasks.Task<bool> MuteNotificationAsync(string windowsUserName, string notificationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/IsUpdateRe" +
            "quired", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/IsUpdateRe" +
            "quiredResponse")]
        bool IsUpdateRequired();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/IsUpdateRe" +
            "quired", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/IsUpdateRe" +
            "quiredResponse")]
        System.Threading.Tasks.Task<bool> IsUpdateRequiredAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetCustomP" +
            "roperty", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetCustomPr" +
            "opertyResponse")]
        ServiceAnswerOfstring GetCustomProperty(string manifestCode, string version, string windowsUserName, string key, long ttlMilliseconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetCustomP" +
            "roperty", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManagerV2/GetCustomPr" +
            "opertyResponse")]
        System.Threading.Tasks.Task<ServiceAnswerOfstring> GetCustomPropertyAsync(string manifestCode, string version, string windowsUserName, string key, long ttlMilliseconds);
    }
}
