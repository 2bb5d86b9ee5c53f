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
    [System.Web.Services.WebServiceBindingAttribute(Name="RemoveLicenseBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class RemoveLicenseBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback RemoveLicenseOperationCompleted;
        
        public RemoveLicenseBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event RemoveLicenseCompletedEventHandler RemoveLicenseCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#RemoveLicense", RequestElementName="RemoveLicenseRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool RemoveLicense(string SerialNumber, string RemovalCode) {
            object[] results = this.Invoke("RemoveLicense", new object[] {
                        SerialNumber,
                        RemovalCode});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginRemoveLicense(string SerialNumber, string RemovalCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveLicense", new object[] {
                        SerialNumber,
                        RemovalCode}, callback, asyncState);
        }
        
        public bool EndRemoveLicense(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void RemoveLicenseAsync(string SerialNumber, string RemovalCode) {
            this.RemoveLicenseAsync(SerialNumber, RemovalCode, null);
        }
        
        public void RemoveLicenseAsync(string SerialNumber, string RemovalCode, object userState) {
            if ((this.RemoveLicenseOperationCompleted == null)) {
                this.RemoveLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveLicenseOperationCompleted);
            }
            this.InvokeAsync("RemoveLicense", new object[] {
                        SerialNumber,
                        RemovalCode}, this.RemoveLicenseOperationCompleted, userState);
        }
        
        private void OnRemoveLicenseOperationCompleted(object arg) {
            if ((this.RemoveLicenseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveLicenseCompleted(this, new RemoveLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
