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
    [System.Web.Services.WebServiceBindingAttribute(Name="SubmitEvalExtensionRequestBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class SubmitEvalExtensionRequestBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SubmitEvalExtensionRequestOperationCompleted;
        
        public SubmitEvalExtensionRequestBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event SubmitEvalExtensionRequestCompletedEventHandler SubmitEvalExtensionRequestCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#SubmitEvalExt" +
            "ensionRequest", RequestElementName="SubmitEvalExtensionRequestRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool SubmitEvalExtensionRequest(string SiteCode, string Name, string Phone, string Email, string Company, string Details) {
            object[] results = this.Invoke("SubmitEvalExtensionRequest", new object[] {
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSubmitEvalExtensionRequest(string SiteCode, string Name, string Phone, string Email, string Company, string Details, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubmitEvalExtensionRequest", new object[] {
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, callback, asyncState);
        }
        
        public bool EndSubmitEvalExtensionRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void SubmitEvalExtensionRequestAsync(string SiteCode, string Name, string Phone, string Email, string Company, string Details) {
            this.SubmitEvalExtensionRequestAsync(SiteCode, Name, Phone, Email, Company, Details, null);
        }
        
        public void SubmitEvalExtensionRequestAsync(string SiteCode, string Name, string Phone, string Email, string Company, string Details, object userState) {
            if ((this.SubmitEvalExtensionRequestOperationCompleted == null)) {
                this.SubmitEvalExtensionRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitEvalExtensionRequestOperationCompleted);
            }
            this.InvokeAsync("SubmitEvalExtensionRequest", new object[] {
                        SiteCode,
                        Name,
                        Phone,
                        Email,
                        Company,
                        Details}, this.SubmitEvalExtensionRequestOperationCompleted, userState);
        }
        
        private void OnSubmitEvalExtensionRequestOperationCompleted(object arg) {
            if ((this.SubmitEvalExtensionRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitEvalExtensionRequestCompleted(this, new SubmitEvalExtensionRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
