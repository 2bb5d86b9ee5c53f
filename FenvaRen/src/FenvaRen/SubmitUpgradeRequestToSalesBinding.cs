using System;
using System.Web.Services;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.ComponentModel;

namespace FenvaRen {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SubmitUpgradeRequestToSalesBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class SubmitUpgradeRequestToSalesBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SubmitUpgradeRequestToSalesOperationCompleted;
        
        public SubmitUpgradeRequestToSalesBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event SubmitUpgradeRequestToSalesCompletedEventHandler SubmitUpgradeRequestToSalesCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#SubmitUpgradeRequestToSales", RequestElementName="SubmitUpgradeRequestToSalesRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool SubmitUpgradeRequestToSales(string SerialNumber, string Name, string Phone, string Email, string Company, string Details) {
            object[] results = this.Invoke("SubmitUpgradeRequestToSales", new object[] {
                        SerialNumber,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSubmitUpgradeRequestToSales(string SerialNumber, string Name, string Phone, string Email, string Company, string Details, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubmitUpgradeRequestToSales", new object[] {
                        SerialNumber,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, callback, asyncState);
        }
        
        public bool EndSubmitUpgradeRequestToSales(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void SubmitUpgradeRequestToSalesAsync(string SerialNumber, string Name, string Phone, string Email, string Company, string Details) {
            this.SubmitUpgradeRequestToSalesAsync(SerialNumber, Name, Phone, Email, Company, Details, null);
        }
        
        public void SubmitUpgradeRequestToSalesAsync(string SerialNumber, string Name, string Phone, string Email, string Company, string Details, object userState) {
            if ((this.SubmitUpgradeRequestToSalesOperationCompleted == null)) {
                this.SubmitUpgradeRequestToSalesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitUpgradeRequestToSalesOperationCompleted);
            }
            this.InvokeAsync("SubmitUpgradeRequestToSales", new object[] {
                        SerialNumber,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, this.SubmitUpgradeRequestToSalesOperationCompleted, userState);
        }
        
        private void OnSubmitUpgradeRequestToSalesOperationCompleted(object arg) {
            if ((this.SubmitUpgradeRequestToSalesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitUpgradeRequestToSalesCompleted(this, new SubmitUpgradeRequestToSalesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
