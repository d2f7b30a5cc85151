/*
 * Computes the PKP and BKP codes of one EET sale and sends the sale through a WCF client whose
 * outgoing messages are signed with WS-Security. The caller fills Hlavicka and Data, then calls
 * LoadCertificate, VypoctiPkpaBkp and OdeslaniTrzby in that order, because the codes need the
 * certificate's private key and the send passes the codes from VypoctiPkpaBkp. UrlAddress must be
 * set before sending, and the answer is left in the Odpoved properties. WsSecuritySigner rewrites
 * each request just before it leaves, and WsuSignedXml lets that signature find the Body by its
 * wsu:Id.
 */
namespace EETCli.Library
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Text;
    using System.Xml;
    using EETCli.EETProxy;

    /// <summary>
    /// Builds the EET message of one sale, computes its PKP and BKP codes and sends it.
    /// </summary>
    public class EetBuilder
    {
        /// <summary>
        /// Chosen by LoadCertificate and used twice: its private key signs the PKP text and,
        /// through WsSecuritySigner, the SOAP Body. It stays null until LoadCertificate succeeds.
        /// </summary>
        private X509Certificate2 certificate;
        private TrzbaKontrolniKodyType kontrolniKody;

        public EetBuilder()
        {
            Hlavicka = new TrzbaHlavickaType();
            Data = new TrzbaDataType();
            // Created once per builder and only ever added to, so warnings from several sends with
            // one builder pile up in one list.
            OdpovedVarovani = new List<OdpovedVarovaniType>();
        }

        public Uri UrlAddress { get; set; }
        /// <summary>
        /// A null, empty or blank value means a direct connection, because OdeslaniTrzby switches
        /// the system proxy off.
        /// </summary>
        public string Proxy { get; set; }
        /// <summary>
        /// In milliseconds; OdeslaniTrzby uses it for both the send and the receive timeout, so
        /// 2000 gives two seconds each way.
        /// </summary>
        public int ConnectionTimeout { get; set; }
        public TrzbaHlavickaType Hlavicka { get; private set; }
        public TrzbaDataType Data { get; private set; }
        public string Pkp { get; private set; }
        public string Bkp { get; private set; }
        public OdpovedHlavickaType OdpovedHlavicka { get; private set; }
        public OdpovedPotvrzeniType OdpovedPotvrzeni { get; private set; }
        public OdpovedChybaType OdpovedChyba { get; private set; }
        public List<OdpovedVarovaniType> OdpovedVarovani { get; private set; }

        /// <summary>
        /// Takes the first certificate with a private key in the current user's personal store
        /// whose issuer contains the given text.
        /// </summary>
        public void LoadCertificate(string issuerSubString)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // The issuer test is a case-sensitive substring match on the issuer's distinguished
            // name, and FirstOrDefault follows the store's order. With several matches, the first
            // one listed wins, and an empty text matches every issuer.
            certificate = store.Certificates.Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey && c.Issuer.Contains(issuerSubString));
            store.Close();
            if (certificate == null)
                throw new Exception("Nebyl nalezen certifikat s privatnim klicem vydany '" + issuerSubString + "' !");
        }

        /// <summary>
        /// PKP: the RSA SHA-256 signature of the sale's main fields; BKP: the SHA-1 of the PKP.
        /// </summary>
        public void VypoctiPkpaBkp()
        {
            // The six fields go in this fixed order, joined by '|', with the amount in
            // period-decimal form whatever the culture. A verifier has to rebuild exactly this
            // string, so a change of order or format makes the PKP fail. With the tests' sale it
            // reads CZ00000019|273|/5546/RO24|0/6460/ZQ42|date|34113.00.
            string plainText = string.Join("|", Data.dic_popl, Data.id_provoz, Data.id_pokl, Data.porad_cis,
                EetUtil.GetDateAsText(Data.dat_trzby), EetUtil.GetMoneyAsTextInEnFormat(Data.celk_trzba));
            // Uses PKCS#1 v1.5 with SHA-256 over the UTF-8 bytes. The certificate needs an RSA
            // key, because GetRSAPrivateKey gives null for other key types.
            byte[] signature = certificate.GetRSAPrivateKey().SignData(Encoding.UTF8.GetBytes(plainText), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // The SHA-1 is taken of the raw signature bytes, not of its Base64 text. That gives 20
            // bytes, which BitConverter writes as 40 upper-case hex digits once the dashes are
            // gone.
            string hash = BitConverter.ToString(SHA1.Create().ComputeHash(signature)).Replace("-", "");

            Pkp = Convert.ToBase64String(signature);
            // The 40 digits are cut at offsets 0, 8, 16, 24 and 32 into five groups of eight and
            // joined by dashes, giving 44 characters shaped like
            // AAAAAAAA-BBBBBBBB-CCCCCCCC-DDDDDDDD-EEEEEEEE.
            Bkp = string.Join("-", Enumerable.Range(0, 5).Select(i => hash.Substring(i * 8, 8)));
            kontrolniKody = new TrzbaKontrolniKodyType
            {
                pkp = new PkpElementType { Value = Pkp },
                bkp = new BkpElementType { Value = Bkp }
            };
        }

        /// <summary>
        /// Sends the sale. True when the answer holds a confirmation, false when it holds an error.
        /// A failure to reach the service is thrown as a WebException.
        /// </summary>
        public bool OdeslaniTrzby()
        {
            // Only an https URL gets transport (TLS) security. The WS-Security signature is added
            // by WsSecuritySigner whatever the scheme.
            BasicHttpBinding binding = new BasicHttpBinding(UrlAddress.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMilliseconds(ConnectionTimeout);
            // With the system proxy ignored, only Proxy can route the call. A value that is not an
            // absolute URI throws UriFormatException before anything is sent.
            binding.UseDefaultWebProxy = false;
            if (!Proxy.IsNullOrEmptyOrWhiteSpace())
                binding.ProxyAddress = new Uri(Proxy);

            EETClient client = new EETClient(binding, new EndpointAddress(UrlAddress));
            client.Endpoint.Behaviors.Add(new WsSecuritySigner(certificate));
            try
            {
                object item;
                OdpovedVarovaniType[] varovani;
                OdpovedHlavicka = client.OdeslaniTrzby(Hlavicka, Data, kontrolniKody, out item, out varovani);
                // Close runs only after a successful call; the failure path aborts instead,
                // because Close on a faulted channel throws.
                client.Close();
                // Both casts are tried. A confirmation sets only OdpovedPotvrzeni and an error
                // sets only OdpovedChyba. Any other item leaves both null, so the method returns
                // false.
                OdpovedPotvrzeni = item as OdpovedPotvrzeniType;
                OdpovedChyba = item as OdpovedChybaType;
                if (varovani != null)
                    OdpovedVarovani.AddRange(varovani);
                return OdpovedPotvrzeni != null;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                client.Abort();
                // A WebException found inside is rethrown as it is; otherwise the message is
                // wrapped, so every caught failure reaches the caller as a WebException.
                throw ex.InnerException as WebException ?? new WebException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Signs each request with WS-Security: the certificate as a binary security token and an
        /// XML signature over the SOAP Body.
        /// </summary>
        private class WsSecuritySigner : IEndpointBehavior, IClientMessageInspector
        {
            private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
            private const string X509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
            private readonly X509Certificate2 certificate;

            public WsSecuritySigner(X509Certificate2 certificate)
            {
                this.certificate = certificate;
            }

            /// <summary>
            /// Reads the outgoing message into an XmlDocument and adds a wsse:Security header
            /// holding the certificate and a signature over the Body. The result replaces the
            /// request through the ref parameter. The null return is the correlation state, which
            /// AfterReceiveReply ignores.
            /// </summary>
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                using (MemoryStream stream = new MemoryStream())
                {
                    // Disposing the writer before rewinding flushes its output into the stream, so
                    // Load reads the whole envelope.
                    using (XmlWriter writer = XmlWriter.Create(stream))
                        request.WriteMessage(writer);
                    stream.Position = 0;
                    doc.Load(stream);
                }

                XmlElement envelope = doc.DocumentElement;
                XmlElement body = (XmlElement)envelope.GetElementsByTagName("Body", envelope.NamespaceURI)[0];
                // SOAP puts Header before Body, so a missing Header is created with the envelope's
                // own prefix and namespace and inserted ahead of Body.
                XmlElement header = (XmlElement)envelope.GetElementsByTagName("Header", envelope.NamespaceURI)[0]
                    ?? (XmlElement)envelope.InsertBefore(doc.CreateElement(envelope.Prefix, "Header", envelope.NamespaceURI), body);
                // This fixed Id is what the '#Body' reference below resolves to, just as 'Token'
                // backs the '#Token' reference.
                SetWsuId(body, "Body");

                XmlElement security = (XmlElement)header.AppendChild(doc.CreateElement("wsse", "Security", Wsse));
                XmlElement token = (XmlElement)security.AppendChild(doc.CreateElement("wsse", "BinarySecurityToken", Wsse));
                token.SetAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
                token.SetAttribute("ValueType", X509v3);
                SetWsuId(token, "Token");
                token.InnerText = Convert.ToBase64String(certificate.RawData);

                // It is not inserted into the document; KeyInfoNode places it inside the
                // signature's KeyInfo, where it points at the token.
                XmlElement tokenReference = doc.CreateElement("wsse", "SecurityTokenReference", Wsse);
                XmlElement reference = (XmlElement)tokenReference.AppendChild(doc.CreateElement("wsse", "Reference", Wsse));
                reference.SetAttribute("URI", "#Token");
                reference.SetAttribute("ValueType", X509v3);

                // The subclass is needed so that '#Body' resolves to the wsu:Id attribute set
                // above.
                WsuSignedXml signedXml = new WsuSignedXml(doc) { SigningKey = certificate.GetRSAPrivateKey() };
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                // Only the Body is referenced, so the Security header can still be filled after
                // ComputeSignature without breaking the digest; the Body itself must not change
                // after signing.
                Reference bodyReference = new Reference("#Body") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
                bodyReference.AddTransform(new XmlDsigExcC14NTransform());
                signedXml.AddReference(bodyReference);
                signedXml.KeyInfo.AddClause(new KeyInfoNode(tokenReference));
                signedXml.ComputeSignature();
                security.AppendChild(doc.ImportNode(signedXml.GetXml(), true));

                Message signed = Message.CreateMessage(new XmlNodeReader(doc), int.MaxValue, request.Version);
                // A message built from XML carries neither the Action nor the Properties of the
                // original, so both are copied to keep the SOAP action and the channel's settings.
                signed.Headers.Action = request.Headers.Action;
                signed.Properties.CopyProperties(request.Properties);
                request = signed;
                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }

            /// <summary>
            /// Registering itself as message inspector is what makes BeforeSendRequest run for each
            /// request; the other interface members have nothing to do.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                clientRuntime.MessageInspectors.Add(this);
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
            }

            public void Validate(ServiceEndpoint endpoint)
            {
            }

            private static void SetWsuId(XmlElement element, string id)
            {
                // The explicit wsu prefix keeps the attribute, and so the signature, intact when
                // WCF writes the message again.
                element.Attributes.Append(element.OwnerDocument.CreateAttribute("wsu", "Id", Wsu)).Value = id;
            }
        }

        /// <summary>
        /// SignedXml finds only plain Id attributes; the WS-Security references point at wsu:Id.
        /// </summary>
        private class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument document) : base(document)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                // Matches an Id attribute in any namespace by its local name, so both wsu:Id
                // values resolve. If two elements share a value, the first in document order is
                // taken.
                return (XmlElement)document.SelectSingleNode("//*[@*[local-name()='Id']='" + idValue + "']");
            }
        }
    }
}
