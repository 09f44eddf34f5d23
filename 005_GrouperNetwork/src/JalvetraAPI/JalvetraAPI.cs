/*
 * Wraps a remote SOAP web service as a typed client. Each public method packs its arguments into
 * an object array, passes it to the base class's Invoke or BeginInvoke under an operation name,
 * and casts the returned object array back to the declared types. The SOAP action, namespaces and
 * wrapped literal encoding come from the attribute on each method, and the endpoint comes from the
 * Url set in the constructor. Asynchronous calls pair a Begin method with its End method, which
 * must receive the IAsyncResult that the Begin call returned. The three plain classes below are
 * the XML shapes of records sent to or received from the service.
 */
namespace Grouper.Network.JalvetraAPI {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <summary>
    /// The binding attribute places every operation in one service namespace. All calls go through
    /// the inherited SOAP plumbing, which reports SOAP faults and transport errors as exceptions,
    /// not as return codes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="JalvetraAPIBinding", Namespace="http://api.jalvetra.com/api/")]
    public class GrouperAPI : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Sets the default endpoint. Callers can assign a different Url after construction and
        /// before the first call.
        /// </summary>
        public GrouperAPI() {
            this.Url = "http://api.jalvetra.com/grouper-api/jalvetra_server.php";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIAuthenticateUser", RequestNamespace="http://api.jalvetra.com/api/", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uid")]
        public int APIAuthenticateUser(string email, string password) {
            // Invoke returns the response values in order, with the return value first. Index 0
            // here is the element named uid, unboxed to int, so a value of another type throws
            // InvalidCastException.
            object[] results = this.Invoke("APIAuthenticateUser", new object[] {
                        email,
                        password});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIAuthenticateUser", RequestNamespace="http://api.jalvetra.com/api/", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uid")]
        public int APIAuthenticateUserMD5(string email, string password) {
            // The operation name passed to Invoke decides which server operation is requested. The
            // password is sent exactly as given, with no hashing done here.
            object[] results = this.Invoke("APIAuthenticateUserMD5", new object[] {
                        email,
                        password});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking. The callback, if one is given, runs when the
        /// response arrives and should pass its IAsyncResult to EndAPIAuthenticateUser.
        /// </summary>
        public System.IAsyncResult BeginAPIAuthenticateUser(string email, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("APIAuthenticateUser", new object[] {
                        email,
                        password}, callback, asyncState);
        }
        
        public int EndAPIAuthenticateUser(System.IAsyncResult asyncResult) {
            // EndInvoke waits until the call finishes and rethrows any fault from the request, so
            // the cast below only runs on a completed response.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIUserIdIsValid", RequestNamespace="http://api.jalvetra.com/api/", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("status")]
        public string APIUserIdIsValid(int uid) {
            // The status comes back as a raw string and is not parsed here, so the caller must
            // interpret its values.
            object[] results = this.Invoke("APIUserIdIsValid", new object[] {
                        uid});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginAPIUserIdIsValid(int uid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("APIUserIdIsValid", new object[] {
                        uid}, callback, asyncState);
        }
        
        public string EndAPIUserIdIsValid(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIGetUsersFriends", RequestNamespace="http://api.jalvetra.com/api/", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void APIGetAllUsersFriends(int uid, string password, out JalvetraMiniUser[] friends) {
            // In a void method, out parameters fill the results array from index 0, so the friend
            // array is results[0].
            object[] results = this.Invoke("APIGetAllUsersFriends", new object[] {
                        uid,
                        password});
            friends = ((JalvetraMiniUser[])(results[0]));
        }
        
        public System.IAsyncResult BeginAPIGetAllUsersFriends(int uid, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("APIGetAllUsersFriends", new object[] {
                        uid,
                        password}, callback, asyncState);
        }
        
        public JalvetraMiniUser[] EndAPIGetAllUsersFriends(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JalvetraMiniUser[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIGetUsersFriends", RequestNamespace="http://api.jalvetra.com/api/", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void APIGetUserProfile(int uid, string password, out int owner_uid, out string firstname) {
            // Out values arrive in declaration order. For a response carrying owner_uid 42 and
            // firstname "Ann", results is {42, "Ann"}, and the two lines below assign them in that
            // order.
            object[] results = this.Invoke("APIGetUserProfile", new object[] {
                        uid,
                        password});
            owner_uid = ((int)(results[0]));
            firstname = ((string)(results[1]));
        }
        
        /// <summary>
        /// Unlike the other operations, this one names the request and response wrapper elements
        /// explicitly instead of taking them from the method name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://api.jalvetra.com/api/APIGrouperInvites", RequestElementName="APIGrouperInvites", RequestNamespace="http://api.jalvetra.com/api/", ResponseElementName="APIGrouperInvitesResponse", ResponseNamespace="http://api.jalvetra.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("InviteResult")]
        public bool APIGrouperInvites(int uid, string password, string groupName, string messageBody, string messageTitle, InviteStruct[] invites) {
            // The six arguments must stay in this order, matching the parameter list, because the
            // array slots are paired with the method's parameters by position.
            object[] results = this.Invoke("APIGrouperInvites", new object[] {
                        uid,
                        password,
                        groupName,
                        messageBody,
                        messageTitle,
                        invites});
            return ((bool)(results[0]));
        }
    }
    
    /// <summary>
    /// Serialized under the XML type name item in the service namespace, so each element of a
    /// returned friend array becomes one instance. Its public fields map to child elements with the
    /// same names.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.jalvetra.com/api/", TypeName="item")]
    public class JalvetraMiniUser {
        public int uid;
        public string firstname;
        public string primaryphoto;
    }
    
    /// <summary>
    /// One entry per invited user, sent as an element of the invite request's array. Field names
    /// become XML element names, so renaming a field changes the wire format.
    /// </summary>
    public class InviteStruct {
        public int uid;
        public string inviteURL;
        public string verificationCode;
    }
    
    /// <summary>
    /// A plain record of profile fields. Every field except owner_uid is a string, so values such
    /// as age or membersince stay unparsed.
    /// </summary>
    public class JalvetraUserProfile {
        public int owner_uid;
        public string firstname;
        public string primaryphoto;
        public string gender;
        public string orientation;
        public string age;
        public string location;
        public string hometown;
        public string membersince;
        public string lastlogin;
        public string interests;
        public string favoritemusic;
        public string favoritebooks;
        public string favoritetv;
        public string favoritemovies;
        public string affiliation;
        public string company;
        public string school;
        public string college_start;
        public string college_end;
        public string college_grad;
        public string college_degree;
        public string college_major;
        public string college_name;
        public string aboutme;
        public string wanttomeet;
    }
}
