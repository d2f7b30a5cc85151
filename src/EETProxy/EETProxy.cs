namespace EETCli.EETProxy {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    
    
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="Trzba", WrapperNamespace="http://fs.mfcr.cz/eet/schema/v3", IsWrapped=true)]
    public class OdeslaniTrzbyRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=0)]
        public EETCli.EETProxy.TrzbaHlavickaType Hlavicka;
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=1)]
        public EETCli.EETProxy.TrzbaDataType Data;
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=2)]
        public EETCli.EETProxy.TrzbaKontrolniKodyType KontrolniKody;
        
        public OdeslaniTrzbyRequest() {
        }
        
        public OdeslaniTrzbyRequest(EETCli.EETProxy.TrzbaHlavickaType Hlavicka, EETCli.EETProxy.TrzbaDataType Data, EETCli.EETProxy.TrzbaKontrolniKodyType KontrolniKody) {
            this.Hlavicka = Hlavicka;
            this.Data = Data;
            this.KontrolniKody = KontrolniKody;
        }
    }
    
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="Odpoved", WrapperNamespace="http://fs.mfcr.cz/eet/schema/v3", IsWrapped=true)]
    public class OdeslaniTrzbyResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=0)]
        public EETCli.EETProxy.OdpovedHlavickaType Hlavicka;
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("Chyba", typeof(EETCli.EETProxy.OdpovedChybaType))]
        [System.Xml.Serialization.XmlElementAttribute("Potvrzeni", typeof(EETCli.EETProxy.OdpovedPotvrzeniType))]
        public object Item;
        
        [MessageBodyMemberAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("Varovani")]
        public EETCli.EETProxy.OdpovedVarovaniType[] Varovani;
        
        public OdeslaniTrzbyResponse() {
        }
        
        public OdeslaniTrzbyResponse(EETCli.EETProxy.OdpovedHlavickaType Hlavicka, object Item, EETCli.EETProxy.OdpovedVarovaniType[] Varovani) {
            this.Hlavicka = Hlavicka;
            this.Item = Item;
            this.Varovani = Varovani;
        }
    }
    
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EETClient : System.ServiceModel.ClientBase<EET>, EET {
        
        public EETClient() {
        }
        
        public EETClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EETClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EETClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EETClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EETCli.EETProxy.OdeslaniTrzbyResponse EETCli.EETProxy.EET.OdeslaniTrzby(EETCli.EETProxy.OdeslaniTrzbyRequest request) {
            return base.Channel.OdeslaniTrzby(request);
        }
        
        public EETCli.EETProxy.OdpovedHlavickaType OdeslaniTrzby(EETCli.EETProxy.TrzbaHlavickaType Hlavicka, EETCli.EETProxy.TrzbaDataType Data, EETCli.EETProxy.TrzbaKontrolniKodyType KontrolniKody, out object Item, out EETCli.EETProxy.OdpovedVarovaniType[] Varovani) {
            OdeslaniTrzbyRequest inValue = new OdeslaniTrzbyRequest();
            inValue.Hlavicka = Hlavicka;
            inValue.Data = Data;
            inValue.KontrolniKody = KontrolniKody;
            OdeslaniTrzbyResponse retVal = ((EETCli.EETProxy.EET)(this)).OdeslaniTrzby(inValue);
            Item = retVal.Item;
            Varovani = retVal.Varovani;
            return retVal.Hlavicka;
        }
        
        public System.Threading.Tasks.Task<EETCli.EETProxy.OdeslaniTrzbyResponse> OdeslaniTrzbyAsync(EETCli.EETProxy.OdeslaniTrzbyRequest request) {
            return base.Channel.OdeslaniTrzbyAsync(request);
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3", ConfigurationName="EETCli.EETProxy.EET")]
    public interface EET {
        
        [OperationContractAttribute(Action="http://fs.mfcr.cz/eet/OdeslaniTrzby", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        EETCli.EETProxy.OdeslaniTrzbyResponse OdeslaniTrzby(EETCli.EETProxy.OdeslaniTrzbyRequest request);
        
        [OperationContractAttribute(Action="http://fs.mfcr.cz/eet/OdeslaniTrzby", ReplyAction="*")]
        System.Threading.Tasks.Task<EETCli.EETProxy.OdeslaniTrzbyResponse> OdeslaniTrzbyAsync(EETCli.EETProxy.OdeslaniTrzbyRequest request);
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class TrzbaHlavickaType {
        
        [XmlAttributeAttribute()]
        public string uuid_zpravy;
        
        [XmlAttributeAttribute()]
        public System.DateTime dat_odesl;
        
        [XmlAttributeAttribute()]
        public bool prvni_zaslani;
        
        [XmlAttributeAttribute()]
        public bool overeni;
        
        [XmlIgnoreAttribute()]
        public bool overeniSpecified;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class TrzbaDataType {
        
        [XmlAttributeAttribute()]
        public string dic_popl;
        
        [XmlAttributeAttribute()]
        public string dic_poverujiciho;
        
        [XmlAttributeAttribute()]
        public int id_provoz;
        
        [XmlAttributeAttribute()]
        public string id_pokl;
        
        [XmlAttributeAttribute()]
        public string porad_cis;
        
        [XmlAttributeAttribute()]
        public System.DateTime dat_trzby;
        
        [XmlAttributeAttribute()]
        public decimal celk_trzba;
        
        [XmlAttributeAttribute()]
        public decimal zakl_nepodl_dph;
        
        [XmlIgnoreAttribute()]
        public bool zakl_nepodl_dphSpecified;
        
        [XmlAttributeAttribute()]
        public decimal zakl_dan1;
        
        [XmlIgnoreAttribute()]
        public bool zakl_dan1Specified;
        
        [XmlAttributeAttribute()]
        public decimal dan1;
        
        [XmlIgnoreAttribute()]
        public bool dan1Specified;
        
        [XmlAttributeAttribute()]
        public decimal zakl_dan2;
        
        [XmlIgnoreAttribute()]
        public bool zakl_dan2Specified;
        
        [XmlAttributeAttribute()]
        public decimal dan2;
        
        [XmlIgnoreAttribute()]
        public bool dan2Specified;
        
        [XmlAttributeAttribute()]
        public decimal zakl_dan3;
        
        [XmlIgnoreAttribute()]
        public bool zakl_dan3Specified;
        
        [XmlAttributeAttribute()]
        public decimal dan3;
        
        [XmlIgnoreAttribute()]
        public bool dan3Specified;
        
        [XmlAttributeAttribute()]
        public decimal cest_sluz;
        
        [XmlIgnoreAttribute()]
        public bool cest_sluzSpecified;
        
        [XmlAttributeAttribute()]
        public decimal pouzit_zboz1;
        
        [XmlIgnoreAttribute()]
        public bool pouzit_zboz1Specified;
        
        [XmlAttributeAttribute()]
        public decimal pouzit_zboz2;
        
        [XmlIgnoreAttribute()]
        public bool pouzit_zboz2Specified;
        
        [XmlAttributeAttribute()]
        public decimal pouzit_zboz3;
        
        [XmlIgnoreAttribute()]
        public bool pouzit_zboz3Specified;
        
        [XmlAttributeAttribute()]
        public decimal urceno_cerp_zuct;
        
        [XmlIgnoreAttribute()]
        public bool urceno_cerp_zuctSpecified;
        
        [XmlAttributeAttribute()]
        public decimal cerp_zuct;
        
        [XmlIgnoreAttribute()]
        public bool cerp_zuctSpecified;
        
        [XmlAttributeAttribute()]
        public int rezim;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class TrzbaKontrolniKodyType {
        
        [XmlElementAttribute(Order=0)]
        public EETCli.EETProxy.PkpElementType pkp;
        
        [XmlElementAttribute(Order=1)]
        public EETCli.EETProxy.BkpElementType bkp;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class PkpElementType {
        
        [XmlAttributeAttribute()]
        public string digest = "SHA256";
        
        [XmlAttributeAttribute()]
        public string cipher = "RSA2048";
        
        [XmlAttributeAttribute()]
        public string encoding = "base64";
        
        [XmlTextAttribute()]
        public string Value;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class BkpElementType {
        
        [XmlAttributeAttribute()]
        public string digest = "SHA1";
        
        [XmlAttributeAttribute()]
        public string encoding = "base16";
        
        [XmlTextAttribute()]
        public string Value;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class OdpovedHlavickaType {
        
        [XmlAttributeAttribute()]
        public string uuid_zpravy;
        
        [XmlAttributeAttribute()]
        public string bkp;
        
        [XmlAttributeAttribute()]
        public System.DateTime dat_prij;
        
        [XmlAttributeAttribute()]
        public System.DateTime dat_odmit;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class OdpovedPotvrzeniType {
        
        [XmlAttributeAttribute()]
        public string fik;
        
        [XmlAttributeAttribute()]
        public bool test;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class OdpovedChybaType {
        
        [XmlTextAttribute()]
        public string[] Text;
        
        [XmlAttributeAttribute()]
        public int kod;
        
        [XmlAttributeAttribute()]
        public bool test;
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
    public partial class OdpovedVarovaniType {
        
        [XmlTextAttribute()]
        public string[] Text;
        
        [XmlAttributeAttribute()]
        public int kod_varov;
    }
}
