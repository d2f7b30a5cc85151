// Stand-in for the Czech tax authority's EET web service (OdeslaniTrzby, schema v3), which can't be
// reached from here. It listens on the URL that App.config's EETServiceUrlAddress names, checks each
// request as the service does and answers it: Chyba 4 for an invalid WS-Security signature, Chyba 5
// for a BKP that is not the SHA-1 of the PKP, Chyba 0 in verification mode, else a new FIK in
// Potvrzeni, with Varovani 1 when dic_popl is not the certificate's CN and 3 when the PKP does not
// verify. It runs until stopped and logs one line per request.
namespace EetService
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Eet = "http://fs.mfcr.cz/eet/schema/v3";

        static void Main()
        {
            Uri url = new Uri(ConfigurationManager.AppSettings["EETServiceUrlAddress"]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("EET stand-in listening on " + url);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XmlDocument request = new XmlDocument { PreserveWhitespace = true };
                request.Load(context.Request.InputStream);
                XElement answer = Answer(request);
                Console.WriteLine("{0:s} {1}", DateTime.Now, answer.Elements().Skip(1).First());
                byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XElement(Soap + "Body", answer)).ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static XElement Answer(XmlDocument request)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("eet", Eet.NamespaceName);
            ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            XmlElement hlavicka = (XmlElement)request.SelectSingleNode("//eet:Trzba/eet:Hlavicka", ns);
            XmlElement data = (XmlElement)request.SelectSingleNode("//eet:Trzba/eet:Data", ns);
            string pkp = request.SelectSingleNode("//eet:Trzba/eet:KontrolniKody/eet:pkp", ns).InnerText;
            string bkp = request.SelectSingleNode("//eet:Trzba/eet:KontrolniKody/eet:bkp", ns).InnerText;
            XElement header = new XElement(Eet + "Hlavicka", new XAttribute("uuid_zpravy", hlavicka.GetAttribute("uuid_zpravy")), new XAttribute("bkp", bkp));
            string now = XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:sszzzzzz");

            XmlElement token = (XmlElement)request.SelectSingleNode("//*[local-name()='BinarySecurityToken']");
            XmlElement signature = (XmlElement)request.SelectSingleNode("//ds:Signature", ns);
            X509Certificate2 certificate = token == null ? null : new X509Certificate2(Convert.FromBase64String(token.InnerText));
            XmlElement body = (XmlElement)request.GetElementsByTagName("Body", Soap.NamespaceName)[0];
            int error = -1;
            if (certificate == null || signature == null || !SignatureCoversBody(request, signature, body, certificate))
                error = 4;
            else if (Bkp(pkp) != bkp)
                error = 5;
            else if (hlavicka.GetAttribute("overeni") == "true")
                error = 0;
            if (error >= 0)
            {
                header.Add(new XAttribute("dat_odmit", now));
                string[] texts = { "Datovou zpravu evidovane trzby v overovacim modu se podarilo zpracovat", null, null, null,
                    "Neplatny podpis SOAP zpravy", "Neplatny kontrolni bezpecnostni kod poplatnika (BKP)" };
                return new XElement(Eet + "Odpoved", header, new XElement(Eet + "Chyba", new XAttribute("kod", error), new XAttribute("test", true), texts[error]));
            }

            header.Add(new XAttribute("dat_prij", now));
            string fik = Guid.NewGuid() + "-" + new Random().Next(256).ToString("x2");
            XElement odpoved = new XElement(Eet + "Odpoved", header, new XElement(Eet + "Potvrzeni", new XAttribute("fik", fik), new XAttribute("test", true)));
            if (data.GetAttribute("dic_popl") != certificate.GetNameInfo(X509NameType.SimpleName, false))
                odpoved.Add(new XElement(Eet + "Varovani", new XAttribute("kod_varov", 1), "DIC poplatnika v datove zprave se neshoduje s DIC v certifikatu"));
            string plainText = string.Join("|", new[] { "dic_popl", "id_provoz", "id_pokl", "porad_cis", "dat_trzby", "celk_trzba" }.Select(data.GetAttribute));
            if (!certificate.GetRSAPublicKey().VerifyData(Encoding.UTF8.GetBytes(plainText), Convert.FromBase64String(pkp), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                odpoved.Add(new XElement(Eet + "Varovani", new XAttribute("kod_varov", 3), "Neplatny podpisovy kod poplatnika (PKP)"));
            return odpoved;
        }

        private static bool SignatureCoversBody(XmlDocument request, XmlElement signature, XmlElement body, X509Certificate2 certificate)
        {
            WsuSignedXml signedXml = new WsuSignedXml(request);
            signedXml.LoadXml(signature);
            string bodyId = body.GetAttribute("Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
            return signedXml.SignedInfo.References.Cast<Reference>().Any(r => r.Uri == "#" + bodyId) && signedXml.CheckSignature(certificate, true);
        }

        private static string Bkp(string pkp)
        {
            string hash = BitConverter.ToString(SHA1.Create().ComputeHash(Convert.FromBase64String(pkp))).Replace("-", "");
            return string.Join("-", Enumerable.Range(0, 5).Select(i => hash.Substring(i * 8, 8)));
        }

        /// <summary>
        /// SignedXml finds only plain Id attributes; WS-Security references point at wsu:Id.
        /// </summary>
        private class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument document) : base(document)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return (XmlElement)document.SelectSingleNode("//*[@*[local-name()='Id']='" + idValue + "']");
            }
        }
    }
}
