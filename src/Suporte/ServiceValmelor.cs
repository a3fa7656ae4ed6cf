using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Suporte.ServiceValmelor
{
    // Cliente do web service SDTGWebService.asmx (SOAP 1.1, document/literal). Url é definida por
    // Suporte.ConfigurarServidor; as respostas de texto são XML criptografado (Criptografa).
    [WebServiceBinding(Name = "webControleSoap", Namespace = webControle.Ns)]
    public class webControle : SoapHttpClientProtocol
    {
        public const string Ns = "http://tempuri.org/";

        [SoapDocumentMethod(Ns + "BuscarChamadoAberto", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string BuscarChamadoAberto(string idChamado)
        {
            return (string)Invoke("BuscarChamadoAberto", new object[] { idChamado })[0];
        }

        [SoapDocumentMethod(Ns + "ListarTodosTecnicos", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ListarTodosTecnicos(string chave)
        {
            return (string)Invoke("ListarTodosTecnicos", new object[] { chave })[0];
        }

        [SoapDocumentMethod(Ns + "BuscarInformacaoChamado", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string BuscarInformacaoChamado(string chamado)
        {
            return (string)Invoke("BuscarInformacaoChamado", new object[] { chamado })[0];
        }

        [SoapDocumentMethod(Ns + "AvaliarChamado", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool AvaliarChamado(string chamado, bool resolvido, int notaAplicativo, int notaTecnico, string descricao, string observacao, bool pendente)
        {
            return (bool)Invoke("AvaliarChamado", new object[] { chamado, resolvido, notaAplicativo, notaTecnico, descricao, observacao, pendente })[0];
        }

        [SoapDocumentMethod(Ns + "SairSemAvaliarChamado", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SairSemAvaliarChamado(string chamado)
        {
            Invoke("SairSemAvaliarChamado", new object[] { chamado });
        }
    }
}
