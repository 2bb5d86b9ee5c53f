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
    [System.Web.Services.WebServiceBindingAttribute(Name="VersionAllowedBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class VersionAllowedBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback VersionAllowedOperationCompleted;
        
        public VersionAllowedBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event VersionAllowedCompletedEventHandler VersionAllowedCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#VersionAllowed", RequestElementName="VersionAllowedRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool VersionAllowed(string SerialNumber, string SiteCode) {
            object[] results = this.Invoke("VersionAllowed", new object[] {
                        SerialNumber,
                        SiteCode});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginVersionAllowed(string SerialNumber, string SiteCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VersionAllowed", new object[] {
                        SerialNumber,
                        SiteCode}, callback, asyncState);
        }
        
        public bool EndVersionAllowed(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void VersionAllowedAsync(string SerialNumber, string SiteCode) {
            this.VersionAllowedAsync(SerialNumber, SiteCode, null);
        }
        
        public void VersionAllowedAsync(string SerialNumber, string SiteCode, object userState) {
            if ((this.VersionAllowedOperationCompleted == null)) {
                this.VersionAllowedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVersionAllowedOperationCompleted);
            }
            this.InvokeAsync("VersionAllowed", new object[] {
                        SerialNumber,
                        SiteCode}, this.VersionAllowedOperationCompleted, userState);
        }
        
        private void OnVersionAllowedOperationCompleted(object arg) {
            if ((this.VersionAllowedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VersionAllowedCompleted(this, new VersionAllowedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
