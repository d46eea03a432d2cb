/*
 * Data contracts that mirror the service's generic answer and its UserInfo, so a client built on
 * DataContractSerializer can read them. Every answer carries its payload in Data, a LegacyCode
 * status and a list of ServerMessage entries. The serializer matches elements by contract Name and
 * Namespace and by each member's name, not by the C# class name, so these strings must stay
 * exactly as the service writes them. ServiceBridge reads Data only after it has checked
 * LegacyCode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UtilsLib.ApiWorks.Contracts;

namespace CyviTia.FenvoTorV2 {
    /// <summary>
    /// The service's ServiceAnswer&lt;T&gt; and UserInfo as the service puts them on the wire.
    /// </summary>
    [DataContract(Name = "ServiceAnswerOfstring", Namespace = "http://schemas.datacontract.org/2004/07/FenvoTor.ServiceOperationContract")]
    public class ServiceAnswerOfstring {
        [DataMember] public string Data { get; set; }
        [DataMember] public StatusCode LegacyCode { get; set; }
        [DataMember] public List<ServerMessage> Messages { get; set; }
    }

    [DataContract(Name = "ServiceAnswerOfboolean", Namespace = "http://schemas.datacontract.org/2004/07/FenvoTor.ServiceOperationContract")]
    public class ServiceAnswerOfboolean {
        [DataMember] public bool Data { get; set; }
        [DataMember] public StatusCode LegacyCode { get; set; }
        [DataMember] public List<ServerMessage> Messages { get; set; }
    }

    [DataContract(Name = "ServiceAnswerOfint", Namespace = "http://schemas.datacontract.org/2004/07/FenvoTor.ServiceOperationContract")]
    public class ServiceAnswerOfint {
        [DataMember] public int Data { get; set; }
        [DataMember] public StatusCode LegacyCode { get; set; }
        [DataMember] public List<ServerMessage> Messages { get; set; }
    }

    /// <summary>
    /// Keep this contract name character for character, odd ending included; any other Name makes
    /// the answer fail to deserialize.
    /// </summary>
    [DataContract(Name = "ServiceAnswerOfUserInfojzSlQ4XM", Namespace = "http://schemas.datacontract.org/2004/07/FenvoTor.ServiceOperationContract")]
    public class ServiceAnswerOfUserInfojzSlQ4XM {
        [DataMember] public UserInfo Data { get; set; }
        [DataMember] public StatusCode LegacyCode { get; set; }
        [DataMember] public List<ServerMessage> Messages { get; set; }
    }

    [DataContract(Name = "UserInfo", Namespace = "http://schemas.datacontract.org/2004/07/FenvoTor.UserStorage")]
    public class UserInfo {
        [DataMember] public List<AddinStatus> AddinStatuses { get; set; }
        [DataMember] public List<AddinInfo> AvailableAddins { get; set; }
        [DataMember] public uint Balance { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool IsTester { get; set; }
        [DataMember] public bool IsTrial { get; set; }
        /// <summary>
        /// Nullable, so an answer without a trial time reads as null rather than 0.
        /// </summary>
        [DataMember] public uint? TrialTime { get; set; }
    }
}
