using System.CodeDom.Compiler;

namespace FenvaRen
{
    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void ActivateLicenseCompletedEventHandler(object sender, ActivateLicenseCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void GetUnitsCompletedEventHandler(object sender, GetUnitsCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void PrepTestCompletedEventHandler(object sender, PrepTestCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void RemoveLicenseCompletedEventHandler(object sender, RemoveLicenseCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void SerialNumberValidCompletedEventHandler(object sender, SerialNumberValidCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void ServerReachableCompletedEventHandler(object sender, ServerReachableCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void SubmitEvalExtensionRequestCompletedEventHandler(object sender, SubmitEvalExtensionRequestCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void SubmitReauthRequestCompletedEventHandler(object sender, SubmitReauthRequestCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void SubmitUpgradeRequestToSalesCompletedEventHandler(object sender, SubmitUpgradeRequestToSalesCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.3038")]
    public delegate void VersionAllowedCompletedEventHandler(object sender, VersionAllowedCompletedEventArgs e);
}
