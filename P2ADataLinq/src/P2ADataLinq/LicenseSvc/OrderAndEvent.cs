namespace P2ADataLinq.LicenseSvc {

[System.SerializableAttribute()]
[System.Runtime.Serialization.DataContractAttribute(Name="Order", Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class Order : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
    
    [System.NonSerializedAttribute()]
    private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private int idField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<int> customer_IdField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string orderNameStrField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string orderNameField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<int> product_IdField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<int> qtyField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> discountField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> orderTotalPmtField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<bool> refundedField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> amtRefundedField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string gatewayTransactionIdField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string subscriptionMgtURLField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string settledCurrencyField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> settledGrossAmtField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> settledTaxField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<System.DateTime> createdAtField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<System.DateTime> updatedAtField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<int> subscription_idField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> accountedTaxField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<decimal> settledGatewayFeeField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string stateField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string gatewayField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string paymentMethodField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string gifteeNameField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string gifteeEmailField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingAddress1Field;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingAddress2Field;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingCityField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingRegionField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingPostCodeField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string shippingCountryField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string eUResolvedCountryField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string baseKeyField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private License[] licensesField;

    [System.ComponentModel.BrowsableAttribute(false)]
    public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
        get {
            return this.extensionDataField;
        }
        set {
            this.extensionDataField = value;
        }
    }

    [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
    public int Id {
        get {
            return this.idField;
        }
        set {
            if ((this.idField.Equals(value) != true)) {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public System.Nullable<int> Customer_Id {
        get {
            return this.customer_IdField;
        }
        set {
            if ((this.customer_IdField.Equals(value) != true)) {
                this.customer_IdField = value;
                this.RaisePropertyChanged("Customer_Id");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute()]
    public string OrderNameStr {
        get {
            return this.orderNameStrField;
        }
        set {
            if ((object.ReferenceEquals(this.orderNameStrField, value) != true)) {
                this.orderNameStrField = value;
                this.RaisePropertyChanged("OrderNameStr");
            }
        }
    }

    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public string OrderName {
        get {
            return this.orderNameField;
        }
        set {
            if ((object.ReferenceEquals(this.orderNameField, value) != true)) {
                this.orderNameField = value;
                this.RaisePropertyChanged("OrderName");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
    public System.Nullable<int> Product_Id {
        get {
            return this.product_IdField;
        }
        set {
            if ((this.product_IdField.Equals(value) != true)) {
                this.product_IdField = value;
                this.RaisePropertyChanged("Product_Id");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
    public System.Nullable<int> Qty {
        get {
            return this.qtyField;
        }
        set {
            if ((this.qtyField.Equals(value) != true)) {
                this.qtyField = value;
                this.RaisePropertyChanged("Qty");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
    public System.Nullable<decimal> Discount {
        get {
            return this.discountField;
        }
        set {
            if ((this.discountField.Equals(value) != true)) {
                this.discountField = value;
                this.RaisePropertyChanged("Discount");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
    public System.Nullable<decimal> OrderTotalPmt {
        get {
            return this.orderTotalPmtField;
        }
        set {
            if ((this.orderTotalPmtField.Equals(value) != true)) {
                this.orderTotalPmtField = value;
                this.RaisePropertyChanged("OrderTotalPmt");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
    public System.Nullable<bool> Refunded {
        get {
            return this.refundedField;
        }
        set {
            if ((this.refundedField.Equals(value) != true)) {
                this.refundedField = value;
                this.RaisePropertyChanged("Refunded");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
    public System.Nullable<decimal> AmtRefunded {
        get {
            return this.amtRefundedField;
        }
        set {
            if ((this.amtRefundedField.Equals(value) != true)) {
                this.amtRefundedField = value;
                this.RaisePropertyChanged("AmtRefunded");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
    public string GatewayTransactionId {
        get {
            return this.gatewayTransactionIdField;
        }
        set {
            if ((object.ReferenceEquals(this.gatewayTransactionIdField, value) != true)) {
                this.gatewayTransactionIdField = value;
                this.RaisePropertyChanged("GatewayTransactionId");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
    public string SubscriptionMgtURL {
        get {
            return this.subscriptionMgtURLField;
        }
        set {
            if ((object.ReferenceEquals(this.subscriptionMgtURLField, value) != true)) {
                this.subscriptionMgtURLField = value;
                this.RaisePropertyChanged("SubscriptionMgtURL");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
    public string SettledCurrency {
        get {
            return this.settledCurrencyField;
        }
        set {
            if ((object.ReferenceEquals(this.settledCurrencyField, value) != true)) {
                this.settledCurrencyField = value;
                this.RaisePropertyChanged("SettledCurrency");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
    public System.Nullable<decimal> SettledGrossAmt {
        get {
            return this.settledGrossAmtField;
        }
        set {
            if ((this.settledGrossAmtField.Equals(value) != true)) {
                this.settledGrossAmtField = value;
                this.RaisePropertyChanged("SettledGrossAmt");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
    public System.Nullable<decimal> SettledTax {
        get {
            return this.settledTaxField;
        }
        set {
            if ((this.settledTaxField.Equals(value) != true)) {
                this.settledTaxField = value;
                this.RaisePropertyChanged("SettledTax");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
    public System.Nullable<System.DateTime> CreatedAt {
        get {
            return this.createdAtField;
        }
        set {
            if ((this.createdAtField.Equals(value) != true)) {
                this.createdAtField = value;
                this.RaisePropertyChanged("CreatedAt");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
    public System.Nullable<System.DateTime> UpdatedAt {
        get {
            return this.updatedAtField;
        }
        set {
            if ((this.updatedAtField.Equals(value) != true)) {
                this.updatedAtField = value;
                this.RaisePropertyChanged("UpdatedAt");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
    public System.Nullable<int> subscription_id {
        get {
            return this.subscription_idField;
        }
        set {
            if ((this.subscription_idField.Equals(value) != true)) {
                this.subscription_idField = value;
                this.RaisePropertyChanged("subscription_id");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
    public System.Nullable<decimal> AccountedTax {
        get {
            return this.accountedTaxField;
        }
        set {
            if ((this.accountedTaxField.Equals(value) != true)) {
                this.accountedTaxField = value;
                this.RaisePropertyChanged("AccountedTax");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
    public System.Nullable<decimal> SettledGatewayFee {
        get {
            return this.settledGatewayFeeField;
        }
        set {
            if ((this.settledGatewayFeeField.Equals(value) != true)) {
                this.settledGatewayFeeField = value;
                this.RaisePropertyChanged("SettledGatewayFee");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
    public string State {
        get {
            return this.stateField;
        }
        set {
            if ((object.ReferenceEquals(this.stateField, value) != true)) {
                this.stateField = value;
                this.RaisePropertyChanged("State");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=21)]
    public string Gateway {
        get {
            return this.gatewayField;
        }
        set {
            if ((object.ReferenceEquals(this.gatewayField, value) != true)) {
                this.gatewayField = value;
                this.RaisePropertyChanged("Gateway");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=22)]
    public string PaymentMethod {
        get {
            return this.paymentMethodField;
        }
        set {
            if ((object.ReferenceEquals(this.paymentMethodField, value) != true)) {
                this.paymentMethodField = value;
                this.RaisePropertyChanged("PaymentMethod");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=23)]
    public string GifteeName {
        get {
            return this.gifteeNameField;
        }
        set {
            if ((object.ReferenceEquals(this.gifteeNameField, value) != true)) {
                this.gifteeNameField = value;
                this.RaisePropertyChanged("GifteeName");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=24)]
    public string GifteeEmail {
        get {
            return this.gifteeEmailField;
        }
        set {
            if ((object.ReferenceEquals(this.gifteeEmailField, value) != true)) {
                this.gifteeEmailField = value;
                this.RaisePropertyChanged("GifteeEmail");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=25)]
    public string ShippingAddress1 {
        get {
            return this.shippingAddress1Field;
        }
        set {
            if ((object.ReferenceEquals(this.shippingAddress1Field, value) != true)) {
                this.shippingAddress1Field = value;
                this.RaisePropertyChanged("ShippingAddress1");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=26)]
    public string ShippingAddress2 {
        get {
            return this.shippingAddress2Field;
        }
        set {
            if ((object.ReferenceEquals(this.shippingAddress2Field, value) != true)) {
                this.shippingAddress2Field = value;
                this.RaisePropertyChanged("ShippingAddress2");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=27)]
    public string ShippingCity {
        get {
            return this.shippingCityField;
        }
        set {
            if ((object.ReferenceEquals(this.shippingCityField, value) != true)) {
                this.shippingCityField = value;
                this.RaisePropertyChanged("ShippingCity");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=28)]
    public string ShippingRegion {
        get {
            return this.shippingRegionField;
        }
        set {
            if ((object.ReferenceEquals(this.shippingRegionField, value) != true)) {
                this.shippingRegionField = value;
                this.RaisePropertyChanged("ShippingRegion");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=29)]
    public string ShippingPostCode {
        get {
            return this.shippingPostCodeField;
        }
        set {
            if ((object.ReferenceEquals(this.shippingPostCodeField, value) != true)) {
                this.shippingPostCodeField = value;
                this.RaisePropertyChanged("ShippingPostCode");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=30)]
    public string ShippingCountry {
        get {
            return this.shippingCountryField;
        }
        set {
            if ((object.ReferenceEquals(this.shippingCountryField, value) != true)) {
                this.shippingCountryField = value;
                this.RaisePropertyChanged("ShippingCountry");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=31)]
    public string EUResolvedCountry {
        get {
            return this.eUResolvedCountryField;
        }
        set {
            if ((object.ReferenceEquals(this.eUResolvedCountryField, value) != true)) {
                this.eUResolvedCountryField = value;
                this.RaisePropertyChanged("EUResolvedCountry");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=32)]
    public string BaseKey {
        get {
            return this.baseKeyField;
        }
        set {
            if ((object.ReferenceEquals(this.baseKeyField, value) != true)) {
                this.baseKeyField = value;
                this.RaisePropertyChanged("BaseKey");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=33)]
    public License[] Licenses {
        get {
            return this.licensesField;
        }
        set {
            if ((object.ReferenceEquals(this.licensesField, value) != true)) {
                this.licensesField = value;
                this.RaisePropertyChanged("Licenses");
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

[System.SerializableAttribute()]
[System.Runtime.Serialization.DataContractAttribute(Name="Event", Namespace="http://schemas.datacontract.org/2004/07/CALRETECLicMgr")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
public class Event : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
    
    [System.NonSerializedAttribute()]
    private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private int idField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<int> typeField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private System.Nullable<System.DateTime> dateTimeField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string subjectField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string messageField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string iPAddressField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string urlField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string urlParamsField;
    
    [System.Runtime.Serialization.OptionalFieldAttribute()]
    private string locationField;
    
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
    public int Id {
        get {
            return this.idField;
        }
        set {
            if ((this.idField.Equals(value) != true)) {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute()]
    public System.Nullable<int> Type {
        get {
            return this.typeField;
        }
        set {
            if ((this.typeField.Equals(value) != true)) {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public System.Nullable<System.DateTime> DateTime {
        get {
            return this.dateTimeField;
        }
        set {
            if ((this.dateTimeField.Equals(value) != true)) {
                this.dateTimeField = value;
                this.RaisePropertyChanged("DateTime");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public string Subject {
        get {
            return this.subjectField;
        }
        set {
            if ((object.ReferenceEquals(this.subjectField, value) != true)) {
                this.subjectField = value;
                this.RaisePropertyChanged("Subject");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
    public string Message {
        get {
            return this.messageField;
        }
        set {
            if ((object.ReferenceEquals(this.messageField, value) != true)) {
                this.messageField = value;
                this.RaisePropertyChanged("Message");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
    public string IPAddress {
        get {
            return this.iPAddressField;
        }
        set {
            if ((object.ReferenceEquals(this.iPAddressField, value) != true)) {
                this.iPAddressField = value;
                this.RaisePropertyChanged("IPAddress");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
    public string Url {
        get {
            return this.urlField;
        }
        set {
            if ((object.ReferenceEquals(this.urlField, value) != true)) {
                this.urlField = value;
                this.RaisePropertyChanged("Url");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
    public string UrlParams {
        get {
            return this.urlParamsField;
        }
        set {
            if ((object.ReferenceEquals(this.urlParamsField, value) != true)) {
                this.urlParamsField = value;
                this.RaisePropertyChanged("UrlParams");
            }
        }
    }
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
    public string Location {
        get {
            return this.locationField;
        }
        set {
            if ((object.ReferenceEquals(this.locationField, value) != true)) {
                this.locationField = value;
                this.RaisePropertyChanged("Location");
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
