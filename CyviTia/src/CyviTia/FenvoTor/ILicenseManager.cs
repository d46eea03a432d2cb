namespace CyviTia.FenvoTor {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://FenvoTor.ServiceOperationContract", ConfigurationName="FenvoTor.ILicenseManager")]
    public interface ILicenseManager {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetLicense", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetLicenseRes" +
            "ponse")]
        string GetLicense(string addinGuid, string version, string pathToAddin, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetLicense", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetLicenseRes" +
            "ponse")]
        System.Threading.Tasks.Task<string> GetLicenseAsync(string addinGuid, string version, string pathToAddin, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckInstallat" +
            "ion", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckInstallati" +
            "onResponse")]
        int CheckInstallation(string addinId, string windowsUsername);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckInstallat" +
            "ion", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckInstallati" +
            "onResponse")]
        System.Threading.Tasks.Task<int> CheckInstallationAsync(string addinId, string windowsUsername);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/BindHardware", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/BindHardwar" +
            "eResponse")]
        int BindHardware(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/BindHardware", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/BindHardwar" +
            "eResponse")]
        System.Threading.Tasks.Task<int> BindHardwareAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReleaseHardwa" +
            "re", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReleaseHardware" +
            "Response")]
        int ReleaseHardware(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReleaseHardwa" +
            "re", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReleaseHardware" +
            "Response")]
        System.Threading.Tasks.Task<int> ReleaseHardwareAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/RequestTrial" +
            "", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/RequestTrialResp" +
            "onse")]
        string RequestTrial(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/RequestTrial" +
            "", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/RequestTrialResp" +
            "onse")]
        System.Threading.Tasks.Task<string> RequestTrialAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAvailableAd" +
            "dins", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAvailableAd" +
            "dinsResponse")]
        string GetAvailableAddins(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAvailableAd" +
            "dins", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAvailableAd" +
            "dinsResponse")]
        System.Threading.Tasks.Task<string> GetAvailableAddinsAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAddinsStat" +
            "uses", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAddinsStat" +
            "usesResponse")]
        string GetAddinsStatuses(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAddinsStat" +
            "uses", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetAddinsStat" +
            "usesResponse")]
        System.Threading.Tasks.Task<string> GetAddinsStatusesAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetUserLogin" +
            "", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetUserLoginRespo" +
            "nse")]
        string GetUserLogin(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetUserLogin" +
            "", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetUserLoginRespo" +
            "nse")]
        System.Threading.Tasks.Task<string> GetUserLoginAsync(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetExecutingP" +
            "ath", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetExecutingPa" +
            "thResponse")]
        string GetExecutingPath();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetExecutingP" +
            "ath", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/GetExecutingPa" +
            "thResponse")]
        System.Threading.Tasks.Task<string> GetExecutingPathAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/BuyAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/BuyAddinRes" +
            "ponse")]
        int BuyAddin(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/BuyAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/BuyAddinRes" +
            "ponse")]
        System.Threading.Tasks.Task<int> BuyAddinAsync(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReturnAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReturnAddi" +
            "nResponse")]
        int ReturnAddin(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReturnAddin", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/ReturnAddi" +
            "nResponse")]
        System.Threading.Tasks.Task<int> ReturnAddinAsync(string addinDbId, string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUpdates", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUpdatesRe" +
            "sponse")]
        string CheckUpdates();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUpdates", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUpdatesRe" +
            "sponse")]
        System.Threading.Tasks.Task<string> CheckUpdatesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUserStatu" +
            "s", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUserStatusR" +
            "esponse")]
        UtilsLib.ApiWorks.Contracts.UserStatus CheckUserStatus(string windowsUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUserStatu" +
            "s", ReplyAction="http://FenvoTor.ServiceOperationContract/ILicenseManager/CheckUserStatusR" +
            "esponse")]
        System.Threading.Tasks.Task<UtilsLib.ApiWorks.Contracts.UserStatus> CheckUserStatusAsync(string windowsUserName);
    }
}
