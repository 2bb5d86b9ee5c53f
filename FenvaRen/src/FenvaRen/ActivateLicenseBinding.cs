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
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivateLicenseBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class ActivateLicenseBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ActivateLicenseOperationCompleted;
        
        public ActivateLicenseBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event ActivateLicenseCompletedEventHandler ActivateLicenseCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#ActivateLicense", RequestElementName="ActivateLicenseRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public string ActivateLicense(string SerialNumber, string SiteCode) {
            object[] results = this.Invoke("ActivateLicense", new object[] {
                        SerialNumber,
                        SiteCode});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginActivateLicense(string SerialNumber, string SiteCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ActivateLicense", new object[] {
                        SerialNumber,
                        SiteCode}, callback, asyncState);
        }
        
        public string EndActivateLicense(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void ActivateLicenseAsync(string SerialNumber, string SiteCode) {
            this.ActivateLicenseAsync(SerialNumber, SiteCode, null);
        }
        
        public void ActivateLicenseAsync(string SerialNumber, string SiteCode, object userState) {
            if ((this.ActivateLicenseOperationCompleted == null)) {
                this.ActivateLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateLicenseOperationCompleted);
            }
            this.InvokeAsync("ActivateLicense", new object[] {
                        SerialNumber,
                        SiteCode}, this.ActivateLicenseOperationCompleted, userState);
        }
        
        private void OnActivateLicenseOperationCompleted(object arg) {
            if ((this.ActivateLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateLicenseCompleted(this, new ActivateLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
