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
    [System.Web.Services.WebServiceBindingAttribute(Name="GetUnitsBinding", Namespace="https://activation.example/activate_roboftp/")]
    public class GetUnitsBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetUnitsOperationCompleted;
        
        public GetUnitsBinding() {
            this.Url = global::FenvaRen.Properties.Settings.Default.LicenseServiceUrl;
        }
        
        public event GetUnitsCompletedEventHandler GetUnitsCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("https://activation.example/activate_roboftp/soap-service-new.php#GetUnits", RequestElementName="GetUnitsRequest", RequestNamespace="https://activation.example/activate_roboftp/", ResponseNamespace="https://activation.example/activate_roboftp/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result")]
        public int GetUnits(string SerialNumber) {
            object[] results = this.Invoke("GetUnits", new object[] {
                        SerialNumber});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginGetUnits(string SerialNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUnits", new object[] {
                        SerialNumber}, callback, asyncState);
        }
        
        public int EndGetUnits(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void GetUnitsAsync(string SerialNumber) {
            this.GetUnitsAsync(SerialNumber, null);
        }
        
        public void GetUnitsAsync(string SerialNumber, object userState) {
            if ((this.GetUnitsOperationCompleted == null)) {
                this.GetUnitsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUnitsOperationCompleted);
            }
            this.InvokeAsync("GetUnits", new object[] {
                        SerialNumber}, this.GetUnitsOperationCompleted, userState);
        }
        
        private void OnGetUnitsOperationCompleted(object arg) {
            if ((this.GetUnitsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUnitsCompleted(this, new GetUnitsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
