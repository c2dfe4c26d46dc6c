namespace P2ADataLinq.LicenseSvc {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegistrationStatus", Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr")]
    public enum RegistrationStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownError = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DBError = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InternetError = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActivationNotFound = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseNotFound = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedOnThisMachine = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedOnAnotherMachine = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyActivatedByAnotherUser = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyNotActivated = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyDeactivated = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidLicenseKey = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidBaseLicenseKey = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseKeyBlocked = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SubscriptionExpired = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidHardwareId = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidProductId = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidValidator = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptyKeyOrHdweId = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAuthenticationFailed = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrialStarted = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrialExpired = 21,
    }
}
