namespace P2ADataLinq.LocalLicenseSvc {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicSvcClient : System.ServiceModel.ClientBase<LocalLicenseSvc.ILicSvc>, LocalLicenseSvc.ILicSvc {
        
        public LicSvcClient() {
        }
        
        public LicSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public LicSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LicSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LocalLicenseSvc.DataOperationStatus ClearData(System.Guid guid, string encryptedToken) {
            return base.Channel.ClearData(guid, encryptedToken);
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.DataOperationStatus> ClearDataAsync(System.Guid guid, string encryptedToken) {
            return base.Channel.ClearDataAsync(guid, encryptedToken);
        }
        
        public string GetEncryptKey(System.Guid guid) {
            return base.Channel.GetEncryptKey(guid);
        }
        
        public System.Threading.Tasks.Task<string> GetEncryptKeyAsync(System.Guid guid) {
            return base.Channel.GetEncryptKeyAsync(guid);
        }
        
        public bool InitiateSession(System.Guid guid, byte[] Key) {
            return base.Channel.InitiateSession(guid, Key);
        }
        
        public System.Threading.Tasks.Task<bool> InitiateSessionAsync(System.Guid guid, byte[] Key) {
            return base.Channel.InitiateSessionAsync(guid, Key);
        }
        
        public string Login(System.Guid guid, byte[] EncryptedCredential) {
            return base.Channel.Login(guid, EncryptedCredential);
        }
        
        public System.Threading.Tasks.Task<string> LoginAsync(System.Guid guid, byte[] EncryptedCredential) {
            return base.Channel.LoginAsync(guid, EncryptedCredential);
        }
        
        public bool LogOut(System.Guid sessionId, string Token) {
            return base.Channel.LogOut(sessionId, Token);
        }
        
        public System.Threading.Tasks.Task<bool> LogOutAsync(System.Guid sessionId, string Token) {
            return base.Channel.LogOutAsync(sessionId, Token);
        }
        
        public LocalLicenseSvc.LicenseValidator GetEmptyValidator() {
            return base.Channel.GetEmptyValidator();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.LicenseValidator> GetEmptyValidatorAsync() {
            return base.Channel.GetEmptyValidatorAsync();
        }
        
        public LocalLicenseSvc.License GetEmptyLicense() {
            return base.Channel.GetEmptyLicense();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.License> GetEmptyLicenseAsync() {
            return base.Channel.GetEmptyLicenseAsync();
        }
        
        public LocalLicenseSvc.Customer GetEmptyCustomer() {
            return base.Channel.GetEmptyCustomer();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Customer> GetEmptyCustomerAsync() {
            return base.Channel.GetEmptyCustomerAsync();
        }
        
        public LocalLicenseSvc.Order GetEmptyOrder() {
            return base.Channel.GetEmptyOrder();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Order> GetEmptyOrderAsync() {
            return base.Channel.GetEmptyOrderAsync();
        }
        
        public LocalLicenseSvc.Event GetEmptyEvent() {
            return base.Channel.GetEmptyEvent();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Event> GetEmptyEventAsync() {
            return base.Channel.GetEmptyEventAsync();
        }
        
        public LocalLicenseSvc.Product GetEmptyProduct() {
            return base.Channel.GetEmptyProduct();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Product> GetEmptyProductAsync() {
            return base.Channel.GetEmptyProductAsync();
        }
        
        public LocalLicenseSvc.Credential GetEmptyCredential() {
            return base.Channel.GetEmptyCredential();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Credential> GetEmptyCredentialAsync() {
            return base.Channel.GetEmptyCredentialAsync();
        }
        
        public LocalLicenseSvc.DataOperationStatus GetEmptyDataStatus() {
            return base.Channel.GetEmptyDataStatus();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.DataOperationStatus> GetEmptyDataStatusAsync() {
            return base.Channel.GetEmptyDataStatusAsync();
        }
        
        public LocalLicenseSvc.RegistrationStatus GetEmptyRegistrationStatus() {
            return base.Channel.GetEmptyRegistrationStatus();
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.RegistrationStatus> GetEmptyRegistrationStatusAsync() {
            return base.Channel.GetEmptyRegistrationStatusAsync();
        }
        
        public byte[] AdminDeactivateLicenseKey(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminDeactivateLicenseKey(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> AdminDeactivateLicenseKeyAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminDeactivateLicenseKeyAsync(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public byte[] AdminBlockLicenseKey(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminBlockLicenseKey(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> AdminBlockLicenseKeyAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminBlockLicenseKeyAsync(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public byte[] AdminUnBlockLicenseKey(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminUnBlockLicenseKey(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> AdminUnBlockLicenseKeyAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminUnBlockLicenseKeyAsync(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public byte[][] GetLicenseKeysList(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetLicenseKeysList(guid, encryptedToken, searchTerm);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetLicenseKeysListAsync(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetLicenseKeysListAsync(guid, encryptedToken, searchTerm);
        }
        
        public byte[] AdminSaveLicenseChanges(System.Guid guid, string encryptedToken, byte[] EncryptedLicense) {
            return base.Channel.AdminSaveLicenseChanges(guid, encryptedToken, EncryptedLicense);
        }
        
        public System.Threading.Tasks.Task<byte[]> AdminSaveLicenseChangesAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicense) {
            return base.Channel.AdminSaveLicenseChangesAsync(guid, encryptedToken, EncryptedLicense);
        }
        
        public byte[][] GetActivationList(System.Guid guid, string encryptedToken, int LicKeyId) {
            return base.Channel.GetActivationList(guid, encryptedToken, LicKeyId);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetActivationListAsync(System.Guid guid, string encryptedToken, int LicKeyId) {
            return base.Channel.GetActivationListAsync(guid, encryptedToken, LicKeyId);
        }
        
        public byte[][] GetActivationsByDate(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetActivationsByDate(guid, encryptedToken, StartDate, EndDate);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetActivationsByDateAsync(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetActivationsByDateAsync(guid, encryptedToken, StartDate, EndDate);
        }
        
        public byte[][] SearchActivations(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchActivations(guid, encryptedToken, StartDate, EndDate, encryptedLicVal);
        }
        
        public System.Threading.Tasks.Task<byte[][]> SearchActivationsAsync(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchActivationsAsync(guid, encryptedToken, StartDate, EndDate, encryptedLicVal);
        }
        
        public byte[][] GetLicenseList(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetLicenseList(guid, encryptedToken, StartDate, EndDate);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetLicenseListAsync(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetLicenseListAsync(guid, encryptedToken, StartDate, EndDate);
        }
        
        public byte[][] GetCustomerLicenseList(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.GetCustomerLicenseList(guid, encryptedToken, CustId);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetCustomerLicenseListAsync(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.GetCustomerLicenseListAsync(guid, encryptedToken, CustId);
        }
        
        public byte[][] GetOrderLicenseList(System.Guid guid, string encryptedToken, int OrderId) {
            return base.Channel.GetOrderLicenseList(guid, encryptedToken, OrderId);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetOrderLicenseListAsync(System.Guid guid, string encryptedToken, int OrderId) {
            return base.Channel.GetOrderLicenseListAsync(guid, encryptedToken, OrderId);
        }
        
        public byte[] GetLicenseKey(System.Guid guid, string encryptedToken, string searchKey) {
            return base.Channel.GetLicenseKey(guid, encryptedToken, searchKey);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetLicenseKeyAsync(System.Guid guid, string encryptedToken, string searchKey) {
            return base.Channel.GetLicenseKeyAsync(guid, encryptedToken, searchKey);
        }
        
        public int AddLicenseKey(System.Guid guid, string encryptedToken, byte[] encryptedLicenseKey) {
            return base.Channel.AddLicenseKey(guid, encryptedToken, encryptedLicenseKey);
        }
        
        public System.Threading.Tasks.Task<int> AddLicenseKeyAsync(System.Guid guid, string encryptedToken, byte[] encryptedLicenseKey) {
            return base.Channel.AddLicenseKeyAsync(guid, encryptedToken, encryptedLicenseKey);
        }
        
        public byte[] AddNewLicenseKey(System.Guid guid, string encryptedToken, int CustId, int ProdId, int OrderId, string BaseKey) {
            return base.Channel.AddNewLicenseKey(guid, encryptedToken, CustId, ProdId, OrderId, BaseKey);
        }
        
        public System.Threading.Tasks.Task<byte[]> AddNewLicenseKeyAsync(System.Guid guid, string encryptedToken, int CustId, int ProdId, int OrderId, string BaseKey) {
            return base.Channel.AddNewLicenseKeyAsync(guid, encryptedToken, CustId, ProdId, OrderId, BaseKey);
        }
        
        public int DeleteLicense(System.Guid guid, string encryptedToken, int LicId) {
            return base.Channel.DeleteLicense(guid, encryptedToken, LicId);
        }
        
        public System.Threading.Tasks.Task<int> DeleteLicenseAsync(System.Guid guid, string encryptedToken, int LicId) {
            return base.Channel.DeleteLicenseAsync(guid, encryptedToken, LicId);
        }
        
        public byte[] AdminReactivateTrial(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminReactivateTrial(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> AdminReactivateTrialAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.AdminReactivateTrialAsync(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public byte[] FindTrialActivation(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.FindTrialActivation(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> FindTrialActivationAsync(System.Guid guid, string encryptedToken, byte[] EncryptedLicValidator) {
            return base.Channel.FindTrialActivationAsync(guid, encryptedToken, EncryptedLicValidator);
        }
        
        public byte[][] GetProductList(System.Guid guid, string encryptedToken) {
            return base.Channel.GetProductList(guid, encryptedToken);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetProductListAsync(System.Guid guid, string encryptedToken) {
            return base.Channel.GetProductListAsync(guid, encryptedToken);
        }
        
        public int AddProduct(System.Guid guid, string encryptedToken, byte[] EncryptedProduct) {
            return base.Channel.AddProduct(guid, encryptedToken, EncryptedProduct);
        }
        
        public System.Threading.Tasks.Task<int> AddProductAsync(System.Guid guid, string encryptedToken, byte[] EncryptedProduct) {
            return base.Channel.AddProductAsync(guid, encryptedToken, EncryptedProduct);
        }
        
        public int SaveProduct(System.Guid guid, string encryptedToken, byte[] EncryptedProduct) {
            return base.Channel.SaveProduct(guid, encryptedToken, EncryptedProduct);
        }
        
        public System.Threading.Tasks.Task<int> SaveProductAsync(System.Guid guid, string encryptedToken, byte[] EncryptedProduct) {
            return base.Channel.SaveProductAsync(guid, encryptedToken, EncryptedProduct);
        }
        
        public int DeleteProduct(System.Guid guid, string encryptedToken, int ProdId) {
            return base.Channel.DeleteProduct(guid, encryptedToken, ProdId);
        }
        
        public System.Threading.Tasks.Task<int> DeleteProductAsync(System.Guid guid, string encryptedToken, int ProdId) {
            return base.Channel.DeleteProductAsync(guid, encryptedToken, ProdId);
        }
        
        public byte[] GetCustomer(System.Guid guid, string encryptedToken, int custId) {
            return base.Channel.GetCustomer(guid, encryptedToken, custId);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetCustomerAsync(System.Guid guid, string encryptedToken, int custId) {
            return base.Channel.GetCustomerAsync(guid, encryptedToken, custId);
        }
        
        public byte[][] GetCustomerList(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetCustomerList(guid, encryptedToken, searchTerm);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetCustomerListAsync(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetCustomerListAsync(guid, encryptedToken, searchTerm);
        }
        
        public int AddCustomer(System.Guid guid, string encryptedToken, byte[] EncryptedCustomer) {
            return base.Channel.AddCustomer(guid, encryptedToken, EncryptedCustomer);
        }
        
        public System.Threading.Tasks.Task<int> AddCustomerAsync(System.Guid guid, string encryptedToken, byte[] EncryptedCustomer) {
            return base.Channel.AddCustomerAsync(guid, encryptedToken, EncryptedCustomer);
        }
        
        public int DeleteCustomer(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.DeleteCustomer(guid, encryptedToken, CustId);
        }
        
        public System.Threading.Tasks.Task<int> DeleteCustomerAsync(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.DeleteCustomerAsync(guid, encryptedToken, CustId);
        }
        
        public int AdminSaveCustomerChanges(System.Guid sessionId, string encryptedToken, byte[] EncryptedCust) {
            return base.Channel.AdminSaveCustomerChanges(sessionId, encryptedToken, EncryptedCust);
        }
        
        public System.Threading.Tasks.Task<int> AdminSaveCustomerChangesAsync(System.Guid sessionId, string encryptedToken, byte[] EncryptedCust) {
            return base.Channel.AdminSaveCustomerChangesAsync(sessionId, encryptedToken, EncryptedCust);
        }
        
        public byte[][] GetCustomerOrderList(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.GetCustomerOrderList(guid, encryptedToken, CustId);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetCustomerOrderListAsync(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.GetCustomerOrderListAsync(guid, encryptedToken, CustId);
        }
        
        public byte[] GetOrder(System.Guid guid, string encryptedToken, int OrderId) {
            return base.Channel.GetOrder(guid, encryptedToken, OrderId);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetOrderAsync(System.Guid guid, string encryptedToken, int OrderId) {
            return base.Channel.GetOrderAsync(guid, encryptedToken, OrderId);
        }
        
        public byte[][] GetOrderList(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetOrderList(guid, encryptedToken, searchTerm);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetOrderListAsync(System.Guid guid, string encryptedToken, string searchTerm) {
            return base.Channel.GetOrderListAsync(guid, encryptedToken, searchTerm);
        }
        
        public byte[] GetNewOrder(System.Guid sessionId, string encryptedToken, System.Nullable<int> CustId, System.Nullable<int> ProdId) {
            return base.Channel.GetNewOrder(sessionId, encryptedToken, CustId, ProdId);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetNewOrderAsync(System.Guid sessionId, string encryptedToken, System.Nullable<int> CustId, System.Nullable<int> ProdId) {
            return base.Channel.GetNewOrderAsync(sessionId, encryptedToken, CustId, ProdId);
        }
        
        public int AdminSaveOrderChanges(System.Guid sessionId, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.AdminSaveOrderChanges(sessionId, encryptedToken, EncryptedOrder);
        }
        
        public System.Threading.Tasks.Task<int> AdminSaveOrderChangesAsync(System.Guid sessionId, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.AdminSaveOrderChangesAsync(sessionId, encryptedToken, EncryptedOrder);
        }
        
        public byte[][] GetOrderListByDate(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetOrderListByDate(guid, encryptedToken, StartDate, EndDate);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetOrderListByDateAsync(System.Guid guid, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetOrderListByDateAsync(guid, encryptedToken, StartDate, EndDate);
        }
        
        public int UpdateOrder(System.Guid sessionId, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.UpdateOrder(sessionId, encryptedToken, EncryptedOrder);
        }
        
        public System.Threading.Tasks.Task<int> UpdateOrderAsync(System.Guid sessionId, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.UpdateOrderAsync(sessionId, encryptedToken, EncryptedOrder);
        }
        
        public int AddOrder(System.Guid guid, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.AddOrder(guid, encryptedToken, EncryptedOrder);
        }
        
        public System.Threading.Tasks.Task<int> AddOrderAsync(System.Guid guid, string encryptedToken, byte[] EncryptedOrder) {
            return base.Channel.AddOrderAsync(guid, encryptedToken, EncryptedOrder);
        }
        
        public int DeleteOrder(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.DeleteOrder(guid, encryptedToken, CustId);
        }
        
        public System.Threading.Tasks.Task<int> DeleteOrderAsync(System.Guid guid, string encryptedToken, int CustId) {
            return base.Channel.DeleteOrderAsync(guid, encryptedToken, CustId);
        }
        
        public byte[] UserStartTrial(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserStartTrial(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> UserStartTrialAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserStartTrialAsync(guid, EncryptedLicValidator);
        }
        
        public byte[] UserGetTrialEndDate(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserGetTrialEndDate(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> UserGetTrialEndDateAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserGetTrialEndDateAsync(guid, EncryptedLicValidator);
        }
        
        public byte[] UserValidateLicense(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserValidateLicense(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> UserValidateLicenseAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserValidateLicenseAsync(guid, EncryptedLicValidator);
        }
        
        public LocalLicenseSvc.RegistrationStatus ValidateV2Key(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.ValidateV2Key(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.RegistrationStatus> ValidateV2KeyAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.ValidateV2KeyAsync(guid, EncryptedLicValidator);
        }
        
        public byte[] UserDeactivateLicenseKey(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserDeactivateLicenseKey(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> UserDeactivateLicenseKeyAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserDeactivateLicenseKeyAsync(guid, EncryptedLicValidator);
        }
        
        public byte[] UserActivateLicenseKey(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserActivateLicenseKey(guid, EncryptedLicValidator);
        }
        
        public System.Threading.Tasks.Task<byte[]> UserActivateLicenseKeyAsync(System.Guid guid, byte[] EncryptedLicValidator) {
            return base.Channel.UserActivateLicenseKeyAsync(guid, EncryptedLicValidator);
        }
        
        public byte[][] GetEventsByDate(System.Guid sessionId, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetEventsByDate(sessionId, encryptedToken, StartDate, EndDate);
        }
        
        public System.Threading.Tasks.Task<byte[][]> GetEventsByDateAsync(System.Guid sessionId, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate) {
            return base.Channel.GetEventsByDateAsync(sessionId, encryptedToken, StartDate, EndDate);
        }
        
        public byte[][] SearchEvents(System.Guid sessionId, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchEvents(sessionId, encryptedToken, StartDate, EndDate, encryptedLicVal);
        }
        
        public System.Threading.Tasks.Task<byte[][]> SearchEventsAsync(System.Guid sessionId, string encryptedToken, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchEventsAsync(sessionId, encryptedToken, StartDate, EndDate, encryptedLicVal);
        }
        
        public byte[][] SearchEventsByType(System.Guid sessionId, string encryptedToken, LocalLicenseSvc.EventType type, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchEventsByType(sessionId, encryptedToken, type, StartDate, EndDate, encryptedLicVal);
        }
        
        public System.Threading.Tasks.Task<byte[][]> SearchEventsByTypeAsync(System.Guid sessionId, string encryptedToken, LocalLicenseSvc.EventType type, System.DateTime StartDate, System.DateTime EndDate, byte[] encryptedLicVal) {
            return base.Channel.SearchEventsByTypeAsync(sessionId, encryptedToken, type, StartDate, EndDate, encryptedLicVal);
        }
        
        public LocalLicenseSvc.Dashboard GetDashBoard(System.Guid sessionId, string encryptedToken, int ProdId) {
            return base.Channel.GetDashBoard(sessionId, encryptedToken, ProdId);
        }
        
        public System.Threading.Tasks.Task<LocalLicenseSvc.Dashboard> GetDashBoardAsync(System.Guid sessionId, string encryptedToken, int ProdId) {
            return base.Channel.GetDashBoardAsync(sessionId, encryptedToken, ProdId);
        }
    }
}
