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
    [System.Web.Services.WebServiceBindingAttribute(Name="SubmitReauthRequestBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class SubmitReauthRequestBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SubmitReauthRequestOperationCompleted;
        
        public SubmitReauthRequestBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event SubmitReauthRequestCompletedEventHandler SubmitReauthRequestCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#SubmitReauth" +
            "Request", RequestElementName="SubmitReauthRequestRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool SubmitReauthRequest(string SerialNumber, string SiteCode, string Name, string Phone, string Email, string Company, string Details) {
            object[] results = this.Invoke("SubmitReauthRequest", new object[] {
                        SerialNumber,
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSubmitReauthRequest(string SerialNumber, string SiteCode, string Name, string Phone, string Email, string Company, string Details, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubmitReauthRequest", new object[] {
                        SerialNumber,
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, callback, asyncState);
        }
        
        public bool EndSubmitReauthRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void SubmitReauthRequestAsync(string SerialNumber, string SiteCode, string Name, string Phone, string Email, string Company, string Details) {
            this.SubmitReauthRequestAsync(SerialNumber, SiteCode, Name, Phone, Email, Company, Details, null);
        }
        
        public void SubmitReauthRequestAsync(string SerialNumber, string SiteCode, string Name, string Phone, string Email, string Company, string Details, object userState) {
            if ((this.SubmitReauthRequestOperationCompleted == null)) {
                this.SubmitReauthRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitReauthRequestOperationCompleted);
            }
            this.InvokeAsync("SubmitReauthRequest", new object[] {
                        SerialNumber,
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, this.SubmitReauthRequestOperationCompleted, userState);
        }
        
        private void OnSubmitReauthRequestOperationCompleted(object arg) {
            if ((this.SubmitReauthRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitReauthRequestCompleted(this, new SubmitReauthRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
