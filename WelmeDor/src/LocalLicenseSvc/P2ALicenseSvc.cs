namespace P2ADataLinq.LicenseSvc {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseValidator", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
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
        private System.Nullable<P2ADataLinq.LicenseSvc.DeactivationReason> deactivationReasonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<P2ADataLinq.LicenseSvc.RegistrationStatus> registrationStatusField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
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
        public System.Nullable<P2ADataLinq.LicenseSvc.DeactivationReason> deactivationReason {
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
        public System.Nullable<P2ADataLinq.LicenseSvc.RegistrationStatus> registrationStatus {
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="License", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    public class License : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Product_idField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Order_IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Customer_IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> Order_RefundedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string KeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> ValidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Subscription_IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> SubscriptionStartField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> SubscriptionEndField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> ActivationCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DateAddedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> LastActivationDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DateBlockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BaseKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Activation[] ActivationsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Product_id {
            get {
                return this.Product_idField;
            }
            set {
                if ((this.Product_idField.Equals(value) != true)) {
                    this.Product_idField = value;
                    this.RaisePropertyChanged("Product_id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.Nullable<int> Order_Id {
            get {
                return this.Order_IdField;
            }
            set {
                if ((this.Order_IdField.Equals(value) != true)) {
                    this.Order_IdField = value;
                    this.RaisePropertyChanged("Order_Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<int> Customer_Id {
            get {
                return this.Customer_IdField;
            }
            set {
                if ((this.Customer_IdField.Equals(value) != true)) {
                    this.Customer_IdField = value;
                    this.RaisePropertyChanged("Customer_Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<bool> Order_Refunded {
            get {
                return this.Order_RefundedField;
            }
            set {
                if ((this.Order_RefundedField.Equals(value) != true)) {
                    this.Order_RefundedField = value;
                    this.RaisePropertyChanged("Order_Refunded");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                if ((object.ReferenceEquals(this.KeyField, value) != true)) {
                    this.KeyField = value;
                    this.RaisePropertyChanged("Key");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public System.Nullable<bool> Valid {
            get {
                return this.ValidField;
            }
            set {
                if ((this.ValidField.Equals(value) != true)) {
                    this.ValidField = value;
                    this.RaisePropertyChanged("Valid");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public System.Nullable<int> Subscription_Id {
            get {
                return this.Subscription_IdField;
            }
            set {
                if ((this.Subscription_IdField.Equals(value) != true)) {
                    this.Subscription_IdField = value;
                    this.RaisePropertyChanged("Subscription_Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public System.Nullable<System.DateTime> SubscriptionStart {
            get {
                return this.SubscriptionStartField;
            }
            set {
                if ((this.SubscriptionStartField.Equals(value) != true)) {
                    this.SubscriptionStartField = value;
                    this.RaisePropertyChanged("SubscriptionStart");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public System.Nullable<System.DateTime> SubscriptionEnd {
            get {
                return this.SubscriptionEndField;
            }
            set {
                if ((this.SubscriptionEndField.Equals(value) != true)) {
                    this.SubscriptionEndField = value;
                    this.RaisePropertyChanged("SubscriptionEnd");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public System.Nullable<int> ActivationCount {
            get {
                return this.ActivationCountField;
            }
            set {
                if ((this.ActivationCountField.Equals(value) != true)) {
                    this.ActivationCountField = value;
                    this.RaisePropertyChanged("ActivationCount");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public System.Nullable<System.DateTime> DateAdded {
            get {
                return this.DateAddedField;
            }
            set {
                if ((this.DateAddedField.Equals(value) != true)) {
                    this.DateAddedField = value;
                    this.RaisePropertyChanged("DateAdded");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public System.Nullable<System.DateTime> LastActivationDate {
            get {
                return this.LastActivationDateField;
            }
            set {
                if ((this.LastActivationDateField.Equals(value) != true)) {
                    this.LastActivationDateField = value;
                    this.RaisePropertyChanged("LastActivationDate");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public System.Nullable<System.DateTime> DateBlocked {
            get {
                return this.DateBlockedField;
            }
            set {
                if ((this.DateBlockedField.Equals(value) != true)) {
                    this.DateBlockedField = value;
                    this.RaisePropertyChanged("DateBlocked");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string BaseKey {
            get {
                return this.BaseKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.BaseKeyField, value) != true)) {
                    this.BaseKeyField = value;
                    this.RaisePropertyChanged("BaseKey");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public Activation[] Activations {
            get {
                return this.ActivationsField;
            }
            set {
                if ((object.ReferenceEquals(this.ActivationsField, value) != true)) {
                    this.ActivationsField = value;
                    this.RaisePropertyChanged("Activations");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
#if false // Repeat of Activation in P2ADataLinq/src/P2ADataLinq/LicenseSvc/Reference.cs (same members); that copy is built.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Activation", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    public class Activation : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> License_IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HardwareCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> ActivationTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DeactivationTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IPAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> DeactivationReasonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeactivationUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActivationUserField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> License_Id {
            get {
                return this.License_IdField;
            }
            set {
                if ((this.License_IdField.Equals(value) != true)) {
                    this.License_IdField = value;
                    this.RaisePropertyChanged("License_Id");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string HardwareCode {
            get {
                return this.HardwareCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.HardwareCodeField, value) != true)) {
                    this.HardwareCodeField = value;
                    this.RaisePropertyChanged("HardwareCode");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<System.DateTime> ActivationTime {
            get {
                return this.ActivationTimeField;
            }
            set {
                if ((this.ActivationTimeField.Equals(value) != true)) {
                    this.ActivationTimeField = value;
                    this.RaisePropertyChanged("ActivationTime");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<System.DateTime> DeactivationTime {
            get {
                return this.DeactivationTimeField;
            }
            set {
                if ((this.DeactivationTimeField.Equals(value) != true)) {
                    this.DeactivationTimeField = value;
                    this.RaisePropertyChanged("DeactivationTime");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string IPAddress {
            get {
                return this.IPAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.IPAddressField, value) != true)) {
                    this.IPAddressField = value;
                    this.RaisePropertyChanged("IPAddress");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public System.Nullable<int> DeactivationReason {
            get {
                return this.DeactivationReasonField;
            }
            set {
                if ((this.DeactivationReasonField.Equals(value) != true)) {
                    this.DeactivationReasonField = value;
                    this.RaisePropertyChanged("DeactivationReason");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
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

        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string DeactivationUser {
            get {
                return this.DeactivationUserField;
            }
            set {
                if ((object.ReferenceEquals(this.DeactivationUserField, value) != true)) {
                    this.DeactivationUserField = value;
                    this.RaisePropertyChanged("DeactivationUser");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string ActivationUser {
            get {
                return this.ActivationUserField;
            }
            set {
                if ((object.ReferenceEquals(this.ActivationUserField, value) != true)) {
                    this.ActivationUserField = value;
                    this.RaisePropertyChanged("ActivationUser");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
#endif
}
