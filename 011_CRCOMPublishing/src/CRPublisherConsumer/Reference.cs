/*
 * Client proxy for the publishing SOAP service, plus the XML-serialized types its replies map
 * onto. Each operation has a blocking method and a Begin/End pair. All three forms pass the
 * operation name and an argument array to the base protocol's Invoke, BeginInvoke or EndInvoke,
 * which build the call from the method's SOAP attributes and return the results as an object
 * array. Upload and download move the file bytes as DIME attachments in the request and response
 * SOAP contexts, outside these method signatures. CRPublisherSession sets Url, cookies and proxy
 * before any call.
 */
namespace CRPublisherConsumer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System;
    using Microsoft.Web.Services2;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CRPublisherBinding", Namespace="http://ws.crystalreports.com/publisher")]
    public class CRPublisherService : Microsoft.Web.Services2.WebServicesClientProtocol {
        /// <remarks/>
        public CRPublisherService() {
            // This is the built-in endpoint; CRPublisherSession creates the proxy with this
            // constructor and then overwrites Url with its own constructor argument, so the
            // session's address wins.
            this.Url = "https://na.crystalreports.com/services/CRPublisher";
        }

        /// <summary>
        /// Lets a caller choose the endpoint at construction instead of assigning Url afterwards.
        /// </summary>
        public CRPublisherService(string URL) {
            this.Url = URL;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.crystalreports.com/publisher/Login", RequestNamespace="http://ws.crystalreports.com/publisher", ResponseNamespace="http://ws.crystalreports.com/publisher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("LoginInfo")]
        public LoginInfo Login(string Username, string Password, string Locale) {
            // The name string must match this method's name, because the base class looks up that
            // method to read its SOAP attributes; the array order must follow the parameter list,
            // which sets the element order in the wrapped request.
            object[] results = this.Invoke("Login", new object[] {
                        Username,
                        Password,
                        Locale});
            // The single return value, the LoginInfo element, sits at index zero of the results
            // array.
            return ((LoginInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLogin(string Username, string Password, string Locale, System.AsyncCallback callback, object asyncState) {
            // Starts the same Login call without blocking; the returned IAsyncResult must be
            // handed to EndLogin to get the result or the error.
            return this.BeginInvoke("Login", new object[] {
                        Username,
                        Password,
                        Locale}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoginInfo EndLogin(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call is still running and rethrows any fault the call raised,
            // so errors surface here and not in BeginLogin.
            object[] results = this.EndInvoke(asyncResult);
            return ((LoginInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.crystalreports.com/publisher/Logout", RequestNamespace="http://ws.crystalreports.com/publisher", ResponseNamespace="http://ws.crystalreports.com/publisher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Logout() {
            // Logout has no arguments and no return value, so an empty array goes out and the
            // results are ignored; the cookie container set by CRPublisherSession travels with
            // this request as with every other.
            this.Invoke("Logout", new object[0]);
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState) {
            // This is the asynchronous Logout; EndLogout must still be called to observe a
            // failure.
            return this.BeginInvoke("Logout", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public void EndLogout(System.IAsyncResult asyncResult) {
            // There is no value to return; EndInvoke here only completes the call and rethrows its
            // fault.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.crystalreports.com/publisher/BrowseFolder", RequestNamespace="http://ws.crystalreports.com/publisher", ResponseNamespace="http://ws.crystalreports.com/publisher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Contents")]
        public CRObject BrowseFolder(string FolderPath, bool IncludeSubFolders) {
            // The flag is only passed through; the depth of the returned tree depends on the
            // reply, and CRObjectImpl wraps it one level at a time.
            object[] results = this.Invoke("BrowseFolder", new object[] {
                        FolderPath,
                        IncludeSubFolders});
            // The reply is one root CRObject whose Children array may nest further CRObject
            // entries.
            return ((CRObject)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginBrowseFolder(string FolderPath, bool IncludeSubFolders, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("BrowseFolder", new object[] {
                        FolderPath,
                        IncludeSubFolders}, callback, asyncState);
        }
        
        /// <remarks/>
        public CRObject EndBrowseFolder(System.IAsyncResult asyncResult) {
            // Any SOAP fault or transport error from BrowseFolder is thrown here.
            object[] results = this.EndInvoke(asyncResult);
            return ((CRObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.crystalreports.com/publisher/UploadFileDime", RequestNamespace="http://ws.crystalreports.com/publisher", ResponseNamespace="http://ws.crystalreports.com/publisher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Object")]
        public CRObject UploadFileDime(string FileName, string ObjectName, string ParentFolderPath, bool KeepHistory) {
            // Only names and the history flag go in the message body; the file bytes must already
            // be attached to RequestSoapContext, which CRPublisherSession.UploadFile does just
            // before this call, passing ObjectName plus ".rpt" as FileName and false for
            // KeepHistory.
            object[] results = this.Invoke("UploadFileDime", new object[] {
                        FileName,
                        ObjectName,
                        ParentFolderPath,
                        KeepHistory});
            // The stored object's description comes back as a CRObject, which the session returns
            // to its caller.
            return ((CRObject)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUploadFileDime(string FileName, string ObjectName, string ParentFolderPath, bool KeepHistory, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadFileDime", new object[] {
                        FileName,
                        ObjectName,
                        ParentFolderPath,
                        KeepHistory}, callback, asyncState);
        }
        
        /// <remarks/>
        public CRObject EndUploadFileDime(System.IAsyncResult asyncResult) {
            // The uploaded object's CRObject, or the fault from the upload, arrives here.
            object[] results = this.EndInvoke(asyncResult);
            return ((CRObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.crystalreports.com/publisher/DownloadFileDime", RequestNamespace="http://ws.crystalreports.com/publisher", ResponseNamespace="http://ws.crystalreports.com/publisher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("CRFileInfo")]
        public CRFileInfo DownloadFileDime(string ObjectID) {
            // Only the object ID is sent; the reply body is a CRFileInfo holding name and size,
            // while the content arrives as the first DIME attachment in ResponseSoapContext, which
            // CRPublisherSession.DownloadFile streams to disk.
            object[] results = this.Invoke("DownloadFileDime", new object[] {
                        ObjectID});
            // A null CRFileInfo makes DownloadFile skip writing any file.
            return ((CRFileInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDownloadFileDime(string ObjectID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DownloadFileDime", new object[] {
                        ObjectID}, callback, asyncState);
        }
        
        /// <remarks/>
        public CRFileInfo EndDownloadFileDime(System.IAsyncResult asyncResult) {
            // Completes the download call and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            return ((CRFileInfo)(results[0]));
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.crystalreports.com/publisher")]
    public class LoginInfo {
        
        /// <remarks/>
        public string ShareFolderPath;
        
        /// <remarks/>
        public string FirstName;
        
        /// <remarks/>
        public string LastName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AccessibleShareFolderPaths")]
        public string[] AccessibleShareFolderPaths;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServiceVersion;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.crystalreports.com/publisher")]
    public class CRFileInfo {
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public long Size;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.crystalreports.com/publisher")]
    public class CRObject {
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public string Kind;
        
        /// <remarks/>
        public string ObjectID;
        
        /// <remarks/>
        public string ParentID;
        
        /// <remarks/>
        public string Owner;
        
        /// <remarks/>
        public string Description;
        
        /// <remarks/>
        public long Size;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Children")]
        public CRObject[] Children;
        
        /// <remarks/>
        public System.DateTime CreateTime;
        
        /// <remarks/>
        public System.DateTime LastUpdateTime;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
    }
}
