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
    [System.Web.Services.WebServiceBindingAttribute(Name="ServerReachableBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class ServerReachableBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ServerReachableOperationCompleted;
        
        public ServerReachableBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event ServerReachableCompletedEventHandler ServerReachableCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#ServerReachable", RequestElementName="ServerReachableRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public bool ServerReachable(int Dummy) {
            object[] results = this.Invoke("ServerReachable", new object[] {
                        Dummy});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginServerReachable(int Dummy, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ServerReachable", new object[] {
                        Dummy}, callback, asyncState);
        }
        
        public bool EndServerReachable(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void ServerReachableAsync(int Dummy) {
            this.ServerReachableAsync(Dummy, null);
        }
        
        public void ServerReachableAsync(int Dummy, object userState) {
            if ((this.ServerReachableOperationCompleted == null)) {
                this.ServerReachableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServerReachableOperationCompleted);
            }
            this.InvokeAsync("ServerReachable", new object[] {
                        Dummy}, this.ServerReachableOperationCompleted, userState);
        }
        
        private void OnServerReachableOperationCompleted(object arg) {
            if ((this.ServerReachableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ServerReachableCompleted(this, new ServerReachableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
