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
}
