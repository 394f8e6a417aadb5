namespace Quanotra.Brirelio.Proxies {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SalaryDeclarationSOAPBinding", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationService")]
    public class SalaryDeclarationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback DeclareSalaryOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeclareSalaryDeferredOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetStatusFromDeferredDeclarationOperationCompleted;
        
        private System.Threading.SendOrPostCallback PingOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckInteroperabilityOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public event DeclareSalaryCompletedEventHandler DeclareSalaryCompleted;

        public event DeclareSalaryDeferredCompletedEventHandler DeclareSalaryDeferredCompleted;

        public event GetStatusFromDeferredDeclarationCompletedEventHandler GetStatusFromDeferredDeclarationCompleted;

        public event PingCompletedEventHandler PingCompleted;

        public event CheckInteroperabilityCompletedEventHandler CheckInteroperabilityCompleted;

        public SalaryDeclarationService() {
            this.Url = "http://tst.itserve.ch/itserve/lohnstandard/piv/receiver/channel001/services/SalaryDeclaration";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
        public ResponseContextType DeclareSalary([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] JobType Job, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SubstitutionType Substitution, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SalaryDeclarationType SalaryDeclaration, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out PlausibilityStateType PlausibilityState, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out bool JobFinished) {
            object[] results = this.Invoke("DeclareSalary", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration});
            PlausibilityState = ((PlausibilityStateType)(results[1]));
            JobFinished = ((bool)(results[2]));
            return ((ResponseContextType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeclareSalary(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeclareSalary", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResponseContextType EndDeclareSalary(System.IAsyncResult asyncResult, out PlausibilityStateType PlausibilityState, out bool JobFinished) {
            object[] results = this.EndInvoke(asyncResult);
            PlausibilityState = ((PlausibilityStateType)(results[1]));
            JobFinished = ((bool)(results[2]));
            return ((ResponseContextType)(results[0]));
        }
        
        /// <remarks/>
        public void DeclareSalaryAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration) {
            this.DeclareSalaryAsync(RequestContext, Job, Substitution, SalaryDeclaration, null);
        }
        
        /// <remarks/>
        public void DeclareSalaryAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, object userState) {
            if ((this.DeclareSalaryOperationCompleted == null)) {
                this.DeclareSalaryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeclareSalaryOperationCompleted);
            }
            this.InvokeAsync("DeclareSalary", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration}, this.DeclareSalaryOperationCompleted, userState);
        }
        
        private void OnDeclareSalaryOperationCompleted(object arg) {
            if ((this.DeclareSalaryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeclareSalaryCompleted(this, new DeclareSalaryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
        public ResponseContextType DeclareSalaryDeferred([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] JobType Job, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SubstitutionType Substitution, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SalaryDeclarationType SalaryDeclaration, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out string JobKey) {
            object[] results = this.Invoke("DeclareSalaryDeferred", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration});
            JobKey = ((string)(results[1]));
            return ((ResponseContextType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeclareSalaryDeferred(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeclareSalaryDeferred", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration}, callback, asyncState);
        }

        public ResponseContextType EndDeclareSalaryDeferred(System.IAsyncResult asyncResult, out string JobKey) {
            object[] results = this.EndInvoke(asyncResult);
            JobKey = ((string)(results[1]));
            return ((ResponseContextType)(results[0]));
        }

        public void DeclareSalaryDeferredAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration) {
            this.DeclareSalaryDeferredAsync(RequestContext, Job, Substitution, SalaryDeclaration, null);
        }
        
        /// <remarks/>
        public void DeclareSalaryDeferredAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, object userState) {
            if ((this.DeclareSalaryDeferredOperationCompleted == null)) {
                this.DeclareSalaryDeferredOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeclareSalaryDeferredOperationCompleted);
            }
            this.InvokeAsync("DeclareSalaryDeferred", new object[] {
                        RequestContext,
                        Job,
                        Substitution,
                        SalaryDeclaration}, this.DeclareSalaryDeferredOperationCompleted, userState);
        }
        
        private void OnDeclareSalaryDeferredOperationCompleted(object arg) {
            if ((this.DeclareSalaryDeferredCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeclareSalaryDeferredCompleted(this, new DeclareSalaryDeferredCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
        public ResponseContextType GetStatusFromDeferredDeclaration([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] string JobKey, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out PlausibilityStateType PlausibilityState, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out bool JobFinished) {
            object[] results = this.Invoke("GetStatusFromDeferredDeclaration", new object[] {
                        RequestContext,
                        JobKey});
            PlausibilityState = ((PlausibilityStateType)(results[1]));
            JobFinished = ((bool)(results[2]));
            return ((ResponseContextType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetStatusFromDeferredDeclaration(RequestContextType RequestContext, string JobKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetStatusFromDeferredDeclaration", new object[] {
                        RequestContext,
                        JobKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResponseContextType EndGetStatusFromDeferredDeclaration(System.IAsyncResult asyncResult, out PlausibilityStateType PlausibilityState, out bool JobFinished) {
            object[] results = this.EndInvoke(asyncResult);
            PlausibilityState = ((PlausibilityStateType)(results[1]));
            JobFinished = ((bool)(results[2]));
            return ((ResponseContextType)(results[0]));
        }
        
        /// <remarks/>
        public void GetStatusFromDeferredDeclarationAsync(RequestContextType RequestContext, string JobKey) {
            this.GetStatusFromDeferredDeclarationAsync(RequestContext, JobKey, null);
        }
        
        /// <remarks/>
        public void GetStatusFromDeferredDeclarationAsync(RequestContextType RequestContext, string JobKey, object userState) {
            if ((this.GetStatusFromDeferredDeclarationOperationCompleted == null)) {
                this.GetStatusFromDeferredDeclarationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetStatusFromDeferredDeclarationOperationCompleted);
            }
            this.InvokeAsync("GetStatusFromDeferredDeclaration", new object[] {
                        RequestContext,
                        JobKey}, this.GetStatusFromDeferredDeclarationOperationCompleted, userState);
        }
        
        private void OnGetStatusFromDeferredDeclarationOperationCompleted(object arg) {
            if ((this.GetStatusFromDeferredDeclarationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetStatusFromDeferredDeclarationCompleted(this, new GetStatusFromDeferredDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Ping(ref string Echo) {
            object[] results = this.Invoke("Ping", new object[] {
                        Echo});
            Echo = ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginPing(string Echo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Ping", new object[] {
                        Echo}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndPing(System.IAsyncResult asyncResult, out string Echo) {
            object[] results = this.EndInvoke(asyncResult);
            Echo = ((string)(results[0]));
        }
        
        /// <remarks/>
        public void PingAsync(string Echo) {
            this.PingAsync(Echo, null);
        }
        
        /// <remarks/>
        public void PingAsync(string Echo, object userState) {
            if ((this.PingOperationCompleted == null)) {
                this.PingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
            }
            this.InvokeAsync("Ping", new object[] {
                        Echo}, this.PingOperationCompleted, userState);
        }
        
        private void OnPingOperationCompleted(object arg) {
            if ((this.PingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("UmlautStringIsCorrect")]
        public bool CheckInteroperability(ref string UmlautString, decimal FirstOperand, decimal SecondOperand, ref System.DateTime SystemDateTime, string MonitoringID, out bool FirstOperandIsCorrect, out decimal AdditionResult, out decimal SubtractionResult) {
            object[] results = this.Invoke("CheckInteroperability", new object[] {
                        UmlautString,
                        FirstOperand,
                        SecondOperand,
                        SystemDateTime,
                        MonitoringID});
            UmlautString = ((string)(results[1]));
            SystemDateTime = ((System.DateTime)(results[2]));
            FirstOperandIsCorrect = ((bool)(results[3]));
            AdditionResult = ((decimal)(results[4]));
            SubtractionResult = ((decimal)(results[5]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCheckInteroperability(string UmlautString, decimal FirstOperand, decimal SecondOperand, System.DateTime SystemDateTime, string MonitoringID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckInteroperability", new object[] {
                        UmlautString,
                        FirstOperand,
                        SecondOperand,
                        SystemDateTime,
                        MonitoringID}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndCheckInteroperability(System.IAsyncResult asyncResult, out string UmlautString, out System.DateTime SystemDateTime, out bool FirstOperandIsCorrect, out decimal AdditionResult, out decimal SubtractionResult) {
            object[] results = this.EndInvoke(asyncResult);
            UmlautString = ((string)(results[1]));
            SystemDateTime = ((System.DateTime)(results[2]));
            FirstOperandIsCorrect = ((bool)(results[3]));
            AdditionResult = ((decimal)(results[4]));
            SubtractionResult = ((decimal)(results[5]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void CheckInteroperabilityAsync(string UmlautString, decimal FirstOperand, decimal SecondOperand, System.DateTime SystemDateTime, string MonitoringID) {
            this.CheckInteroperabilityAsync(UmlautString, FirstOperand, SecondOperand, SystemDateTime, MonitoringID, null);
        }
        
        /// <remarks/>
        public void CheckInteroperabilityAsync(string UmlautString, decimal FirstOperand, decimal SecondOperand, System.DateTime SystemDateTime, string MonitoringID, object userState) {
            if ((this.CheckInteroperabilityOperationCompleted == null)) {
                this.CheckInteroperabilityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckInteroperabilityOperationCompleted);
            }
            this.InvokeAsync("CheckInteroperability", new object[] {
                        UmlautString,
                        FirstOperand,
                        SecondOperand,
                        SystemDateTime,
                        MonitoringID}, this.CheckInteroperabilityOperationCompleted, userState);
        }
        
        private void OnCheckInteroperabilityOperationCompleted(object arg) {
            if ((this.CheckInteroperabilityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckInteroperabilityCompleted(this, new CheckInteroperabilityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
    public class FaultStateType {
        
        private FaultCodeType codeField;
        
        private NotificationType[] errorField;

        private NotificationType[] warningField;

        private NotificationType[] infoField;

        /// <remarks/>
        public FaultCodeType Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Notification", IsNullable=false)]
        public NotificationType[] Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Notification", IsNullable=false)]
        public NotificationType[] Warning {
            get {
                return this.warningField;
            }
            set {
                this.warningField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Notification", IsNullable=false)]
        public NotificationType[] Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
    }
}
