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
    [System.Web.Services.WebServiceBindingAttribute(Name="SerialNumberValidBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class SerialNumberValidBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SerialNumberValidOperationCompleted;
        
        public SerialNumberValidBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event SerialNumberValidCompletedEventHandler SerialNumberValidCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#SerialNumberValid", RequestElementName="SerialNumberValidRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool SerialNumberValid(string SerialNumber) {
            object[] results = this.Invoke("SerialNumberValid", new object[] {
                        SerialNumber});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSerialNumberValid(string SerialNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SerialNumberValid", new object[] {
                        SerialNumber}, callback, asyncState);
        }
        
        public bool EndSerialNumberValid(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void SerialNumberValidAsync(string SerialNumber) {
            this.SerialNumberValidAsync(SerialNumber, null);
        }
        
        public void SerialNumberValidAsync(string SerialNumber, object userState) {
            if ((this.SerialNumberValidOperationCompleted == null)) {
                this.SerialNumberValidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSerialNumberValidOperationCompleted);
            }
            this.InvokeAsync("SerialNumberValid", new object[] {
                        SerialNumber}, this.SerialNumberValidOperationCompleted, userState);
        }
        
        private void OnSerialNumberValidOperationCompleted(object arg) {
            if ((this.SerialNumberValidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SerialNumberValidCompleted(this, new SerialNumberValidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
