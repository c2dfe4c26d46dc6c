#pragma warning disable 1591

namespace P2ADataLinq.LicenseSvc {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr", Name="Activation")]
    [System.SerializableAttribute()]
    public class Activation : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> License_IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HardwareCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> ActivationTimeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DeactivationTimeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IPAddressField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> DeactivationReasonField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeactivationUserField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActivationUserField;

        public Activation() {
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr", Name="Customer")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Customer : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EMailField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PayPalEMailField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BusinessNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BusinessVATNumberField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IPAddressField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingAddress1Field;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingAddress2Field;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingCityField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingRegionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingPostCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillingCountryField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> CanMarketToField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DateAddedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private License[] LicensesField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Order[] OrdersField;

        public Customer() {
        }

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string EMail {
            get {
                return this.EMailField;
            }
            set {
                if ((object.ReferenceEquals(this.EMailField, value) != true)) {
                    this.EMailField = value;
                    this.RaisePropertyChanged("EMail");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string PayPalEMail {
            get {
                return this.PayPalEMailField;
            }
            set {
                if ((object.ReferenceEquals(this.PayPalEMailField, value) != true)) {
                    this.PayPalEMailField = value;
                    this.RaisePropertyChanged("PayPalEMail");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string BusinessName {
            get {
                return this.BusinessNameField;
            }
            set {
                if ((object.ReferenceEquals(this.BusinessNameField, value) != true)) {
                    this.BusinessNameField = value;
                    this.RaisePropertyChanged("BusinessName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string BusinessVATNumber {
            get {
                return this.BusinessVATNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.BusinessVATNumberField, value) != true)) {
                    this.BusinessVATNumberField = value;
                    this.RaisePropertyChanged("BusinessVATNumber");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=6)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string BillingAddress1 {
            get {
                return this.BillingAddress1Field;
            }
            set {
                if ((object.ReferenceEquals(this.BillingAddress1Field, value) != true)) {
                    this.BillingAddress1Field = value;
                    this.RaisePropertyChanged("BillingAddress1");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string BillingAddress2 {
            get {
                return this.BillingAddress2Field;
            }
            set {
                if ((object.ReferenceEquals(this.BillingAddress2Field, value) != true)) {
                    this.BillingAddress2Field = value;
                    this.RaisePropertyChanged("BillingAddress2");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string BillingCity {
            get {
                return this.BillingCityField;
            }
            set {
                if ((object.ReferenceEquals(this.BillingCityField, value) != true)) {
                    this.BillingCityField = value;
                    this.RaisePropertyChanged("BillingCity");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public string BillingRegion {
            get {
                return this.BillingRegionField;
            }
            set {
                if ((object.ReferenceEquals(this.BillingRegionField, value) != true)) {
                    this.BillingRegionField = value;
                    this.RaisePropertyChanged("BillingRegion");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string BillingPostCode {
            get {
                return this.BillingPostCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.BillingPostCodeField, value) != true)) {
                    this.BillingPostCodeField = value;
                    this.RaisePropertyChanged("BillingPostCode");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string BillingCountry {
            get {
                return this.BillingCountryField;
            }
            set {
                if ((object.ReferenceEquals(this.BillingCountryField, value) != true)) {
                    this.BillingCountryField = value;
                    this.RaisePropertyChanged("BillingCountry");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public System.Nullable<bool> CanMarketTo {
            get {
                return this.CanMarketToField;
            }
            set {
                if ((this.CanMarketToField.Equals(value) != true)) {
                    this.CanMarketToField = value;
                    this.RaisePropertyChanged("CanMarketTo");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=14)]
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

        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public License[] Licenses {
            get {
                return this.LicensesField;
            }
            set {
                if ((object.ReferenceEquals(this.LicensesField, value) != true)) {
                    this.LicensesField = value;
                    this.RaisePropertyChanged("Licenses");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public Order[] Orders {
            get {
                return this.OrdersField;
            }
            set {
                if ((object.ReferenceEquals(this.OrdersField, value) != true)) {
                    this.OrdersField = value;
                    this.RaisePropertyChanged("Orders");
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
}

#pragma warning restore 1591
