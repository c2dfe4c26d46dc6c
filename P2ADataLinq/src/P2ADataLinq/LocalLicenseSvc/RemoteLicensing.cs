namespace P2ADataLinq.LocalLicenseSvc {
    using System.Runtime.Serialization;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr", Name="DataOperationStatus")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum DataOperationStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserNotAuthorized = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidItem = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CustomerNotFound = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidLicense = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidOrder = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyInDatabase = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemNotFound = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AddError = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeleteError = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateError = 10,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr", Name="DeactivationReason")]
    public enum DeactivationReason : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserInitiatedDeactivation = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HardwareConfigChange = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NewMachine = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SystemReinstall = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProgramReinstall = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AdminTrialReset = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrialExpired = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PmtRefund = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SuspectedFraud = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 9,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr", Name="EventType")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EventType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Info = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fraud = 3,
    }
}
