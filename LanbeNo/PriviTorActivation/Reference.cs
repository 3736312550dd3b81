/*
 * Client proxy for a SOAP licence service: SimpleLicence turns each operation into a call that
 * serializes its arguments in parameter order, posts them to Url, and casts the first reply value
 * to one of three reply types. GetActivationCode, Activate, ReActivate and CheckForUpdates each
 * come in a blocking form and an event-based form: the Async method starts the call, a cached
 * callback receives the finished data, and a matching CompletedEventArgs hands it to subscribers.
 * GetPrice and PlaceOrder exist only in blocking form. Url and UseDefaultCredentials share one
 * flag that decides whether default credentials are switched off when the endpoint moves away from
 * a local port. Boolean parameters and properties ending in Specified control whether the matching
 * value element is written, or record whether it was present in the reply.
 */
namespace LanbeNo.PriviTorActivation {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_ISimpleLicence", Namespace="http://tempuri.org/")]
    public class SimpleLicence : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Completion callbacks for the four event-based operations. Each is created on first use
        /// by its Async method and then reused, so one delegate per operation serves every later
        /// call on this instance.
        /// </summary>
        private System.Threading.SendOrPostCallback GetActivationCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ActivateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReActivateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckForUpdatesOperationCompleted;
        
        /// <summary>
        /// True once the default-credentials choice counts as the caller's own. It is false only
        /// while the constructor has turned default credentials on by itself for a local endpoint,
        /// which is the one case where the Url setter may undo that choice.
        /// </summary>
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public SimpleLicence() {
            // Starts from the endpoint held in the application settings; callers such as Check
            // replace it afterwards by assigning Url.
            this.Url = global::LanbeNo.Properties.Settings.Default.LanbeNo_PriviTorActivation_SimpleLicence;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                // The property setter below marks the flag true, so the next line must come after
                // this one to record that the choice was automatic and may later be undone by the
                // Url setter.
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                // Any endpoint that is not local, including an empty setting, leaves the
                // credentials default untouched and counts as explicit, so later Url changes never
                // alter credentials.
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                // Default credentials are switched off only when all three hold: the current
                // endpoint is local, that setting came from the constructor rather than the
                // caller, and the new endpoint is not local. The test reads base.Url before the
                // assignment below, so it compares old against new. Example: moving from localhost
                // port 8080 to a remote host clears it; moving to another localhost port of 1024
                // or above keeps it.
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    // Writes the base property directly so the flag stays false; going through
                    // this class's own setter would mark the choice as explicit.
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                // Every assignment from outside, even of the current value, marks the choice as
                // explicit, after which the Url setter leaves credentials alone.
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event GetActivationCodeCompletedEventHandler GetActivationCodeCompleted;
        
        /// <remarks/>
        public event ActivateCompletedEventHandler ActivateCompleted;
        
        /// <remarks/>
        public event ReActivateCompletedEventHandler ReActivateCompleted;
        
        /// <remarks/>
        public event CheckForUpdatesCompletedEventHandler CheckForUpdatesCompleted;
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/GetActivationCode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PrivitorLicType GetActivationCode([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string activationCode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title2, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title3, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string address, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string post, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string taxInfo, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string addInfo, bool taxPayer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool taxPayerSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string processorID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string macAddress, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string windowsId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string email, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string phone) {
            // Sends the fifteen values in this order, matching the parameter list. Invoke blocks
            // until the reply arrives or Timeout passes, and throws on a SOAP fault or transport
            // error instead of returning. taxPayer is written only when taxPayerSpecified is true;
            // with false the element is left out of the request whatever taxPayer holds.
            object[] results = this.Invoke("GetActivationCode", new object[] {
                        activationCode,
                        title,
                        title2,
                        title3,
                        address,
                        post,
                        taxInfo,
                        addInfo,
                        taxPayer,
                        taxPayerSpecified,
                        processorID,
                        macAddress,
                        windowsId,
                        email,
                        phone});
            // The first entry is the operation's return value; it can be null because the reply
            // element is mapped as nullable.
            return ((PrivitorLicType)(results[0]));
        }
        
        /// <remarks/>
        public void GetActivationCodeAsync(string activationCode, string title, string title2, string title3, string address, string post, string taxInfo, string addInfo, bool taxPayer, bool taxPayerSpecified, string processorID, string macAddress, string windowsId, string email, string phone) {
            // Uses a null user state; a caller that needs to cancel a specific call or tell
            // overlapping calls apart must use the overload that takes userState.
            this.GetActivationCodeAsync(activationCode, title, title2, title3, address, post, taxInfo, addInfo, taxPayer, taxPayerSpecified, processorID, macAddress, windowsId, email, phone, null);
        }
        
        /// <remarks/>
        public void GetActivationCodeAsync(string activationCode, string title, string title2, string title3, string address, string post, string taxInfo, string addInfo, bool taxPayer, bool taxPayerSpecified, string processorID, string macAddress, string windowsId, string email, string phone, object userState) {
            // InvokeAsync returns at once and later posts the finished call to this callback,
            // which turns it into the GetActivationCodeCompleted event.
            if ((this.GetActivationCodeOperationCompleted == null)) {
                this.GetActivationCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetActivationCodeOperationCompleted);
            }
            // Same argument order as the blocking GetActivationCode; userState travels with the
            // call and comes back in the event arguments.
            this.InvokeAsync("GetActivationCode", new object[] {
                        activationCode,
                        title,
                        title2,
                        title3,
                        address,
                        post,
                        taxInfo,
                        addInfo,
                        taxPayer,
                        taxPayerSpecified,
                        processorID,
                        macAddress,
                        windowsId,
                        email,
                        phone}, this.GetActivationCodeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when an asynchronous GetActivationCode finishes. If no handler is subscribed at
        /// that moment, the outcome, including any error, is dropped. Otherwise the framework's
        /// completion data is copied into typed arguments whose Result rethrows a stored error.
        /// </summary>
        private void OnGetActivationCodeOperationCompleted(object arg) {
            if ((this.GetActivationCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetActivationCodeCompleted(this, new GetActivationCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PrivitorLicType Activate([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string activationCode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title2, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string title3, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string address, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string post, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string country, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string countryCode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string taxInfo, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string addInfo, bool taxPayer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool taxPayerSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string processorID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string macAddress, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string windowsId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string email, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string phone, int licenceType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licenceTypeSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string appVer) {
            // Twenty values in parameter order. Like taxPayer, licenceType is sent only when
            // licenceTypeSpecified is true, so passing false omits the element even when
            // licenceType holds a value.
            object[] results = this.Invoke("Activate", new object[] {
                        activationCode,
                        title,
                        title2,
                        title3,
                        address,
                        post,
                        country,
                        countryCode,
                        taxInfo,
                        addInfo,
                        taxPayer,
                        taxPayerSpecified,
                        processorID,
                        macAddress,
                        windowsId,
                        email,
                        phone,
                        licenceType,
                        licenceTypeSpecified,
                        appVer});
            // Activate replies with the same PrivitorLicType shape as GetActivationCode.
            return ((PrivitorLicType)(results[0]));
        }
        
        /// <remarks/>
        public void ActivateAsync(string activationCode, string title, string title2, string title3, string address, string post, string country, string countryCode, string taxInfo, string addInfo, bool taxPayer, bool taxPayerSpecified, string processorID, string macAddress, string windowsId, string email, string phone, int licenceType, bool licenceTypeSpecified, string appVer) {
            // Forwards with a null user state to the overload below.
            this.ActivateAsync(activationCode, title, title2, title3, address, post, country, countryCode, taxInfo, addInfo, taxPayer, taxPayerSpecified, processorID, macAddress, windowsId, email, phone, licenceType, licenceTypeSpecified, appVer, null);
        }
        
        /// <remarks/>
        public void ActivateAsync(string activationCode, string title, string title2, string title3, string address, string post, string country, string countryCode, string taxInfo, string addInfo, bool taxPayer, bool taxPayerSpecified, string processorID, string macAddress, string windowsId, string email, string phone, int licenceType, bool licenceTypeSpecified, string appVer, object userState) {
            // Activate has its own callback field, so its completions never reach the handlers of
            // the other operations.
            if ((this.ActivateOperationCompleted == null)) {
                this.ActivateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted);
            }
            // The array must follow the blocking Activate's order exactly, because values are
            // matched to request elements by position.
            this.InvokeAsync("Activate", new object[] {
                        activationCode,
                        title,
                        title2,
                        title3,
                        address,
                        post,
                        country,
                        countryCode,
                        taxInfo,
                        addInfo,
                        taxPayer,
                        taxPayerSpecified,
                        processorID,
                        macAddress,
                        windowsId,
                        email,
                        phone,
                        licenceType,
                        licenceTypeSpecified,
                        appVer}, this.ActivateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Same pattern as the GetActivationCode handler, raising ActivateCompleted with the result
        /// typed as PrivitorLicType.
        /// </summary>
        private void OnActivateOperationCompleted(object arg) {
            if ((this.ActivateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/ReActivate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PrivitorLicType ReActivate([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string processorID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string macAddress, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string windowsId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string appVer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string incSerialNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string guid, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string licCode, int licVer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licVerSpecified, int licenceType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licenceTypeSpecified, int licenceStatus, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licenceStatusSpecified) {
            // Thirteen values. licVer, licenceType and licenceStatus each travel only when their
            // Specified flag is true, so a false flag sends no element for that number rather than
            // a zero.
            object[] results = this.Invoke("ReActivate", new object[] {
                        processorID,
                        macAddress,
                        windowsId,
                        appVer,
                        incSerialNumber,
                        guid,
                        licCode,
                        licVer,
                        licVerSpecified,
                        licenceType,
                        licenceTypeSpecified,
                        licenceStatus,
                        licenceStatusSpecified});
            return ((PrivitorLicType)(results[0]));
        }
        
        /// <remarks/>
        public void ReActivateAsync(string processorID, string macAddress, string windowsId, string appVer, string incSerialNumber, string guid, string licCode, int licVer, bool licVerSpecified, int licenceType, bool licenceTypeSpecified, int licenceStatus, bool licenceStatusSpecified) {
            // Forwards with a null user state to the overload below.
            this.ReActivateAsync(processorID, macAddress, windowsId, appVer, incSerialNumber, guid, licCode, licVer, licVerSpecified, licenceType, licenceTypeSpecified, licenceStatus, licenceStatusSpecified, null);
        }
        
        /// <remarks/>
        public void ReActivateAsync(string processorID, string macAddress, string windowsId, string appVer, string incSerialNumber, string guid, string licCode, int licVer, bool licVerSpecified, int licenceType, bool licenceTypeSpecified, int licenceStatus, bool licenceStatusSpecified, object userState) {
            // Created once on the first asynchronous ReActivate and kept for later calls.
            if ((this.ReActivateOperationCompleted == null)) {
                this.ReActivateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReActivateOperationCompleted);
            }
            // Position matters here as in the blocking ReActivate; the three Specified flags
            // decide which numbers are written.
            this.InvokeAsync("ReActivate", new object[] {
                        processorID,
                        macAddress,
                        windowsId,
                        appVer,
                        incSerialNumber,
                        guid,
                        licCode,
                        licVer,
                        licVerSpecified,
                        licenceType,
                        licenceTypeSpecified,
                        licenceStatus,
                        licenceStatusSpecified}, this.ReActivateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ReActivateCompleted with the finished call's results, error, cancel flag and user
        /// state; without a subscriber nothing happens.
        /// </summary>
        private void OnReActivateOperationCompleted(object arg) {
            if ((this.ReActivateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReActivateCompleted(this, new ReActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/CheckForUpdates", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriviTorUpdateType CheckForUpdates([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string appVer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string incSerialNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string guid, int licVer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licVerSpecified, int applicationType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool applicationTypeSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string application = null) {
            // application defaults to null, so callers that omit it, such as Check, send a nil
            // element for it. licVer and applicationType are written only when their flags are
            // true.
            object[] results = this.Invoke("CheckForUpdates", new object[] {
                        appVer,
                        incSerialNumber,
                        guid,
                        licVer,
                        licVerSpecified,
                        applicationType,
                        applicationTypeSpecified,
                        application});
            // Cast to the update reply type, which carries a list of versions instead of licence
            // data.
            return ((PriviTorUpdateType)(results[0]));
        }
        
        /// <remarks/>
        public void CheckForUpdatesAsync(string appVer, string incSerialNumber, string guid, int licVer, bool licVerSpecified, int applicationType, bool applicationTypeSpecified) {
            // Forwards with a null user state; this asynchronous form takes no application
            // argument.
            this.CheckForUpdatesAsync(appVer, incSerialNumber, guid, licVer, licVerSpecified, applicationType, applicationTypeSpecified, null);
        }
        
        /// <remarks/>
        public void CheckForUpdatesAsync(string appVer, string incSerialNumber, string guid, int licVer, bool licVerSpecified, int applicationType, bool applicationTypeSpecified, object userState) {
            // The callback is shared by every asynchronous CheckForUpdates on this instance.
            if ((this.CheckForUpdatesOperationCompleted == null)) {
                this.CheckForUpdatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckForUpdatesOperationCompleted);
            }
            // Sends the seven values below in the same order as the blocking call's first seven
            // parameters.
            this.InvokeAsync("CheckForUpdates", new object[] {
                        appVer,
                        incSerialNumber,
                        guid,
                        licVer,
                        licVerSpecified,
                        applicationType,
                        applicationTypeSpecified}, this.CheckForUpdatesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises CheckForUpdatesCompleted; its Result is typed as PriviTorUpdateType.
        /// </summary>
        private void OnCheckForUpdatesOperationCompleted(object arg) {
            if ((this.CheckForUpdatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckForUpdatesCompleted(this, new CheckForUpdatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/GetPrice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriviTorPrice GetPrice([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string appVer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string incSerialNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string guid, int licVer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licVerSpecified, int applicationType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool applicationTypeSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string application) {
            // Blocks like the other synchronous calls and returns the price wrapper, whose Amount
            // is meaningful only when AmountSpecified is true.
            object[] results = this.Invoke("GetPrice", new object[] {
                        appVer,
                        incSerialNumber,
                        guid,
                        licVer,
                        licVerSpecified,
                        applicationType,
                        applicationTypeSpecified,
                        application});
            return ((PriviTorPrice)(results[0]));
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ISimpleLicence/PlaceOrder", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public PriviTorUpdateType PlaceOrder([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string appVer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string incSerialNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string guid, int licVer, [System.Xml.Serialization.XmlIgnoreAttribute()] bool licVerSpecified, int applicationType, [System.Xml.Serialization.XmlIgnoreAttribute()] bool applicationTypeSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string email, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string phone, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string note, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string language, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string application) {
            // Twelve values in parameter order; the reply reuses the update type, so the caller
            // reads Success and Error from it.
            object[] results = this.Invoke("PlaceOrder", new object[] {
                        appVer,
                        incSerialNumber,
                        guid,
                        licVer,
                        licVerSpecified,
                        applicationType,
                        applicationTypeSpecified,
                        email,
                        phone,
                        note,
                        language,
                        application});
            return ((PriviTorUpdateType)(results[0]));
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            // Cancels the pending asynchronous call that was started with the same userState; that
            // call then completes as cancelled, and reading its Result throws.
            base.CancelAsync(userState);
        }
        
        /// <summary>
        /// An endpoint counts as local when its host is localhost in any letter case and its port
        /// is 1024 or above. A null or empty url is not local; any other text is parsed as an
        /// absolute URI, so a relative or malformed value throws UriFormatException here, and from
        /// here out of the constructor or the Url setter.
        /// </summary>
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            // Example: localhost with port 8080 gives true; localhost with no port uses the http
            // default of 80 and gives false; a loopback IP address gives false because only the
            // host name is compared.
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/WebSimpleLicence")]
    public class PrivitorLicType {
        
        /// <summary>
        /// Holds the bytes decoded from the base64 text of the Dll element; null when that element
        /// is nil.
        /// </summary>
        private byte[] dllField;
        
        private string errorField;
        
        private string licField;
        
        private bool successField;
        
        /// <summary>
        /// Set while reading the reply when a Success element was present; if it stays false, the
        /// element was absent and Success is just the default false.
        /// </summary>
        private bool successFieldSpecified;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] Dll {
            get {
                return this.dllField;
            }
            set {
                this.dllField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Lic {
            get {
                return this.licField;
            }
            set {
                this.licField = value;
            }
        }
        
        /// <remarks/>
        public bool Success {
            // Read on its own, false cannot tell a reported failure from a missing element;
            // SuccessSpecified separates the two.
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuccessSpecified {
            get {
                return this.successFieldSpecified;
            }
            set {
                this.successFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/WebSimpleLicence")]
    public class PriviTorUpdateType {
        
        /// <summary>
        /// Reply of CheckForUpdates and PlaceOrder; Check copies Error, Success and Versions into
        /// its own Result and does not look at SuccessSpecified.
        /// </summary>
        private string errorField;
        
        private bool successField;
        
        private bool successFieldSpecified;
        
        /// <summary>
        /// Filled from an array element whose items use their own namespace; a nil array reads as
        /// null, so callers must handle null as well as an empty array.
        /// </summary>
        private string[] versionsField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        public bool Success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuccessSpecified {
            get {
                return this.successFieldSpecified;
            }
            set {
                this.successFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [global::System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        public string[] Versions {
            get {
                return this.versionsField;
            }
            set {
                this.versionsField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/WebSimpleLicence")]
    public class PriviTorPrice {
        
        private decimal amountField;
        
        /// <summary>
        /// False when the Amount element was missing from the reply, in which case Amount stays 0
        /// and cannot be told apart from a real zero by itself.
        /// </summary>
        private bool amountFieldSpecified;
        
        /// <remarks/>
        public decimal Amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmountSpecified {
            get {
                return this.amountFieldSpecified;
            }
            set {
                this.amountFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetActivationCodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Raw reply array of a finished call; only its first entry is used, as the typed Result.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// Internal, so only the proxy builds these arguments; the error, cancel flag and user
        /// state are kept by the base class.
        /// </summary>
        internal GetActivationCodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public PrivitorLicType Result {
            get {
                // Throws TargetInvocationException wrapping Error if the call failed, or
                // InvalidOperationException if it was cancelled, so handlers should check Error
                // and Cancelled first. Because the throw comes first, a null results array from a
                // failed call is never indexed.
                this.RaiseExceptionIfNecessary();
                return ((PrivitorLicType)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Same layout as the GetActivationCode arguments; the first entry holds the Activate
        /// reply.
        /// </summary>
        private object[] results;
        
        internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public PrivitorLicType Result {
            get {
                // Same rethrow rule: a failed or cancelled Activate throws here instead of
                // returning a reply.
                this.RaiseExceptionIfNecessary();
                return ((PrivitorLicType)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Same layout again, for ReActivate replies.
        /// </summary>
        private object[] results;
        
        internal ReActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public PrivitorLicType Result {
            get {
                // A failed or cancelled ReActivate throws here before the cast below runs.
                this.RaiseExceptionIfNecessary();
                return ((PrivitorLicType)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CheckForUpdatesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Carries the finished CheckForUpdates call; its first entry is the update reply.
        /// </summary>
        private object[] results;
        
        internal CheckForUpdatesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public PriviTorUpdateType Result {
            get {
                // Throws for a failed or cancelled check; otherwise returns the reply, which can
                // itself be null if the service sent a nil element.
                this.RaiseExceptionIfNecessary();
                return ((PriviTorUpdateType)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void GetActivationCodeCompletedEventHandler(object sender, GetActivationCodeCompletedEventArgs e);
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void ReActivateCompletedEventHandler(object sender, ReActivateCompletedEventArgs e);
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void CheckForUpdatesCompletedEventHandler(object sender, CheckForUpdatesCompletedEventArgs e);
}
