namespace P2ADataLinq.LicenseSvc {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr", Name="LicenseValidator")]
    [System.SerializableAttribute()]
    public class LicenseValidator : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BaseLicKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HdweIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProdCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LicenseSvc.DeactivationReason? deactivationReasonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LicenseSvc.RegistrationStatus? registrationStatusField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChanged1;
        
        public LicenseValidator()
        {
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BaseLicKey {
            get {
                return this.BaseLicKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.BaseLicKeyField, value) != true)) {
                    this.BaseLicKeyField = value;
                    this.RaisePropertyChanged("BaseLicKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment {
            get {
                return this.CommentField;
            }
            set {
                if ((object.ReferenceEquals(this.CommentField, value) != true)) {
                    this.CommentField = value;
                    this.RaisePropertyChanged("Comment");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HdweId {
            get {
                return this.HdweIdField;
            }
            set {
                if ((object.ReferenceEquals(this.HdweIdField, value) != true)) {
                    this.HdweIdField = value;
                    this.RaisePropertyChanged("HdweId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicKey {
            get {
                return this.LicKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.LicKeyField, value) != true)) {
                    this.LicKeyField = value;
                    this.RaisePropertyChanged("LicKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProdCode {
            get {
                return this.ProdCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ProdCodeField, value) != true)) {
                    this.ProdCodeField = value;
                    this.RaisePropertyChanged("ProdCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string User {
            get {
                return this.UserField;
            }
            set {
                if ((object.ReferenceEquals(this.UserField, value) != true)) {
                    this.UserField = value;
                    this.RaisePropertyChanged("User");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseSvc.DeactivationReason? deactivationReason {
            get {
                return this.deactivationReasonField;
            }
            set {
                if ((this.deactivationReasonField.Equals(value) != true)) {
                    this.deactivationReasonField = value;
                    this.RaisePropertyChanged("deactivationReason");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseSvc.RegistrationStatus? registrationStatus {
            get {
                return this.registrationStatusField;
            }
            set {
                if ((this.registrationStatusField.Equals(value) != true)) {
                    this.registrationStatusField = value;
                    this.RaisePropertyChanged("registrationStatus");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged1, handler3, handler2);
                }
                    while ((handler != handler2));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged1, handler3, handler2);
                }
                    while ((handler != handler2));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged1;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
