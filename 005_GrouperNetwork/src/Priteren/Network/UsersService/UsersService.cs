/*
 * Gives client code typed, blocking and asynchronous access to a remote SOAP web service whose
 * operations take user and host ids, password hashes, host keys and typed records, and reply with
 * result codes plus extra values. One class derives from SoapHttpClientProtocol, and its
 * constructor sets a default endpoint. Every operation then appears as three methods: a blocking
 * one that calls Invoke, a Begin method that calls BeginInvoke, and an End method that calls
 * EndInvoke. Inputs are packed into an object array in parameter order. Replies come back as an
 * object array: slot 0 holds the return value and the out values follow in declaration order. A
 * Begin call must be completed by its own End method on the same IAsyncResult, and that End method
 * unpacks the slots exactly as the blocking method does.
 */
namespace Grouper.Network.UsersService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, so stepping from caller code
    /// lands on the caller's next line and not inside the SOAP plumbing. DesignerCategory("code")
    /// makes visual designers open the class as plain code. The binding attribute names the SOAP
    /// binding and XML namespace that each method below uses by default, so every operation is sent
    /// against that one binding.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UsersServiceSoap", Namespace="http://priteren.com/")]
    public class UsersService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Every new instance starts pointed at a fixed HTTPS endpoint on the local machine. Invoke
        /// and BeginInvoke read Url each time they build a request, so a caller that needs another
        /// server must assign Url after construction and before the first call on that instance.
        /// </summary>
        public UsersService() {
            this.Url = "https://127.0.0.1/PriterenWebService/UsersService.asmx";
        }
        /// <summary>
        /// Blocking call that sends the host id and key, waits for the reply, and returns the
        /// boolean result while the host array comes back through rgHosts. The attribute sets the
        /// SOAPAction value, the request and response namespaces and document/literal wrapped
        /// style, so the two arguments travel as child elements of one wrapper element named after
        /// the operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetRoutableHosts", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool GetRoutableHosts(HostID idHost, string strKey, out RoutableHost[] rgHosts) {
            // Invoke finds the operation by this exact name and pairs the array items with the
            // method's in-parameters by position. The name string and the argument order must
            // therefore stay in step with the signature. A SOAP fault or transport failure is
            // thrown from here, before any out value is assigned.
            object[] results = this.Invoke("GetRoutableHosts", new object[] {
                        idHost,
                        strKey});
            // Slot 1 holds the first out value and slot 0 the return value. For this call the
            // reply array is [bool, RoutableHost[]], so rgHosts reads index 1 and the method
            // returns index 0. A slot holding the wrong type fails at the cast with an
            // InvalidCastException.
            rgHosts = ((RoutableHost[])(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the same exchange without blocking and returns at once. The callback runs once
        /// the reply has arrived, and asyncState comes back unchanged through the returned
        /// IAsyncResult. The result must later be passed to EndGetRoutableHosts to get the values
        /// or see any failure.
        /// </summary>
        public System.IAsyncResult BeginGetRoutableHosts(HostID idHost, string strKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRoutableHosts", new object[] {
                        idHost,
                        strKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes a call begun by BeginGetRoutableHosts. EndInvoke waits if the reply has not
        /// yet arrived, rethrows any failure from the exchange, and yields the same array layout as
        /// the blocking call. The slots are then read exactly as in GetRoutableHosts.
        /// </summary>
        public bool EndGetRoutableHosts(System.IAsyncResult asyncResult, out RoutableHost[] rgHosts) {
            // Passing an IAsyncResult that came from a different Begin method would return that
            // operation's reply, and the casts below assume this operation's layout.
            object[] results = this.EndInvoke(asyncResult);
            rgHosts = ((RoutableHost[])(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends one string and returns the string found in slot 0 of the reply. There are no out
        /// values, so only index 0 is read. Because the call goes through the same binding,
        /// endpoint and serializer as every other operation, it exercises the whole request path
        /// with the smallest payload.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/Echo", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Echo(string str) {
            object[] results = this.Invoke("Echo", new object[] {
                        str});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of Echo. The single string is packed exactly as in the blocking call,
        /// and the callback and state are passed straight through to BeginInvoke.
        /// </summary>
        public System.IAsyncResult BeginEcho(string str, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Echo", new object[] {
                        str}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the Echo reply if needed, rethrows any failure, and returns slot 0 cast to
        /// string.
        /// </summary>
        public string EndEcho(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Sends one FeedbackInfo object, which the XML serializer writes as a single nested
        /// element inside the wrapper. NewFeedback below sends six separate values instead. The
        /// reply is a bool in slot 0, with no out values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/NewFeedback2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool NewFeedback2(FeedbackInfo info) {
            object[] results = this.Invoke("NewFeedback2", new object[] {
                        info});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of NewFeedback2. The FeedbackInfo reference is placed in the array as
        /// given; this proxy does not inspect or validate it.
        /// </summary>
        public System.IAsyncResult BeginNewFeedback2(FeedbackInfo info, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("NewFeedback2", new object[] {
                        info}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes NewFeedback2 and unboxes slot 0 to bool. Unboxing needs a boxed bool in that
        /// slot, and the reply is deserialized to that type from the method's declared return.
        /// </summary>
        public bool EndNewFeedback2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends six inputs in this order: user id, e-mail, name, subject, feedback text and mail
        /// bin. Four of them are strings, so swapping two of those entries in the array below would
        /// still compile and run, but would silently place the values in the wrong wire elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/NewFeedback", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool NewFeedback(UserID idUser, string strEmail, string strName, string strSubject, string strFeedback, TargetMailBin mailbin) {
            object[] results = this.Invoke("NewFeedback", new object[] {
                        idUser,
                        strEmail,
                        strName,
                        strSubject,
                        strFeedback,
                        mailbin});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous form of NewFeedback. The argument array must keep the same six-item order
        /// as the blocking call, because both are matched against the one set of operation metadata
        /// taken from the name "NewFeedback".
        /// </summary>
        public System.IAsyncResult BeginNewFeedback(UserID idUser, string strEmail, string strName, string strSubject, string strFeedback, TargetMailBin mailbin, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("NewFeedback", new object[] {
                        idUser,
                        strEmail,
                        strName,
                        strSubject,
                        strFeedback,
                        mailbin}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes NewFeedback and returns the bool from slot 0. The reply for this operation
        /// carries no other slots.
        /// </summary>
        public bool EndNewFeedback(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Checks an address against the service. The address and the fAdditionalEmail flag are
        /// sent as two elements, a VerifyEmailResCode comes back in slot 0, and fAccountExists
        /// comes back in slot 1.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/VerifyEmailAddress", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VerifyEmailResCode VerifyEmailAddress(string strEmail, bool fAdditionalEmail, out bool fAccountExists) {
            object[] results = this.Invoke("VerifyEmailAddress", new object[] {
                        strEmail,
                        fAdditionalEmail});
            // The out flag is read before the return value is cast. Both come from the same array,
            // so the order here has no effect on the result.
            fAccountExists = ((bool)(results[1]));
            return ((VerifyEmailResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of VerifyEmailAddress. The out flag is not part of the request; it is
        /// delivered only by EndVerifyEmailAddress.
        /// </summary>
        public System.IAsyncResult BeginVerifyEmailAddress(string strEmail, bool fAdditionalEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyEmailAddress", new object[] {
                        strEmail,
                        fAdditionalEmail}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes VerifyEmailAddress with the same two-slot layout, [VerifyEmailResCode, bool].
        /// Any fault from the exchange is thrown by EndInvoke, so a caller will not see
        /// fAccountExists after a failure.
        /// </summary>
        public VerifyEmailResCode EndVerifyEmailAddress(System.IAsyncResult asyncResult, out bool fAccountExists) {
            object[] results = this.EndInvoke(asyncResult);
            fAccountExists = ((bool)(results[1]));
            return ((VerifyEmailResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends the caller's user id and password hash, then a whole GroupInfo record as one
        /// nested element. It returns only a GroupOpResCode from slot 0, so any change the service
        /// makes to the group is not echoed back here.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UpdateGroupProfile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode UpdateGroupProfile(UserID idUser, string strPwordHash, GroupInfo gi) {
            object[] results = this.Invoke("UpdateGroupProfile", new object[] {
                        idUser,
                        strPwordHash,
                        gi});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UpdateGroupProfile with the same three-item argument order.
        /// </summary>
        public System.IAsyncResult BeginUpdateGroupProfile(UserID idUser, string strPwordHash, GroupInfo gi, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateGroupProfile", new object[] {
                        idUser,
                        strPwordHash,
                        gi}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UpdateGroupProfile and returns slot 0 as GroupOpResCode. An enum is unboxed
        /// from the deserialized enum value, so the cast matches the declared return type exactly.
        /// </summary>
        public GroupOpResCode EndUpdateGroupProfile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes the same inputs as SendGroupEmail with one extra integer, emailFlags, appended
        /// last. The recipients are passed as a plain int array, not as UserID values, so they
        /// travel as integers. The flags integer is sent unchanged; its bit meanings are not
        /// interpreted by this proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/SendGroupEmail2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode SendGroupEmail2(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers, int emailFlags) {
            // Seven items in signature order. emailFlags must stay last so that it lines up with
            // the seventh parameter of the reflected operation.
            object[] results = this.Invoke("SendGroupEmail2", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        idGroup,
                        arIdUsers,
                        emailFlags});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of SendGroupEmail2, carrying the same seven inputs plus the standard
        /// callback and state.
        /// </summary>
        public System.IAsyncResult BeginSendGroupEmail2(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers, int emailFlags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendGroupEmail2", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        idGroup,
                        arIdUsers,
                        emailFlags}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SendGroupEmail2. The reply has no out values, so only the GroupOpResCode in
        /// slot 0 is read.
        /// </summary>
        public GroupOpResCode EndSendGroupEmail2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends the sender's id and hash, a subject and message, and the recipient addresses as a
        /// string array. The array is passed through as given; this proxy checks neither its length
        /// nor its contents. The result is a GroupOpResCode in slot 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/TellFriends", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode TellFriends(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails) {
            object[] results = this.Invoke("TellFriends", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        rgEmails});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of TellFriends. The recipient array is held by reference in the
        /// argument array until the request is serialized, so changing it before the call completes
        /// may change what is sent.
        /// </summary>
        public System.IAsyncResult BeginTellFriends(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TellFriends", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        rgEmails}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes TellFriends and returns slot 0 as GroupOpResCode.
        /// </summary>
        public GroupOpResCode EndTellFriends(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Older form of SendGroupEmail2 without emailFlags. Inputs are the user id, hash, subject,
        /// message, target group and integer recipient ids; output is a GroupOpResCode.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/SendGroupEmail", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode SendGroupEmail(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers) {
            object[] results = this.Invoke("SendGroupEmail", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        idGroup,
                        arIdUsers});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of SendGroupEmail with the six-item order used by the blocking call.
        /// </summary>
        public System.IAsyncResult BeginSendGroupEmail(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendGroupEmail", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        idGroup,
                        arIdUsers}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SendGroupEmail and returns the result code from slot 0.
        /// </summary>
        public GroupOpResCode EndSendGroupEmail(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials plus a UserAccount record and returns a general OpResCode, not one of
        /// the group or account-specific enums used elsewhere in this class.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UpdateUserAccount", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode UpdateUserAccount(UserID idUser, string strPwordHash, UserAccount ua) {
            object[] results = this.Invoke("UpdateUserAccount", new object[] {
                        idUser,
                        strPwordHash,
                        ua});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UpdateUserAccount with the same three inputs.
        /// </summary>
        public System.IAsyncResult BeginUpdateUserAccount(UserID idUser, string strPwordHash, UserAccount ua, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateUserAccount", new object[] {
                        idUser,
                        strPwordHash,
                        ua}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UpdateUserAccount and returns slot 0 as OpResCode.
        /// </summary>
        public OpResCode EndUpdateUserAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a UserInfoNew record followed by a separate strEmail string. UpdateUserProfile
        /// below instead takes a UserInfo and no address. Both return only an OpResCode.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UpdateUserProfileNE", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode UpdateUserProfileNE(UserID idUser, string strPwordHash, UserInfoNew uin, string strEmail) {
            // The e-mail string goes last, after the profile record, matching the fourth parameter
            // of the signature.
            object[] results = this.Invoke("UpdateUserProfileNE", new object[] {
                        idUser,
                        strPwordHash,
                        uin,
                        strEmail});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UpdateUserProfileNE. The argument order must match the blocking
        /// method because both resolve the same operation by name.
        /// </summary>
        public System.IAsyncResult BeginUpdateUserProfileNE(UserID idUser, string strPwordHash, UserInfoNew uin, string strEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateUserProfileNE", new object[] {
                        idUser,
                        strPwordHash,
                        uin,
                        strEmail}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UpdateUserProfileNE and returns slot 0 as OpResCode.
        /// </summary>
        public OpResCode EndUpdateUserProfileNE(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and a UserInfo record and returns an OpResCode. It differs from the NE
        /// variant only in the record type and the missing address element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UpdateUserProfile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode UpdateUserProfile(UserID idUser, string strPwordHash, UserInfo ui) {
            object[] results = this.Invoke("UpdateUserProfile", new object[] {
                        idUser,
                        strPwordHash,
                        ui});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UpdateUserProfile.
        /// </summary>
        public System.IAsyncResult BeginUpdateUserProfile(UserID idUser, string strPwordHash, UserInfo ui, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateUserProfile", new object[] {
                        idUser,
                        strPwordHash,
                        ui}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UpdateUserProfile and returns slot 0 as OpResCode.
        /// </summary>
        public OpResCode EndUpdateUserProfile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends an array of Guid tokens and needs no user credentials. The reply carries a
        /// GetEmailResCode in slot 0 and an EmailsInfo record in slot 1. Each Guid is written as
        /// its standard string form inside the XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetEmailsInfo", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetEmailResCode GetEmailsInfo(System.Guid[] rgTokens, out EmailsInfo emailsInfo) {
            object[] results = this.Invoke("GetEmailsInfo", new object[] {
                        rgTokens});
            emailsInfo = ((EmailsInfo)(results[1]));
            return ((GetEmailResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetEmailsInfo. The token array is the only request item.
        /// </summary>
        public System.IAsyncResult BeginGetEmailsInfo(System.Guid[] rgTokens, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetEmailsInfo", new object[] {
                        rgTokens}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetEmailsInfo with the layout [GetEmailResCode, EmailsInfo]. emailsInfo is
        /// assigned from slot 1 whatever the result code says.
        /// </summary>
        public GetEmailResCode EndGetEmailsInfo(System.IAsyncResult asyncResult, out EmailsInfo emailsInfo) {
            object[] results = this.EndInvoke(asyncResult);
            emailsInfo = ((EmailsInfo)(results[1]));
            return ((GetEmailResCode)(results[0]));
        }
        
        /// <summary>
        /// Removes the listed addresses from a user's account. The reply is a
        /// RemoveEmailAddressResCode in slot 0 and a count in slot 1. For example, a reply array of
        /// [code, 2] sets nRemoved to 2 whatever length arEmails had.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/RemoveEmails", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RemoveEmailAddressResCode RemoveEmails(UserID idUser, string strPwordHash, string[] arEmails, out int nRemoved) {
            object[] results = this.Invoke("RemoveEmails", new object[] {
                        idUser,
                        strPwordHash,
                        arEmails});
            // The count is unboxed as int. A reply whose slot 1 held any other numeric type would
            // throw here, since unboxing requires the exact type.
            nRemoved = ((int)(results[1]));
            return ((RemoveEmailAddressResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of RemoveEmails with credentials and the address array.
        /// </summary>
        public System.IAsyncResult BeginRemoveEmails(UserID idUser, string strPwordHash, string[] arEmails, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveEmails", new object[] {
                        idUser,
                        strPwordHash,
                        arEmails}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes RemoveEmails and reads the same two slots as the blocking call.
        /// </summary>
        public RemoveEmailAddressResCode EndRemoveEmails(System.IAsyncResult asyncResult, out int nRemoved) {
            object[] results = this.EndInvoke(asyncResult);
            nRemoved = ((int)(results[1]));
            return ((RemoveEmailAddressResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends four strings in a fixed order: user id, current password hash, new plain password,
        /// new password hash. Because three of these are strings, swapping entries in the array
        /// would compile but send the values under the wrong element names.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ChangePassword", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode ChangePassword(UserID idUser, string strPwordHash, string strNewPassword, string strNewPwordHash) {
            object[] results = this.Invoke("ChangePassword", new object[] {
                        idUser,
                        strPwordHash,
                        strNewPassword,
                        strNewPwordHash});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ChangePassword with the same four-item order.
        /// </summary>
        public System.IAsyncResult BeginChangePassword(UserID idUser, string strPwordHash, string strNewPassword, string strNewPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangePassword", new object[] {
                        idUser,
                        strPwordHash,
                        strNewPassword,
                        strNewPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ChangePassword and returns slot 0 as OpResCode.
        /// </summary>
        public OpResCode EndChangePassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials, a Guid token and a fDefault flag. The reply is an
        /// AddEmailAddressResCode in slot 0 and the resulting address string in slot 1, so the
        /// caller learns the address from the reply rather than supplying it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/AddEmailAddress", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AddEmailAddressResCode AddEmailAddress(UserID idUser, string strPwordHash, System.Guid idToken, bool fDefault, out string strEmail) {
            object[] results = this.Invoke("AddEmailAddress", new object[] {
                        idUser,
                        strPwordHash,
                        idToken,
                        fDefault});
            strEmail = ((string)(results[1]));
            return ((AddEmailAddressResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of AddEmailAddress. The address out value is available only from the
        /// End method.
        /// </summary>
        public System.IAsyncResult BeginAddEmailAddress(UserID idUser, string strPwordHash, System.Guid idToken, bool fDefault, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddEmailAddress", new object[] {
                        idUser,
                        strPwordHash,
                        idToken,
                        fDefault}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes AddEmailAddress. strEmail is cast from slot 1; a null there stays null,
        /// because casting null to string does not throw.
        /// </summary>
        public AddEmailAddressResCode EndAddEmailAddress(System.IAsyncResult asyncResult, out string strEmail) {
            object[] results = this.EndInvoke(asyncResult);
            strEmail = ((string)(results[1]));
            return ((AddEmailAddressResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends one HostCreationInfo record and gets back three slots. For a reply of [code, id,
        /// key], idHost takes slot 1 and strKey slot 2. That id and key pair is the one the
        /// host-based calls below, such as ConnectHost and GetGroupLayout, take as their first two
        /// inputs.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateHost2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateHostResCode CreateHost2(HostCreationInfo hci, out HostID idHost, out string strKey) {
            object[] results = this.Invoke("CreateHost2", new object[] {
                        hci});
            idHost = ((HostID)(results[1]));
            strKey = ((string)(results[2]));
            return ((CreateHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateHost2, sending only the creation record.
        /// </summary>
        public System.IAsyncResult BeginCreateHost2(HostCreationInfo hci, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateHost2", new object[] {
                        hci}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateHost2 with the three-slot layout [CreateHostResCode, HostID, string].
        /// </summary>
        public CreateHostResCode EndCreateHost2(System.IAsyncResult asyncResult, out HostID idHost, out string strKey) {
            object[] results = this.EndInvoke(asyncResult);
            idHost = ((HostID)(results[1]));
            strKey = ((string)(results[2]));
            return ((CreateHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Same outputs as CreateHost2 but with no inputs at all.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateHost", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateHostResCode CreateHost(out HostID idHost, out string strKey) {
            // A zero-length argument array is passed because the operation has no in-parameters;
            // the request wrapper element is then sent with no children.
            object[] results = this.Invoke("CreateHost", new object[0]);
            idHost = ((HostID)(results[1]));
            strKey = ((string)(results[2]));
            return ((CreateHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateHost. Like the blocking call, it passes an empty argument
        /// array.
        /// </summary>
        public System.IAsyncResult BeginCreateHost(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateHost", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateHost and reads the host id and key from slots 1 and 2.
        /// </summary>
        public CreateHostResCode EndCreateHost(System.IAsyncResult asyncResult, out HostID idHost, out string strKey) {
            object[] results = this.EndInvoke(asyncResult);
            idHost = ((HostID)(results[1]));
            strKey = ((string)(results[2]));
            return ((CreateHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Authenticates by e-mail and password hash rather than by user id, and also sends a host
        /// id and key. The reply is an AccountOpResCode in slot 0 and, in slot 1, a separate host
        /// id returned as idHostOld.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/TransferHost", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountOpResCode TransferHost(string strEmail, string strPwordHash, HostID idHost, string strKey, out HostID idHostOld) {
            object[] results = this.Invoke("TransferHost", new object[] {
                        strEmail,
                        strPwordHash,
                        idHost,
                        strKey});
            idHostOld = ((HostID)(results[1]));
            return ((AccountOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of TransferHost with the four inputs in signature order.
        /// </summary>
        public System.IAsyncResult BeginTransferHost(string strEmail, string strPwordHash, HostID idHost, string strKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferHost", new object[] {
                        strEmail,
                        strPwordHash,
                        idHost,
                        strKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes TransferHost and reads idHostOld from slot 1.
        /// </summary>
        public AccountOpResCode EndTransferHost(System.IAsyncResult asyncResult, out HostID idHostOld) {
            object[] results = this.EndInvoke(asyncResult);
            idHostOld = ((HostID)(results[1]));
            return ((AccountOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes the same four inputs as TransferHost in the same order, but the reply carries only
        /// an AccountOpResCode, with no host id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ValidateWebRegisteredUser", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountOpResCode ValidateWebRegisteredUser(string strEmail, string strPwordHash, HostID idHost, string strKey) {
            object[] results = this.Invoke("ValidateWebRegisteredUser", new object[] {
                        strEmail,
                        strPwordHash,
                        idHost,
                        strKey});
            return ((AccountOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ValidateWebRegisteredUser.
        /// </summary>
        public System.IAsyncResult BeginValidateWebRegisteredUser(string strEmail, string strPwordHash, HostID idHost, string strKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateWebRegisteredUser", new object[] {
                        strEmail,
                        strPwordHash,
                        idHost,
                        strKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ValidateWebRegisteredUser and returns slot 0.
        /// </summary>
        public AccountOpResCode EndValidateWebRegisteredUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AccountOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a host id and key plus an int array of ports and returns a StartHostResCode.
        /// ConnectHost2 adds a version number and ConnectHost3 replaces the arguments with one
        /// record.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ConnectHost", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode ConnectHost(HostID idHost, string strKey, int[] rgPorts) {
            object[] results = this.Invoke("ConnectHost", new object[] {
                        idHost,
                        strKey,
                        rgPorts});
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ConnectHost. The port array is passed by reference, as in the
        /// blocking call.
        /// </summary>
        public System.IAsyncResult BeginConnectHost(HostID idHost, string strKey, int[] rgPorts, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConnectHost", new object[] {
                        idHost,
                        strKey,
                        rgPorts}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ConnectHost and returns the StartHostResCode from slot 0.
        /// </summary>
        public StartHostResCode EndConnectHost(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Identical to ConnectHost except that an nVersion integer is appended as the fourth
        /// element. The proxy sends the value unchanged and gives it no meaning of its own.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ConnectHost2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode ConnectHost2(HostID idHost, string strKey, int[] rgPorts, int nVersion) {
            object[] results = this.Invoke("ConnectHost2", new object[] {
                        idHost,
                        strKey,
                        rgPorts,
                        nVersion});
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ConnectHost2 with nVersion kept in last position.
        /// </summary>
        public System.IAsyncResult BeginConnectHost2(HostID idHost, string strKey, int[] rgPorts, int nVersion, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConnectHost2", new object[] {
                        idHost,
                        strKey,
                        rgPorts,
                        nVersion}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ConnectHost2 and returns slot 0.
        /// </summary>
        public StartHostResCode EndConnectHost2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a single ConnectHostParams record and receives, next to the StartHostResCode, a
        /// ConnectHostResult record in slot 1. Unlike the other two ConnectHost forms, this one
        /// returns data beyond a code.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ConnectHost3", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode ConnectHost3(ConnectHostParams parms, out ConnectHostResult result) {
            object[] results = this.Invoke("ConnectHost3", new object[] {
                        parms});
            result = ((ConnectHostResult)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ConnectHost3.
        /// </summary>
        public System.IAsyncResult BeginConnectHost3(ConnectHostParams parms, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConnectHost3", new object[] {
                        parms}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ConnectHost3 with the layout [StartHostResCode, ConnectHostResult].
        /// </summary>
        public StartHostResCode EndConnectHost3(System.IAsyncResult asyncResult, out ConnectHostResult result) {
            object[] results = this.EndInvoke(asyncResult);
            result = ((ConnectHostResult)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends only a user id, with no password hash, and receives an OpResCode and a
        /// GrouperMessageInfo record in slot 1.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetPriterenMessage", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode GetPriterenMessage(UserID idUser, out GrouperMessageInfo info) {
            object[] results = this.Invoke("GetPriterenMessage", new object[] {
                        idUser});
            info = ((GrouperMessageInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetPriterenMessage.
        /// </summary>
        public System.IAsyncResult BeginGetPriterenMessage(UserID idUser, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPriterenMessage", new object[] {
                        idUser}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetPriterenMessage and reads the message record from slot 1.
        /// </summary>
        public OpResCode EndGetPriterenMessage(System.IAsyncResult asyncResult, out GrouperMessageInfo info) {
            object[] results = this.EndInvoke(asyncResult);
            info = ((GrouperMessageInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends ten inputs: host id and key, first, last and nick names, plain password and
        /// password hash, the fEmailList flag, one Guid token and a Guid array. The reply is
        /// [CreateAccountResCode, UserInfo, int], so ui comes from slot 1 and nInvites from slot 2.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateAccount", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateAccountResCode CreateAccount(HostID idHost, string strKey, string strFirstName, string strLastName, string strNickname, string strPassword, string strPwordHash, bool fEmailList, System.Guid idToken, System.Guid[] arTokens, out UserInfo ui, out int nInvites) {
            // Six of these ten items are strings, so their positions must mirror the signature
            // exactly; the serializer cannot detect two strings that have been swapped.
            object[] results = this.Invoke("CreateAccount", new object[] {
                        idHost,
                        strKey,
                        strFirstName,
                        strLastName,
                        strNickname,
                        strPassword,
                        strPwordHash,
                        fEmailList,
                        idToken,
                        arTokens});
            ui = ((UserInfo)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateAccount, carrying the same ten inputs in the same order
        /// before the callback and state.
        /// </summary>
        public System.IAsyncResult BeginCreateAccount(HostID idHost, string strKey, string strFirstName, string strLastName, string strNickname, string strPassword, string strPwordHash, bool fEmailList, System.Guid idToken, System.Guid[] arTokens, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateAccount", new object[] {
                        idHost,
                        strKey,
                        strFirstName,
                        strLastName,
                        strNickname,
                        strPassword,
                        strPwordHash,
                        fEmailList,
                        idToken,
                        arTokens}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateAccount with the same three-slot reading as the blocking call.
        /// </summary>
        public CreateAccountResCode EndCreateAccount(System.IAsyncResult asyncResult, out UserInfo ui, out int nInvites) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfo)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Bundles the account details into one AccountCreationInfo record instead of ten
        /// arguments. The outputs are the same as CreateAccount: UserInfo in slot 1 and an invite
        /// count in slot 2.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateAccount2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateAccountResCode CreateAccount2(AccountCreationInfo aco, out UserInfo ui, out int nInvites) {
            object[] results = this.Invoke("CreateAccount2", new object[] {
                        aco});
            ui = ((UserInfo)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateAccount2.
        /// </summary>
        public System.IAsyncResult BeginCreateAccount2(AccountCreationInfo aco, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateAccount2", new object[] {
                        aco}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateAccount2. nInvites is unboxed as int from slot 2.
        /// </summary>
        public CreateAccountResCode EndCreateAccount2(System.IAsyncResult asyncResult, out UserInfo ui, out int nInvites) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfo)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes the same AccountCreationInfo request as CreateAccount2, but slot 1 is read as
        /// UserInfoNew, so the reply must carry that type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateAccountNE", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateAccountResCode CreateAccountNE(AccountCreationInfo aco, out UserInfoNew ui, out int nInvites) {
            object[] results = this.Invoke("CreateAccountNE", new object[] {
                        aco});
            ui = ((UserInfoNew)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateAccountNE.
        /// </summary>
        public System.IAsyncResult BeginCreateAccountNE(AccountCreationInfo aco, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateAccountNE", new object[] {
                        aco}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateAccountNE with the layout [CreateAccountResCode, UserInfoNew, int].
        /// </summary>
        public CreateAccountResCode EndCreateAccountNE(System.IAsyncResult asyncResult, out UserInfoNew ui, out int nInvites) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfoNew)(results[1]));
            nInvites = ((int)(results[2]));
            return ((CreateAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends only the user id and password hash and returns a DeleteAccountResCode. No data
        /// comes back beyond the code.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/DeleteAccount", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeleteAccountResCode DeleteAccount(UserID idUser, string strPwordHash) {
            object[] results = this.Invoke("DeleteAccount", new object[] {
                        idUser,
                        strPwordHash});
            return ((DeleteAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of DeleteAccount.
        /// </summary>
        public System.IAsyncResult BeginDeleteAccount(UserID idUser, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteAccount", new object[] {
                        idUser,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes DeleteAccount and returns slot 0.
        /// </summary>
        public DeleteAccountResCode EndDeleteAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DeleteAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Logs in by user name and password hash and fills four out values. For a reply [code, ui,
        /// uei, g, m], ui is slot 1, uei slot 2, nMaxGroups slot 3 and nMaxMembers slot 4, while
        /// the code in slot 0 is returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/LoginAccount", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginAccountResCode LoginAccount(string strUserName, string strPwordHash, out UserInfo ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.Invoke("LoginAccount", new object[] {
                        strUserName,
                        strPwordHash});
            ui = ((UserInfo)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            // short is the C# name for System.Int16, so this unbox matches the declared out type
            // exactly. Unboxing the same slot to int would throw even though the value would fit.
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of LoginAccount. Only the two credentials are sent; all four out
        /// values come from the End method.
        /// </summary>
        public System.IAsyncResult BeginLoginAccount(string strUserName, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoginAccount", new object[] {
                        strUserName,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes LoginAccount using the same five-slot layout as the blocking call.
        /// </summary>
        public LoginAccountResCode EndLoginAccount(System.IAsyncResult asyncResult, out UserInfo ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfo)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Same inputs and slot layout as LoginAccount, except that slot 1 is read as UserInfoNew
        /// instead of UserInfo.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/LoginAccountNE", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginAccountResCode LoginAccountNE(string strUserName, string strPwordHash, out UserInfoNew ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.Invoke("LoginAccountNE", new object[] {
                        strUserName,
                        strPwordHash});
            ui = ((UserInfoNew)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of LoginAccountNE.
        /// </summary>
        public System.IAsyncResult BeginLoginAccountNE(string strUserName, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoginAccountNE", new object[] {
                        strUserName,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes LoginAccountNE and reads slots 1 to 4 exactly as the blocking call does.
        /// </summary>
        public LoginAccountResCode EndLoginAccountNE(System.IAsyncResult asyncResult, out UserInfoNew ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfoNew)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Same outputs as LoginAccountNE, but slot 0 is cast to LoginValidAccountResCode. Callers
        /// must therefore test against that enum and not against LoginAccountResCode.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/LoginValidAccount", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginValidAccountResCode LoginValidAccount(string strUserName, string strPwordHash, out UserInfoNew ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.Invoke("LoginValidAccount", new object[] {
                        strUserName,
                        strPwordHash});
            ui = ((UserInfoNew)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginValidAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of LoginValidAccount.
        /// </summary>
        public System.IAsyncResult BeginLoginValidAccount(string strUserName, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoginValidAccount", new object[] {
                        strUserName,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes LoginValidAccount with the five-slot layout and its own result enum.
        /// </summary>
        public LoginValidAccountResCode EndLoginValidAccount(System.IAsyncResult asyncResult, out UserInfoNew ui, out UserEmailsInfo uei, out System.Int16 nMaxGroups, out System.Int16 nMaxMembers) {
            object[] results = this.EndInvoke(asyncResult);
            ui = ((UserInfoNew)(results[1]));
            uei = ((UserEmailsInfo)(results[2]));
            nMaxGroups = ((short)(results[3]));
            nMaxMembers = ((short)(results[4]));
            return ((LoginValidAccountResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and receives an OpResCode with a UserEmailsInfo record in slot 1. This
        /// is the same record type that the login calls return in slot 2.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetUserEmailsInfo", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode GetUserEmailsInfo(UserID idUser, string strPwordHash, out UserEmailsInfo uei) {
            object[] results = this.Invoke("GetUserEmailsInfo", new object[] {
                        idUser,
                        strPwordHash});
            uei = ((UserEmailsInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetUserEmailsInfo.
        /// </summary>
        public System.IAsyncResult BeginGetUserEmailsInfo(UserID idUser, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserEmailsInfo", new object[] {
                        idUser,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetUserEmailsInfo and reads the record from slot 1.
        /// </summary>
        public OpResCode EndGetUserEmailsInfo(System.IAsyncResult asyncResult, out UserEmailsInfo uei) {
            object[] results = this.EndInvoke(asyncResult);
            uei = ((UserEmailsInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a host id and key plus the groups to describe, and receives a StartHostResCode and
        /// a GroupLayout in slot 1. The array attribute marks each GroupID item as non-nullable in
        /// the schema, so the serializer writes no xsi:nil entries for them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetGroupLayout", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode GetGroupLayout(HostID idHost, string strKey, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] GroupID[] rgGroups, out GroupLayout gl) {
            object[] results = this.Invoke("GetGroupLayout", new object[] {
                        idHost,
                        strKey,
                        rgGroups});
            gl = ((GroupLayout)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetGroupLayout. The Begin method carries no array attribute of its
        /// own; BeginInvoke serializes using the metadata taken from the blocking method of the
        /// same operation name.
        /// </summary>
        public System.IAsyncResult BeginGetGroupLayout(HostID idHost, string strKey, GroupID[] rgGroups, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGroupLayout", new object[] {
                        idHost,
                        strKey,
                        rgGroups}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetGroupLayout and reads the GroupLayout from slot 1.
        /// </summary>
        public StartHostResCode EndGetGroupLayout(System.IAsyncResult asyncResult, out GroupLayout gl) {
            object[] results = this.EndInvoke(asyncResult);
            gl = ((GroupLayout)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Same as GetGroupLayout with a dateModified value appended. The XML serializer writes a
        /// DateTime as xsd:dateTime, and a Utc, Local or Unspecified Kind produces a different zone
        /// suffix, so callers should set the Kind they intend.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetGroupLayout2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode GetGroupLayout2(HostID idHost, string strKey, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] GroupID[] rgGroups, System.DateTime dateModified, out GroupLayout gl) {
            object[] results = this.Invoke("GetGroupLayout2", new object[] {
                        idHost,
                        strKey,
                        rgGroups,
                        dateModified});
            gl = ((GroupLayout)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetGroupLayout2 with dateModified kept in fourth position.
        /// </summary>
        public System.IAsyncResult BeginGetGroupLayout2(HostID idHost, string strKey, GroupID[] rgGroups, System.DateTime dateModified, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGroupLayout2", new object[] {
                        idHost,
                        strKey,
                        rgGroups,
                        dateModified}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetGroupLayout2 and reads the layout from slot 1.
        /// </summary>
        public StartHostResCode EndGetGroupLayout2(System.IAsyncResult asyncResult, out GroupLayout gl) {
            object[] results = this.EndInvoke(asyncResult);
            gl = ((GroupLayout)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Same inputs as GetGroupLayout2, but slot 1 is read as GroupLayoutNew, so the result is
        /// not interchangeable with the GroupLayout returned by the other two forms.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetGroupLayoutNE", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartHostResCode GetGroupLayoutNE(HostID idHost, string strKey, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] GroupID[] rgGroups, System.DateTime dateModified, out GroupLayoutNew gl) {
            object[] results = this.Invoke("GetGroupLayoutNE", new object[] {
                        idHost,
                        strKey,
                        rgGroups,
                        dateModified});
            gl = ((GroupLayoutNew)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetGroupLayoutNE.
        /// </summary>
        public System.IAsyncResult BeginGetGroupLayoutNE(HostID idHost, string strKey, GroupID[] rgGroups, System.DateTime dateModified, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGroupLayoutNE", new object[] {
                        idHost,
                        strKey,
                        rgGroups,
                        dateModified}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetGroupLayoutNE with the layout [StartHostResCode, GroupLayoutNew].
        /// </summary>
        public StartHostResCode EndGetGroupLayoutNE(System.IAsyncResult asyncResult, out GroupLayoutNew gl) {
            object[] results = this.EndInvoke(asyncResult);
            gl = ((GroupLayoutNew)(results[1]));
            return ((StartHostResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials, a name and a description, and receives a CreateGroupResCode with the
        /// new GroupID in slot 1 and its creation DateTime in slot 2.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateGroup", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateGroupResCode CreateGroup(UserID idUser, string strPwordHash, string strName, string strDescription, out GroupID idGroup, out System.DateTime dateCreated) {
            object[] results = this.Invoke("CreateGroup", new object[] {
                        idUser,
                        strPwordHash,
                        strName,
                        strDescription});
            idGroup = ((GroupID)(results[1]));
            // The creation time is unboxed as DateTime from the deserialized xsd:dateTime; its
            // Kind depends on the zone text the reply carried.
            dateCreated = ((System.DateTime)(results[2]));
            return ((CreateGroupResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateGroup.
        /// </summary>
        public System.IAsyncResult BeginCreateGroup(UserID idUser, string strPwordHash, string strName, string strDescription, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateGroup", new object[] {
                        idUser,
                        strPwordHash,
                        strName,
                        strDescription}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateGroup and reads the group id and creation time from slots 1 and 2.
        /// </summary>
        public CreateGroupResCode EndCreateGroup(System.IAsyncResult asyncResult, out GroupID idGroup, out System.DateTime dateCreated) {
            object[] results = this.EndInvoke(asyncResult);
            idGroup = ((GroupID)(results[1]));
            dateCreated = ((System.DateTime)(results[2]));
            return ((CreateGroupResCode)(results[0]));
        }
        
        /// <summary>
        /// Same outputs as CreateGroup, but the group is described by a whole GroupInfo record
        /// instead of a separate name and description.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/CreateGroup1", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateGroupResCode CreateGroup1(UserID idUser, string strPwordHash, GroupInfo gi, out GroupID idGroup, out System.DateTime dateCreated) {
            object[] results = this.Invoke("CreateGroup1", new object[] {
                        idUser,
                        strPwordHash,
                        gi});
            idGroup = ((GroupID)(results[1]));
            dateCreated = ((System.DateTime)(results[2]));
            return ((CreateGroupResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of CreateGroup1.
        /// </summary>
        public System.IAsyncResult BeginCreateGroup1(UserID idUser, string strPwordHash, GroupInfo gi, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateGroup1", new object[] {
                        idUser,
                        strPwordHash,
                        gi}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes CreateGroup1 with the three-slot layout [CreateGroupResCode, GroupID,
        /// DateTime].
        /// </summary>
        public CreateGroupResCode EndCreateGroup1(System.IAsyncResult asyncResult, out GroupID idGroup, out System.DateTime dateCreated) {
            object[] results = this.EndInvoke(asyncResult);
            idGroup = ((GroupID)(results[1]));
            dateCreated = ((System.DateTime)(results[2]));
            return ((CreateGroupResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends user id, hash, group id and a reason string in that order. Only a GroupOpResCode
        /// returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/DeleteGroup", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode DeleteGroup(UserID idUser, string strPwordHash, GroupID idGroup, string strReason) {
            object[] results = this.Invoke("DeleteGroup", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        strReason});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of DeleteGroup.
        /// </summary>
        public System.IAsyncResult BeginDeleteGroup(UserID idUser, string strPwordHash, GroupID idGroup, string strReason, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteGroup", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        strReason}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes DeleteGroup and returns slot 0.
        /// </summary>
        public GroupOpResCode EndDeleteGroup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// The group id comes first here, before the user id and hash, unlike DeleteGroup. Callers
        /// adapting code between the two must not carry the argument order across.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/LeaveGroup", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode LeaveGroup(GroupID idGroup, UserID idUser, string strPwordHash, string strReason) {
            object[] results = this.Invoke("LeaveGroup", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        strReason});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of LeaveGroup, keeping the group-first order.
        /// </summary>
        public System.IAsyncResult BeginLeaveGroup(GroupID idGroup, UserID idUser, string strPwordHash, string strReason, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LeaveGroup", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        strReason}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes LeaveGroup and returns slot 0.
        /// </summary>
        public GroupOpResCode EndLeaveGroup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends the group, the acting user's id and hash, the members to remove as UserID values,
        /// and a reason. The array items are non-nullable in the schema, as with the GroupID arrays
        /// above.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/RemoveMembers", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode RemoveMembers(GroupID idGroup, UserID idUser, string strPwordHash, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] UserID[] rgMembers, string strReason) {
            object[] results = this.Invoke("RemoveMembers", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        rgMembers,
                        strReason});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of RemoveMembers with the same five-item order.
        /// </summary>
        public System.IAsyncResult BeginRemoveMembers(GroupID idGroup, UserID idUser, string strPwordHash, UserID[] rgMembers, string strReason, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveMembers", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        rgMembers,
                        strReason}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes RemoveMembers and returns the GroupOpResCode.
        /// </summary>
        public GroupOpResCode EndRemoveMembers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Applies one fLeader value to every listed member in a single request. Setting some
        /// members true and others false takes two calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ChangeMembershipLeaders", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode ChangeMembershipLeaders(GroupID idGroup, UserID idUser, string strPwordHash, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] UserID[] rgMembers, bool fLeader) {
            object[] results = this.Invoke("ChangeMembershipLeaders", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        rgMembers,
                        fLeader});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ChangeMembershipLeaders.
        /// </summary>
        public System.IAsyncResult BeginChangeMembershipLeaders(GroupID idGroup, UserID idUser, string strPwordHash, UserID[] rgMembers, bool fLeader, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangeMembershipLeaders", new object[] {
                        idGroup,
                        idUser,
                        strPwordHash,
                        rgMembers,
                        fLeader}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ChangeMembershipLeaders and returns slot 0.
        /// </summary>
        public GroupOpResCode EndChangeMembershipLeaders(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and the fReceived flag, and receives four out values. For a reply
        /// [code, groups, inviters, invitations, host], the three arrays come from slots 1 to 3 and
        /// the host id from slot 4. Pairing array items by index across the three arrays is left to
        /// the caller; this proxy does not check their lengths.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetInvitations", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode GetInvitations(UserID idUser, string strPwordHash, bool fReceived, out GroupInfo[] rgGroups, out UserInfo[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            object[] results = this.Invoke("GetInvitations", new object[] {
                        idUser,
                        strPwordHash,
                        fReceived});
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfo[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetInvitations. All four arrays and the host id arrive only
        /// through EndGetInvitations.
        /// </summary>
        public System.IAsyncResult BeginGetInvitations(UserID idUser, string strPwordHash, bool fReceived, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetInvitations", new object[] {
                        idUser,
                        strPwordHash,
                        fReceived}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetInvitations using the same slot reading as the blocking call.
        /// </summary>
        public GroupOpResCode EndGetInvitations(System.IAsyncResult asyncResult, out GroupInfo[] rgGroups, out UserInfo[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            object[] results = this.EndInvoke(asyncResult);
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfo[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Same request and slot layout as GetInvitations, except that the inviters in slot 2 are
        /// read as UserInfoNew.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetInvitationsNE", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode GetInvitationsNE(UserID idUser, string strPwordHash, bool fReceived, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            object[] results = this.Invoke("GetInvitationsNE", new object[] {
                        idUser,
                        strPwordHash,
                        fReceived});
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfoNew[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetInvitationsNE.
        /// </summary>
        public System.IAsyncResult BeginGetInvitationsNE(UserID idUser, string strPwordHash, bool fReceived, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetInvitationsNE", new object[] {
                        idUser,
                        strPwordHash,
                        fReceived}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetInvitationsNE with inviters taken from slot 2 as UserInfoNew.
        /// </summary>
        public GroupOpResCode EndGetInvitationsNE(System.IAsyncResult asyncResult, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            object[] results = this.EndInvoke(asyncResult);
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfoNew[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// jalvetraId is an int placed between idUser and strPwordHash. The out layout matches
        /// GetInvitationsNE.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetJalvetraInvitations", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode GetJalvetraInvitations(UserID idUser, int jalvetraId, string strPwordHash, bool fReceived, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            // The int is boxed into the argument array in its second position, so the request
            // element order follows the signature and not the order of GetInvitationsNE.
            object[] results = this.Invoke("GetJalvetraInvitations", new object[] {
                        idUser,
                        jalvetraId,
                        strPwordHash,
                        fReceived});
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfoNew[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetJalvetraInvitations. The integer must stay between the user id
        /// and the hash here as well, or it would be serialized against the wrong parameter.
        /// </summary>
        public System.IAsyncResult BeginGetJalvetraInvitations(UserID idUser, int jalvetraId, string strPwordHash, bool fReceived, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetJalvetraInvitations", new object[] {
                        idUser,
                        jalvetraId,
                        strPwordHash,
                        fReceived}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetJalvetraInvitations and reads slots 1 to 4 as the blocking call does.
        /// </summary>
        public GroupOpResCode EndGetJalvetraInvitations(System.IAsyncResult asyncResult, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost) {
            object[] results = this.EndInvoke(asyncResult);
            rgGroups = ((GroupInfo[])(results[1]));
            rgInviters = ((UserInfoNew[])(results[2]));
            rgInvitations = ((InvitationInfo[])(results[3]));
            idHost = ((HostID)(results[4]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and receives a GroupOpResCode with an InvitationRequestInfo array in
        /// slot 1. Items from this array can be passed back one at a time to
        /// InviteRequestResponse2.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetInviteRequests", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode GetInviteRequests(UserID idUser, string strPwordHash, out InvitationRequestInfo[] rgRequests) {
            object[] results = this.Invoke("GetInviteRequests", new object[] {
                        idUser,
                        strPwordHash});
            rgRequests = ((InvitationRequestInfo[])(results[1]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetInviteRequests.
        /// </summary>
        public System.IAsyncResult BeginGetInviteRequests(UserID idUser, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetInviteRequests", new object[] {
                        idUser,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetInviteRequests and reads the request array from slot 1.
        /// </summary>
        public GroupOpResCode EndGetInviteRequests(System.IAsyncResult asyncResult, out InvitationRequestInfo[] rgRequests) {
            object[] results = this.EndInvoke(asyncResult);
            rgRequests = ((InvitationRequestInfo[])(results[1]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Writes an AdvancedUserInfo record for the user and returns only an OpResCode.
        /// GetAdvancedUserProfile below reads the same record type back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/SetAdvancedUserProfile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode SetAdvancedUserProfile(UserID userId, string strPwordHash, AdvancedUserInfo aui) {
            object[] results = this.Invoke("SetAdvancedUserProfile", new object[] {
                        userId,
                        strPwordHash,
                        aui});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of SetAdvancedUserProfile.
        /// </summary>
        public System.IAsyncResult BeginSetAdvancedUserProfile(UserID userId, string strPwordHash, AdvancedUserInfo aui, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetAdvancedUserProfile", new object[] {
                        userId,
                        strPwordHash,
                        aui}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetAdvancedUserProfile and returns slot 0.
        /// </summary>
        public OpResCode EndSetAdvancedUserProfile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and receives the AdvancedUserInfo record in slot 1 next to the
        /// OpResCode.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetAdvancedUserProfile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode GetAdvancedUserProfile(UserID userId, string strPwordHash, out AdvancedUserInfo aui) {
            object[] results = this.Invoke("GetAdvancedUserProfile", new object[] {
                        userId,
                        strPwordHash});
            aui = ((AdvancedUserInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetAdvancedUserProfile.
        /// </summary>
        public System.IAsyncResult BeginGetAdvancedUserProfile(UserID userId, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAdvancedUserProfile", new object[] {
                        userId,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetAdvancedUserProfile and reads the record from slot 1.
        /// </summary>
        public OpResCode EndGetAdvancedUserProfile(System.IAsyncResult asyncResult, out AdvancedUserInfo aui) {
            object[] results = this.EndInvoke(asyncResult);
            aui = ((AdvancedUserInfo)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Like Invite with a subject appended. The message comes before the subject here, the
        /// opposite of TellFriends, and both are strings, so a swap would go unnoticed by the
        /// compiler.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/InviteWithSubject", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode InviteWithSubject(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage, string strSubject) {
            object[] results = this.Invoke("InviteWithSubject", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgEmails,
                        strMessage,
                        strSubject});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of InviteWithSubject with the message-then-subject order.
        /// </summary>
        public System.IAsyncResult BeginInviteWithSubject(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage, string strSubject, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("InviteWithSubject", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgEmails,
                        strMessage,
                        strSubject}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes InviteWithSubject and returns slot 0.
        /// </summary>
        public GroupOpResCode EndInviteWithSubject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Same argument shape as InviteWithSubject, with rgFIDs in place of e-mail addresses. It
        /// also returns a string array of invite codes in slot 1. This proxy does not check that
        /// the returned array matches rgFIDs in length.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/JalvetraPreInvite", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode JalvetraPreInvite(UserID userId, string strPwordHash, GroupID groupId, string[] rgFIDs, string strMessage, string strSubject, out string[] rgInviteCodes) {
            object[] results = this.Invoke("JalvetraPreInvite", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgFIDs,
                        strMessage,
                        strSubject});
            rgInviteCodes = ((string[])(results[1]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of JalvetraPreInvite.
        /// </summary>
        public System.IAsyncResult BeginJalvetraPreInvite(UserID userId, string strPwordHash, GroupID groupId, string[] rgFIDs, string strMessage, string strSubject, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("JalvetraPreInvite", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgFIDs,
                        strMessage,
                        strSubject}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes JalvetraPreInvite and reads the invite codes from slot 1.
        /// </summary>
        public GroupOpResCode EndJalvetraPreInvite(System.IAsyncResult asyncResult, out string[] rgInviteCodes) {
            object[] results = this.EndInvoke(asyncResult);
            rgInviteCodes = ((string[])(results[1]));
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends the inviter's id and hash, the target group, the addresses to invite and one
        /// message shared by all of them. Only a GroupOpResCode comes back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/Invite", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode Invite(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage) {
            object[] results = this.Invoke("Invite", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgEmails,
                        strMessage});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of Invite.
        /// </summary>
        public System.IAsyncResult BeginInvite(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Invite", new object[] {
                        userId,
                        strPwordHash,
                        groupId,
                        rgEmails,
                        strMessage}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes Invite and returns slot 0.
        /// </summary>
        public GroupOpResCode EndInvite(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes only an address, with no credentials, and returns a GroupOpResCode even though no
        /// group is involved in the request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/EmailPassword", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode EmailPassword(string strEmail) {
            object[] results = this.Invoke("EmailPassword", new object[] {
                        strEmail});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of EmailPassword.
        /// </summary>
        public System.IAsyncResult BeginEmailPassword(string strEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EmailPassword", new object[] {
                        strEmail}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes EmailPassword and returns slot 0.
        /// </summary>
        public GroupOpResCode EndEmailPassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Answers one invitation, identified by its Guid, on behalf of a user with a yes or no
        /// flag. The reply is a CreateMembershipResCode plus, in slot 1, the GroupID the invitation
        /// belonged to.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/InvitationResponse", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateMembershipResCode InvitationResponse(System.Guid guidInvite, UserID idUser, string strPwordHash, bool fAccepted, out GroupID idGroup) {
            object[] results = this.Invoke("InvitationResponse", new object[] {
                        guidInvite,
                        idUser,
                        strPwordHash,
                        fAccepted});
            idGroup = ((GroupID)(results[1]));
            return ((CreateMembershipResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of InvitationResponse with the Guid first.
        /// </summary>
        public System.IAsyncResult BeginInvitationResponse(System.Guid guidInvite, UserID idUser, string strPwordHash, bool fAccepted, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("InvitationResponse", new object[] {
                        guidInvite,
                        idUser,
                        strPwordHash,
                        fAccepted}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes InvitationResponse and reads the group id from slot 1.
        /// </summary>
        public CreateMembershipResCode EndInvitationResponse(System.IAsyncResult asyncResult, out GroupID idGroup) {
            object[] results = this.EndInvoke(asyncResult);
            idGroup = ((GroupID)(results[1]));
            return ((CreateMembershipResCode)(results[0]));
        }
        
        /// <summary>
        /// Answers a request by naming the group and two e-mail strings plus a bool.
        /// InviteRequestResponse2 sends the whole InvitationRequestInfo and a RequestResponse value
        /// instead of these loose fields.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/InviteRequestResponse", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode InviteRequestResponse(UserID idUser, string strPwordHash, GroupID idGroup, string strInviteeEmail, string strRequesterEmail, bool fAuthorized) {
            object[] results = this.Invoke("InviteRequestResponse", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        strInviteeEmail,
                        strRequesterEmail,
                        fAuthorized});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of InviteRequestResponse. The invitee and requester strings must keep
        /// their order, since both are plain strings.
        /// </summary>
        public System.IAsyncResult BeginInviteRequestResponse(UserID idUser, string strPwordHash, GroupID idGroup, string strInviteeEmail, string strRequesterEmail, bool fAuthorized, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("InviteRequestResponse", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        strInviteeEmail,
                        strRequesterEmail,
                        fAuthorized}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes InviteRequestResponse and returns slot 0.
        /// </summary>
        public GroupOpResCode EndInviteRequestResponse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes the request record, typically one obtained from GetInviteRequests, a
        /// RequestResponse enum value and a message. This allows more than the yes or no of the
        /// older bool form.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/InviteRequestResponse2", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode InviteRequestResponse2(UserID idUser, string strPwordHash, InvitationRequestInfo request, RequestResponse responseType, string strMessage) {
            object[] results = this.Invoke("InviteRequestResponse2", new object[] {
                        idUser,
                        strPwordHash,
                        request,
                        responseType,
                        strMessage});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of InviteRequestResponse2.
        /// </summary>
        public System.IAsyncResult BeginInviteRequestResponse2(UserID idUser, string strPwordHash, InvitationRequestInfo request, RequestResponse responseType, string strMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("InviteRequestResponse2", new object[] {
                        idUser,
                        strPwordHash,
                        request,
                        responseType,
                        strMessage}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes InviteRequestResponse2 and returns slot 0.
        /// </summary>
        public GroupOpResCode EndInviteRequestResponse2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Same shape as InviteRequestResponse2, but the request is described by a
        /// WebInvitationRequestInfo record.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/WebInviteRequestResponse", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode WebInviteRequestResponse(UserID idUser, string strPwordHash, WebInvitationRequestInfo webRequest, RequestResponse responseType, string strMessage) {
            object[] results = this.Invoke("WebInviteRequestResponse", new object[] {
                        idUser,
                        strPwordHash,
                        webRequest,
                        responseType,
                        strMessage});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of WebInviteRequestResponse.
        /// </summary>
        public System.IAsyncResult BeginWebInviteRequestResponse(UserID idUser, string strPwordHash, WebInvitationRequestInfo webRequest, RequestResponse responseType, string strMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WebInviteRequestResponse", new object[] {
                        idUser,
                        strPwordHash,
                        webRequest,
                        responseType,
                        strMessage}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes WebInviteRequestResponse and returns slot 0.
        /// </summary>
        public GroupOpResCode EndWebInviteRequestResponse(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a host id and key plus an address string and a message string, and returns a bool
        /// from slot 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/RegisterSlave", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RegisterSlave(HostID idHost, string strKey, string strAddr, string strMsg) {
            object[] results = this.Invoke("RegisterSlave", new object[] {
                        idHost,
                        strKey,
                        strAddr,
                        strMsg});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of RegisterSlave.
        /// </summary>
        public System.IAsyncResult BeginRegisterSlave(HostID idHost, string strKey, string strAddr, string strMsg, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterSlave", new object[] {
                        idHost,
                        strKey,
                        strAddr,
                        strMsg}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes RegisterSlave and unboxes slot 0 to bool.
        /// </summary>
        public bool EndRegisterSlave(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends a host id and key with an online flag and returns a bool. It authenticates with
        /// the same id and key pair that CreateHost returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UpdateHostOnline", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateHostOnline(HostID idHost, string strKey, bool fOnline) {
            object[] results = this.Invoke("UpdateHostOnline", new object[] {
                        idHost,
                        strKey,
                        fOnline});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UpdateHostOnline.
        /// </summary>
        public System.IAsyncResult BeginUpdateHostOnline(HostID idHost, string strKey, bool fOnline, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateHostOnline", new object[] {
                        idHost,
                        strKey,
                        fOnline}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UpdateHostOnline and returns slot 0.
        /// </summary>
        public bool EndUpdateHostOnline(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Uploads a whole file held in memory. The attribute makes the byte array travel as base64
        /// text, which grows it by a third: 3000 bytes become 4000 characters, and 1,048,576 bytes
        /// become 1,398,104. Request size and time scale with that.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UploadUserFile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode UploadUserFile(UserID idUser, string strPasswordHash, string strFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rgb) {
            object[] results = this.Invoke("UploadUserFile", new object[] {
                        idUser,
                        strPasswordHash,
                        strFileName,
                        rgb});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// The Begin method has no base64 attribute of its own; the encoding still applies because
        /// BeginInvoke serializes using the operation metadata taken from the blocking
        /// UploadUserFile.
        /// </summary>
        public System.IAsyncResult BeginUploadUserFile(UserID idUser, string strPasswordHash, string strFileName, byte[] rgb, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadUserFile", new object[] {
                        idUser,
                        strPasswordHash,
                        strFileName,
                        rgb}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UploadUserFile and returns slot 0.
        /// </summary>
        public OpResCode EndUploadUserFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Same as UploadUserFile with a target GroupID inserted before the file name. The byte
        /// array is again sent as base64 text, so it grows by a third.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/UploadGroupFile", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode UploadGroupFile(UserID idUser, string strPasswordHash, GroupID idGroup, string strFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] rgb) {
            object[] results = this.Invoke("UploadGroupFile", new object[] {
                        idUser,
                        strPasswordHash,
                        idGroup,
                        strFileName,
                        rgb});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of UploadGroupFile with the group id in third position.
        /// </summary>
        public System.IAsyncResult BeginUploadGroupFile(UserID idUser, string strPasswordHash, GroupID idGroup, string strFileName, byte[] rgb, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadGroupFile", new object[] {
                        idUser,
                        strPasswordHash,
                        idGroup,
                        strFileName,
                        rgb}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes UploadGroupFile and returns slot 0.
        /// </summary>
        public OpResCode EndUploadGroupFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends an integer image type for the user's picture. The value is passed through
        /// unchanged; its meaning is not defined by this proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/SetUserImageType", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode SetUserImageType(UserID idUser, string strPwordHash, int nImageType) {
            object[] results = this.Invoke("SetUserImageType", new object[] {
                        idUser,
                        strPwordHash,
                        nImageType});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of SetUserImageType.
        /// </summary>
        public System.IAsyncResult BeginSetUserImageType(UserID idUser, string strPwordHash, int nImageType, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetUserImageType", new object[] {
                        idUser,
                        strPwordHash,
                        nImageType}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetUserImageType and returns slot 0.
        /// </summary>
        public OpResCode EndSetUserImageType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Same as SetUserImageType with the target group id placed before the image type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/SetGroupImageType", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode SetGroupImageType(UserID idUser, string strPwordHash, GroupID idGroup, int nImageType) {
            object[] results = this.Invoke("SetGroupImageType", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        nImageType});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of SetGroupImageType.
        /// </summary>
        public System.IAsyncResult BeginSetGroupImageType(UserID idUser, string strPwordHash, GroupID idGroup, int nImageType, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetGroupImageType", new object[] {
                        idUser,
                        strPwordHash,
                        idGroup,
                        nImageType}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetGroupImageType and returns slot 0.
        /// </summary>
        public OpResCode EndSetGroupImageType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Takes no inputs and returns the service's time in slot 1 next to an OpResCode. The
        /// DateTime Kind follows the zone text in the reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetCurrentTime", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode GetCurrentTime(out System.DateTime now) {
            object[] results = this.Invoke("GetCurrentTime", new object[0]);
            now = ((System.DateTime)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetCurrentTime with an empty argument array.
        /// </summary>
        public System.IAsyncResult BeginGetCurrentTime(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCurrentTime", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetCurrentTime and reads the time from slot 1.
        /// </summary>
        public OpResCode EndGetCurrentTime(System.IAsyncResult asyncResult, out System.DateTime now) {
            object[] results = this.EndInvoke(asyncResult);
            now = ((System.DateTime)(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a start time, an end time and a crash flag with no credentials, and returns an
        /// OpResCode. The proxy does not check that the start time comes before the end time.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ReportSession", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode ReportSession(System.DateTime dateStart, System.DateTime dateEnd, bool fCrashed) {
            object[] results = this.Invoke("ReportSession", new object[] {
                        dateStart,
                        dateEnd,
                        fCrashed});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ReportSession.
        /// </summary>
        public System.IAsyncResult BeginReportSession(System.DateTime dateStart, System.DateTime dateEnd, bool fCrashed, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReportSession", new object[] {
                        dateStart,
                        dateEnd,
                        fCrashed}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ReportSession and returns slot 0.
        /// </summary>
        public OpResCode EndReportSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends three strings and returns an OpResCode. All three inputs are strings, so their
        /// order in the array alone decides which element each value lands in.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/Track", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode Track(string strTrackable, string strCampaign, string strCreative) {
            object[] results = this.Invoke("Track", new object[] {
                        strTrackable,
                        strCampaign,
                        strCreative});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of Track.
        /// </summary>
        public System.IAsyncResult BeginTrack(string strTrackable, string strCampaign, string strCreative, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Track", new object[] {
                        strTrackable,
                        strCampaign,
                        strCreative}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes Track and returns slot 0.
        /// </summary>
        public OpResCode EndTrack(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Sends a start time, a crash flag and a StatsInfo record. Unlike ReportSession, there is
        /// no end time.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/ReportStats", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode ReportStats(System.DateTime dateStart, bool fCrashed, StatsInfo si) {
            object[] results = this.Invoke("ReportStats", new object[] {
                        dateStart,
                        fCrashed,
                        si});
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of ReportStats.
        /// </summary>
        public System.IAsyncResult BeginReportStats(System.DateTime dateStart, bool fCrashed, StatsInfo si, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReportStats", new object[] {
                        dateStart,
                        fCrashed,
                        si}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ReportStats and returns slot 0.
        /// </summary>
        public OpResCode EndReportStats(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Returns a Guid directly from slot 0 with no separate result code. A caller has to judge
        /// success from the Guid value itself or from an exception. strFoo is sent unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetToken", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Guid GetToken(string strEmail, string strFoo) {
            object[] results = this.Invoke("GetToken", new object[] {
                        strEmail,
                        strFoo});
            // Guid is a value type, so slot 0 must hold a boxed Guid; a null there would make this
            // unbox throw rather than return a value.
            return ((System.Guid)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetToken.
        /// </summary>
        public System.IAsyncResult BeginGetToken(string strEmail, string strFoo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetToken", new object[] {
                        strEmail,
                        strFoo}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetToken and unboxes the Guid from slot 0.
        /// </summary>
        public System.Guid EndGetToken(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Guid)(results[0]));
        }
        
        /// <summary>
        /// Sends credentials and receives an OpResCode with a string array in slot 1, returned as
        /// rgstrPendingGurls.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/GetPendingGurls", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OpResCode GetPendingGurls(UserID idUser, string strPwordHash, out string[] rgstrPendingGurls) {
            object[] results = this.Invoke("GetPendingGurls", new object[] {
                        idUser,
                        strPwordHash});
            rgstrPendingGurls = ((string[])(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of GetPendingGurls.
        /// </summary>
        public System.IAsyncResult BeginGetPendingGurls(UserID idUser, string strPwordHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPendingGurls", new object[] {
                        idUser,
                        strPwordHash}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes GetPendingGurls and reads the string array from slot 1.
        /// </summary>
        public OpResCode EndGetPendingGurls(System.IAsyncResult asyncResult, out string[] rgstrPendingGurls) {
            object[] results = this.EndInvoke(asyncResult);
            rgstrPendingGurls = ((string[])(results[1]));
            return ((OpResCode)(results[0]));
        }
        
        /// <summary>
        /// TellFriends with two extra inputs appended: a mediaOwnerId integer and an int array of
        /// file ids. Both go after the recipient addresses, so the first five items match
        /// TellFriends exactly.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://priteren.com/TellFriendsWithThumbnails", RequestNamespace="http://priteren.com/", ResponseNamespace="http://priteren.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GroupOpResCode TellFriendsWithThumbnails(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, int mediaOwnerId, int[] rgFileIds) {
            object[] results = this.Invoke("TellFriendsWithThumbnails", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        rgEmails,
                        mediaOwnerId,
                        rgFileIds});
            return ((GroupOpResCode)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous start of TellFriendsWithThumbnails with the same seven-item order.
        /// </summary>
        public System.IAsyncResult BeginTellFriendsWithThumbnails(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, int mediaOwnerId, int[] rgFileIds, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TellFriendsWithThumbnails", new object[] {
                        idUser,
                        strPwordHash,
                        strSubject,
                        strMessage,
                        rgEmails,
                        mediaOwnerId,
                        rgFileIds}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes TellFriendsWithThumbnails and returns the GroupOpResCode from slot 0.
        /// </summary>
        public GroupOpResCode EndTellFriendsWithThumbnails(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GroupOpResCode)(results[0]));
        }
    }
}
