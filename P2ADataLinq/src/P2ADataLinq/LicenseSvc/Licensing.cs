#if false // Repeat of RegistrationStatus with 20 of its 22 values; the full copy is LicenseSvc/RegistrationStatus.cs.
namespace P2ADataLinq.LicenseSvc {
    using System.Runtime.Serialization;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr", Name="RegistrationStatus")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum RegistrationStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownError = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DBError = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivationNotFound = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseNotFound = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedOnThisMachine = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedOnAnotherMachine = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedByAnotherUser = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyNotActivated = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyDeactivated = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidLicenseKey = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyBlocked = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SubscriptionExpired = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidHardwareId = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidProductId = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidValidator = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptyKeyOrHdweId = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAuthenticationFailed = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrialStarted = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrialExpired = 19,
    }
}
#endif

namespace P2ADataLinq.Licensing {
    /// <summary>
    /// Activation status.
    /// </summary>
    public enum ActivationStatus {
        UnknownError = 0,
        InvalidEmail = 1,
        InvalidKey = 2,
        MissingKeyOrEmail = 3,
        InvalidHardwareId = 4,
        UnableToConnect = 5,
        Success
    }

    /// <summary>
    /// Status of the trial license.
    /// </summary>
    public enum TrialStatus {
        NotStarted,
        EMailMissing,
        InProgress,
        Expired
    }
}
